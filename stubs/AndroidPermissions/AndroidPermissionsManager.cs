// Stand-in for the Android runtime permissions helper (AndroidPermissionsManager, AndroidPermissionCallback):
// a permission is not granted until asked; every request is granted at once.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidPermissionCallback
{
    readonly Action<string> onGranted;
    public AndroidPermissionCallback(Action<string> onGrantedCallback, Action<string> onDeniedCallback) { onGranted = onGrantedCallback; }
    public virtual void OnPermissionGranted(string permissionName) => onGranted?.Invoke(permissionName);
}

public static class AndroidPermissionsManager
{
    // Host-facing: the permissions granted so far, cleared by Host.Reset.
    public static readonly HashSet<string> Granted = new HashSet<string>();

    static AndroidPermissionsManager() { Host.WorldReset += Granted.Clear; }

    public static bool IsPermissionGranted(string permissionName) => Granted.Contains(permissionName);

    public static void RequestPermission(string[] permissionNames, AndroidPermissionCallback callback)
    {
        foreach (var p in permissionNames)
        {
            Granted.Add(p);
            callback?.OnPermissionGranted(p);
        }
    }
}
