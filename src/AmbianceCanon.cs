/*
 * At Start, applies the ambiance controller's canon material to this object's MeshRenderer, if it
 * has one.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class AmbianceCanon : MonoBehaviour
{
    void Start()
    {
        var renderer = GetComponent<MeshRenderer>();
        if (renderer != null)
            renderer.sharedMaterial = AmbianceController.Instance.CanonMat;
    }
}
