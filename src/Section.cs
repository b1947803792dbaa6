using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One wave of targets, spawned from a prefab under the core game. It ends when its boss is
/// defeated, or, without a boss, when every hit target under it is dead.
/// </summary>
public class Section : MonoBehaviour
{
    /// <summary>
    /// Balls given for the section; negative means unlimited.
    /// </summary>
    [SerializeField] public int ballCount;
    [SerializeField] public bool autoFire;
    [SerializeField] public float durationMax;
    [SerializeField] public bool winOnTimeout;
    [SerializeField] public float addPostDelay;

    public Boss Boss { get; private set; }

    private List<Rigidbody> heldBodies = new List<Rigidbody>();

    public void Setup(CoreDef coreDef)
    {
        Boss = GetComponentInChildren<Boss>();
        if (Boss != null)
        {
            Boss.Setup();
        }
    }

    /// <summary>
    /// Holds the section's free bodies still while it comes in; Activate lets them go.
    /// </summary>
    public void Warmup()
    {
        foreach (var body in GetComponentsInChildren<Rigidbody>())
        {
            if (!body.isKinematic)
            {
                body.isKinematic = true;
                heldBodies.Add(body);
            }
        }
    }

    public void Activate()
    {
        foreach (var body in heldBodies)
        {
            body.isKinematic = false;
        }
        heldBodies.Clear();
    }

    public void End()
    {
        if (Boss != null && Boss.IsDefeated())
        {
            Boss.Kill();
        }
    }

    public bool IsEnded()
    {
        if (Boss != null)
        {
            return Boss.IsDefeated();
        }
        return HitTarget.AllDead(this);
    }
}
