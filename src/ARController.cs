/*
 * Runs one Vuforia ground-plane AR session. InitAR moves the camera background and plane indicator
 * onto the "AR" layer, stops the core camera from clearing, marks the session started and fires a
 * hit test at the screen centre. HitTest forwards positions to the plane finder only while the
 * session is started and nothing is placed; OnContentPlaced then sets Placed, enables the camera
 * follower and hides the emulator ground plane. StopAr restores the skybox clear mode and resets
 * both flags. Setup must run before InitAR, because InitAR reads core.cam.
 */
using Vuforia;
using UnityEngine;

public class ARController : MonoBehaviour, ITrackableEventHandler
{
    [SerializeField]
    Camera arCam;
    [SerializeField]
    ContentPositioningBehaviour contentPos;
    [SerializeField]
    PlaneFinderBehaviour planeFinder;
    [SerializeField]
    ARCamFollower camFollower;
    [SerializeField]
    AnchorBehaviour anchor;
    [SerializeField]
    AmbianceDef arAmbiance;

    /// <summary>
    /// Set by InitAR and cleared by StopAr; together with Placed it gates HitTest.
    /// </summary>
    bool started;

    CoreController core;

    public bool Placed { get; private set; }

    GameObject _emulatorGroundPlane;
    /// <summary>
    /// GameObject.Find only returns active objects, so the lookup only succeeds while the plane is
    /// active; once found, the cached reference survives SetActive(false), and a failed lookup is
    /// retried on the next access.
    /// </summary>
    private GameObject EmulatorGroundPlane
    {
        get
        {
            if (_emulatorGroundPlane == null)
                _emulatorGroundPlane = GameObject.Find("Emulator Ground Plane");

            return _emulatorGroundPlane;
        }
    }

    /// <summary>
    /// True for LIMITED and every status after it in the Status enum's order.
    /// </summary>
    public bool IsTracking => anchor.CurrentStatus >= TrackableBehaviour.Status.LIMITED;

    int arLayer;
    
    public FusionProviderType GetProvider()
    {
        FusionProviderType providerType = VuforiaRuntimeUtilities.GetActiveFusionProvider();
        return providerType;
    }

    public TrackableBehaviour.Status GetPlaneTrackingStatus() => anchor.CurrentStatus;

    private void Awake()
    {
        arLayer = LayerMask.NameToLayer("AR");
        // The follower stays off until content is placed.
        camFollower.enabled = false;

        // Vuforia then reports this anchor's status changes through OnTrackableStateChanged.
        anchor.RegisterTrackableEventHandler(this);
    }

    public void Setup(CoreController core, Transform followingCamTransform, Camera followingCam)
    {
        this.core = core;
        camFollower.Setup(followingCamTransform, followingCam);
    }

    [ContextMenu("INIT")]
    public void InitAR()
    {
        var bg = arCam.GetComponentInChildren<BackgroundPlaneBehaviour>();
        if (bg)
            bg.gameObject.layer = arLayer;

        if (planeFinder.PlaneIndicator != null)
        {
            planeFinder.PlaneIndicator.layer = arLayer;
            foreach (Transform item in planeFinder.PlaneIndicator.transform)
            {
                item.gameObject.layer = arLayer;
            }
        }

        // The core camera draws over the frame already rendered instead of wiping it; StopAr sets
        // Skybox again.
        core.cam.clearFlags = CameraClearFlags.Nothing;

        Placed = false;
        started = true;

        if (EmulatorGroundPlane != null)
        {
            EmulatorGroundPlane.SetActive(true);
        }

        AmbianceController.Instance.SetAr(true);

        // First hit test at the screen centre, e.g. (540, 960) on a 1080x1920 screen.
        HitTest(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
    }

    public void StopAr()
    {
        core.cam.clearFlags = CameraClearFlags.Skybox;

        Placed = false;
        started = false;
        camFollower.Stop();

        if (EmulatorGroundPlane != null)
        {
            EmulatorGroundPlane.SetActive(false);
        }

        AmbianceController.Instance.SetAr(false);
    }

    public void HitTest(Vector2 hitPos)
    {
        // Does nothing before InitAR, after StopAr, or once content is placed.
        if (started && !Placed)
        {
            planeFinder.PerformHitTest(hitPos);
        }
    }

    public void OnContentPlaced(GameObject go)
    {
        // After this, HitTest is ignored until InitAR resets Placed.
        Placed = true;
        camFollower.enabled = true;


        if (EmulatorGroundPlane != null)
        {
            EmulatorGroundPlane.SetActive(false);
        }
    }

    public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
    {
    }
}
