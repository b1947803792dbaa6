// Stand-in for the Android runtime permissions plugin (AndroidPermissionsManager): every permission is granted.
using System;

public class AndroidPermissionCallback
{
    public readonly Action<string> onGranted;

    public AndroidPermissionCallback(Action<string> onGranted, Action<string> onDenied, Action<string> onDeniedAndDontAskAgain)
    {
        this.onGranted = onGranted;
    }
}

public static class AndroidPermissionsManager
{
    public static bool IsPermissionGranted(string permission)
    {
        // Always true in this stub, unlike the plugin, which asks Android.
        return true;
    }

    public static void RequestPermission(string[] permissions, AndroidPermissionCallback callback)
    {
        foreach (var permission in permissions)
        {
            callback.onGranted(permission);
        }
    }
}
