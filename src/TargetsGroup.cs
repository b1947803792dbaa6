using UnityEngine;

/// <summary>
/// Groups targets inside a section, e.g. those guarding a currency chest.
/// </summary>
public class TargetsGroup : MonoBehaviour
{
    public bool IsEnded()
    {
        return HitTarget.AllDead(this);
    }
}
