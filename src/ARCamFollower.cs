using UnityEngine;

/// <summary>
/// While enabled, puts the game camera where the AR camera is, with the same field of view, so
/// the game draws over the AR camera's image. Stop puts the game camera back where Setup found it.
/// </summary>
public class ARCamFollower : MonoBehaviour
{
    [SerializeField]
    private Camera arCam;

    private Transform followingCamTransform;
    private Camera followingCam;

    private Vector3 startPosition;
    private Quaternion startRotation;
    private float startFieldOfView;

    public void Setup(Transform followingCamTransform, Camera followingCam)
    {
        this.followingCamTransform = followingCamTransform;
        this.followingCam = followingCam;

        startPosition = followingCamTransform.position;
        startRotation = followingCamTransform.rotation;
        startFieldOfView = followingCam.fieldOfView;
    }

    private void Update()
    {
        followingCamTransform.position = arCam.transform.position;
        followingCamTransform.rotation = arCam.transform.rotation;
        followingCam.fieldOfView = arCam.fieldOfView;
    }

    public void Stop()
    {
        enabled = false;

        followingCamTransform.position = startPosition;
        followingCamTransform.rotation = startRotation;
        followingCam.fieldOfView = startFieldOfView;
    }
}
