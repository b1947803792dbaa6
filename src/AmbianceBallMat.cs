/*
 * Gives the ball's MeshRenderer the ambiance controller's ball material, or its extra-ball
 * material when extra is set, at Start and whenever SetExtra changes the flag.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class AmbianceBallMat : MonoBehaviour
{
    private MeshRenderer renderer;
    public bool extra = false;

    void Awake()
    {
        // Fetched in Awake, so AssignMat works from SetExtra as well as from Start.
        renderer = GetComponent<MeshRenderer>();
    }

    void Start()
    {
        AssignMat();
    }

    public void SetExtra(bool extra)
    {
        this.extra = extra;
        AssignMat();
    }

    void AssignMat()
    {
        if (extra)
            renderer.sharedMaterial = AmbianceController.Instance.ExtraBallMat;
        else
            renderer.sharedMaterial = AmbianceController.Instance.BallMat;
    }
}
