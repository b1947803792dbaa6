using System.Collections.Generic;
using OHM.UnityToolkit;
using UnityEngine;

/// <summary>
/// A blast: plays its FX, hits every live target in its radius, sets off bombs with a delay
/// growing with distance and pushes bodies outward.
/// </summary>
public class ExplosionDef : ScriptableObject
{
    public FX fx;
    public float radius;
    public float force;
    /// <summary>
    /// Added to the push direction's height, so bodies are thrown up as well as out.
    /// </summary>
    public float dy;
    public bool reduceWithDist;
    public float chainDelayPerUnit;

    public void ExplodeAt(Vector3 position, Transform origin)
    {
        FX.TryPlayInstance(fx, origin, origin.parent);
        var targets = new HashSet<HitTarget>();
        var bodies = new HashSet<Rigidbody>();
        foreach (var col in Physics.OverlapSphere(position, radius))
        {
            var target = col.GetComponentInParent<HitTarget>();
            if (target != null && !target.Dead && targets.Add(target))
            {
                var bomb = target as Bomb;
                if (bomb != null)
                {
                    bomb.ChainTrigger(Vector3.Distance(position, bomb.transform.position) * chainDelayPerUnit);
                }
                else
                {
                    target.Hit();
                }
            }
            var body = col.GetComponentInParent<Rigidbody>();
            if (body != null && bodies.Add(body))
            {
                var dir = body.transform.position - position;
                var ratio = reduceWithDist ? 1f - Mathf.Clamp01(dir.magnitude / radius) : 1f;
                dir.y += dy;
                body.AddForce(dir.normalized * force * ratio, ForceMode.Impulse);
            }
        }
    }
}
