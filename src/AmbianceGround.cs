using UnityEngine;

/// <summary>
/// Puts the shared ground copy on this renderer so ambiance changes recolour it.
/// </summary>
public class AmbianceGround : MonoBehaviour
{
    // Start is called before the first frame update
    private void Start()
    {
        var renderer = GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.sharedMaterial = AmbianceController.Instance.GroundMat;
        }
        
    }
}
