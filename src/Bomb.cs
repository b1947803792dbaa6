/*
 * A hit target that, when destroyed by a hit, triggers its explosion at its last physics-step
 * position. Chain triggers can detonate it at once or after a delay.
 */
using System.Collections;
using OHM.UnityToolkit.Pooling;
using UnityEngine;

public class Bomb : HitTarget
{
    [SerializeField] private ExplosionDef explosionDef;
    [SerializeField] private OHM.UnityToolkit.FX explosionFx;
    [SerializeField] private float explosionRadius;
    [SerializeField] private float explosionForce;
    [SerializeField] private float explosionDy;
    [SerializeField] private bool explosionReduceWithDist;

    private Vector3 lastPos;

    private void FixedUpdate()
    {
        // Recorded at every physics step, and Explode uses this value instead of the current
        // transform position.
        lastPos = transform.position;
    }

    protected override void Explode(bool hit)
    {
        base.Explode(hit);
        if (hit)
        {
            explosionDef.ExplodeAt(lastPos, transform);
        }
    }

    public void ChainTrigger(float delay)
    {
        // Dead is checked when the trigger arrives and again after the delay, so a bomb that dies
        // while waiting does not explode a second time.
        if (!Dead)
        {
            if (delay <= 0)
            {
                Explode(true);
            }
            else
            {
                StartCoroutine(DelayExplode(delay));
            }
        }
    }

    private IEnumerator DelayExplode(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (!Dead)
        {
            Explode(true);
        }
    }

    /// <summary>
    /// The empty override means no material update happens for bombs.
    /// </summary>
    protected override void UpdateMaterial()
    {
    }
}
