using UnityEngine;

/// <summary>
/// A ball shot by the canon. An explosive ball explodes at its first hit; every ball removes
/// itself once it is farther than Constants.projMaxDist from where it was thrown.
/// </summary>
public class ThrowedObject : MonoBehaviour
{
    [SerializeField] private Rigidbody body;
    [SerializeField] private AmbianceBallMat ballMat;
    [SerializeField] private GameObject fireVisual;
    [SerializeField] private ExplosionDef explosionDef;

    private bool explosing;
    private Vector3 throwPos;

    public void Setup(bool extra, bool explosing, bool fire)
    {
        ballMat.SetExtra(extra);
        this.explosing = explosing;
        fireVisual.SetActive(fire);
    }

    public void Throw(Vector3 velocity)
    {
        throwPos = transform.position;
        body.velocity = velocity;
    }

    private void Update()
    {
        if ((transform.position - throwPos).sqrMagnitude > Constants.projMaxDistSqr)
        {
            Destroy(gameObject);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Balls of the same shot start side by side, so touching another ball is not a hit.
        if (explosing && collision.gameObject.GetComponent<ThrowedObject>() == null)
        {
            explosing = false;
            explosionDef.ExplodeAt(transform.position, transform);
        }
    }
}
