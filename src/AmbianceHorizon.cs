using UnityEngine;

/// <summary>
/// Puts the shared horizon copy on this renderer so ambiance changes recolour it.
/// </summary>
public class AmbianceHorizon : MonoBehaviour
{
    // Start is called before the first frame update
    private void Start()
    {
        var renderer = GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.sharedMaterial = AmbianceController.Instance.HorizonMat;
        }
    }
}
