using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A target knocked out after hitCount ball hits. Once dead it stays in place with its colliders
/// and meshes turned off, so effects under it (particles, FX) can finish.
/// </summary>
public class HitTarget : MonoBehaviour
{
    [SerializeField] public int hitCount = 1;
    [HideInInspector] public UnityEvent onDeath;

    public int RemainingHitCount { get; private set; }
    public bool Dead { get; private set; }

    private void Awake()
    {
        RemainingHitCount = hitCount;
    }

    private void Start()
    {
        UpdateMaterial();
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.GetComponent<ThrowedObject>() != null)
        {
            Hit();
        }
    }

    /// <summary>
    /// Takes one hit; the last one explodes the target.
    /// </summary>
    public void Hit()
    {
        if (Dead)
        {
            return;
        }
        RemainingHitCount--;
        if (RemainingHitCount <= 0)
        {
            Explode(true);
        }
    }

    protected virtual void Explode(bool hit)
    {
        // onDeath is raised once even if a delayed explosion reaches a target already dead.
        if (!Dead)
        {
            Dead = true;
            RemainingHitCount = 0;
            onDeath.Invoke();
        }
        foreach (var col in GetComponentsInChildren<Collider>())
        {
            col.enabled = false;
        }
        foreach (var meshRenderer in GetComponentsInChildren<MeshRenderer>())
        {
            meshRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Colours the target by its height with the ambiance's shared target materials.
    /// </summary>
    protected virtual void UpdateMaterial()
    {
        var mat = AmbianceController.Instance.GetTargetMat(transform.position.y);
        foreach (var meshRenderer in GetComponentsInChildren<MeshRenderer>())
        {
            meshRenderer.sharedMaterial = mat;
        }
    }

    public static bool AllDead(Component root)
    {
        foreach (var target in root.GetComponentsInChildren<HitTarget>())
        {
            if (!target.Dead)
            {
                return false;
            }
        }
        return true;
    }
}
