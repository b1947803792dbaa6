/*
 * Creates and destroys ARController instances on demand, checking the Android camera permission
 * first. StartAr tears down any running controller, then either initializes at once or requests
 * the permission and initializes at the end of the frame once it is granted; a denial only logs.
 * Init instantiates the prefab, starts the Vuforia runtime if it is not initialized, and calls
 * Setup before InitAR. A non-null controller field is what marks AR as on.
 */
using Vuforia;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ARDirector : MonoBehaviour
{
    const string CAMERA_PERMISSION = "android.permission.CAMERA";

    [SerializeField]
    ARController controllerPrefab;

    [SerializeField]
    CoreController core;
    [SerializeField]
    Transform followingCamTransform;
    [SerializeField]
    Camera followingCam;

    public ARController controller;

    public bool IsArOn => controller != null;
    /// <summary>
    /// Stays true after content is placed even if the anchor has lost tracking.
    /// </summary>
    public bool IsTracking => IsArOn && (controller.IsTracking || controller.Placed);

    public void ToggleAr()
    {
        if (controller != null)
            StopAr();
        else
            StartAr();
    }

    public void StartAr()
    {
        Debug.Log("StartAr");
        if (controller != null)
            StopAr();

        if (CheckPermissions())
        {
            Init();
        }
        else
        {
            // The callbacks run for granted, denied, and denied with don't-ask-again, in that
            // order.
            AndroidPermissionsManager.RequestPermission(new string[] { CAMERA_PERMISSION }, new AndroidPermissionCallback(
                (string grantedPermission) =>
                {
                    StartCoroutine(InitNextFrame());
                },
                (string deniedPermission) =>
                {
                    Debug.Log("Permission denied by user");
                },
                (string deniedPermissionAndDontAskAgain) =>
                {
                    Debug.Log("Permission denied by user, don't ask again");
                }));
        }
    }

    IEnumerator InitNextFrame()
    {
        yield return new WaitForEndOfFrame();
        Init();
    }

    private void Init()
    {
        Debug.Log("Init AR");
        controller = Instantiate(controllerPrefab);

        if (VuforiaRuntime.Instance.InitializationState == VuforiaRuntime.InitState.NOT_INITIALIZED)
        {
            Debug.Log("InitVuforia");
            VuforiaRuntime.Instance.InitVuforia();
        }

        // Setup has to come before InitAR, which uses the core camera.
        controller.Setup(core, followingCamTransform, followingCam);

        controller.InitAR();
    }

    bool CheckPermissions()
    {
        // Every platform other than Android passes without a check.
        return Application.platform != RuntimePlatform.Android || AndroidPermissionsManager.IsPermissionGranted(CAMERA_PERMISSION);
    }

    /// <summary>
    /// Requires a live controller; ToggleAr and StartAr check for one before calling.
    /// </summary>
    public void StopAr()
    {
        controller.StopAr();
        Destroy(controller.gameObject);
        controller = null;
    }
}
