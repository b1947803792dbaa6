/*
 * At start, gives this object's renderer the shared special material for its id, so each ambiance
 * recolors it. When the id is unknown, an error is logged and the renderer is left as it was.
 */
using UnityEngine;

public class AmbianceSpecialColor : MonoBehaviour
{
    [SerializeField] private string id;
    
    // Start is called before the first frame update
    private void Start()
    {
        var renderer = GetComponent<Renderer>();
        if (renderer == null)
            return;
        var material = AmbianceController.Instance.GetSpecialMat(id);
        if (material == null)
        {
            Debug.LogErrorFormat("AmbianceSpecialColor failed to find special material id {0}", id);
            return;
        }
        renderer.sharedMaterial = material;
    }
}
