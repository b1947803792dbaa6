/*
 * Launches a currency piece by adding direction times speed as an instant velocity change.
 */
using UnityEngine;

public class Currency : MonoBehaviour
{
    [SerializeField]
    private Rigidbody body;

    public void Spawn(Vector3 direction, float speed)
    {
        body.AddForce(direction* speed, ForceMode.VelocityChange);
    }
}
