/*
 * Turns the cannon's rotation root to face a direction with world up kept as up, and drives its
 * animator through a Shoot trigger and a Charge bool.
 */
using UnityEngine;

public class Canon : MonoBehaviour
{
    [SerializeField] public Animator animator;
    [SerializeField] private Transform rotationRoot;
    
    public void SetDir(Vector3 dir)
    {
        rotationRoot.rotation = Quaternion.LookRotation(dir, Vector3.up);
    }

    public void Shoot()
    {
        animator.SetTrigger("Shoot");
    }
    
    public void SetCharging(bool on)
    {
        animator.SetBool("Charge", on);
    }
}
