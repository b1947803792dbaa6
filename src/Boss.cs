/*
 * A boss whose life is the sum of its child hit targets' counts. Setup must run before MaxLife,
 * CurrentLife or IsDefeated, because each of them loops over the cached subTargets. Kill hides the
 * walls' main parts, activates the remaining broken pieces and plays the death explosion.
 */
using UnityEngine;

public class Boss : MonoBehaviour
{
    [SerializeField] private ExplosionDef deathExplosion;

    private HitTarget[] subTargets;

    public int MaxLife
    {
        get
        {
            int l = 0;
            for (int i = 0; i < subTargets.Length; i++) {
                // Example: child targets with hit counts 2, 3 and 5 give a MaxLife of 10.
                l += subTargets[i].hitCount;
            }
            return l;
        }
    }

    public int CurrentLife
    {
        get
        {
            int l = 0;
            for (int i = 0; i < subTargets.Length; i++) {
                l += subTargets[i].RemainingHitCount;
            }
            return l;
        }
    }

    private void Start()
    {
        // Passing true includes inactive children, so every broken piece is prepared, hidden or
        // not.
        var brokenElems = GetComponentsInChildren<BrokenElem>(true);
        foreach (var brokenElem in brokenElems)
        {
            brokenElem.OnStart();
        }
    }

    public void Setup()
    {
        // Without the flag, only active children are collected.
        subTargets = GetComponentsInChildren<HitTarget>();
    }
    
    public bool IsDefeated()
    {
        return CurrentLife <= 0;
    }

    public void Kill()
    {
        var walls = GetComponentsInChildren<Wall>();
        foreach (var wall in walls)
        {
            wall.HideMain();
        }

        var brokenElems = GetComponentsInChildren<BrokenElem>(true);
        foreach (var brokenElem in brokenElems)
        {
            // Skipping pieces that are already activated avoids restarting their shrink.
            if (!brokenElem.Activated)
            {
                brokenElem.Activate();
            } 
        }

        if (deathExplosion != null)
        {
            deathExplosion.ExplodeAt(transform.position, transform);
        }
    }
}
