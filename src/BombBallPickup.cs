/*
 * A pickup handled as a hit target. A hit raises onPickup, removes any MovingPickup motion,
 * freezes the animator, plays the pickup effect and explosion, and stops new particle emission
 * while existing particles finish.
 */
using OHM.UnityToolkit;
using UnityEngine;
using UnityEngine.Events;

public class BombBallPickup : HitTarget
{
    [SerializeField] private OHM.UnityToolkit.FX pickupFx;
    [SerializeField] private Animator anim;
    [SerializeField] private ParticleSystem[] systems;
    [SerializeField] private ExplosionDef pickupExplosion;
    [HideInInspector] public UnityEvent onPickup;

    public void Setup()
    {
    }
    
    protected override void Explode(bool hit)
    {
        base.Explode(hit);
        if (hit)
        {
            onPickup.Invoke();
            var move = GetComponent<MovingPickup>();
            if (move != null)
            {
                // Removing the component stops the pickup's movement.
                Destroy(move);
            }
            anim.enabled = false;
            pickupFx.PlayInstance(transform, transform.parent);
            pickupExplosion.ExplodeAt(transform.position, transform);
            foreach (var particleSystem in systems)
            {
                // The emission module is a handle to the particle system, so setting rates through
                // this copy still changes the system.
                var e = particleSystem.emission;
                e.rateOverTime = 0;
                e.rateOverDistance = 0;
            }
        }
    }
}
