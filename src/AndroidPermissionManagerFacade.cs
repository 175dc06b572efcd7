/*
 * Puts the static AndroidPermissionsManager behind IAndroidPermissionManager. In the Unity editor
 * every permission counts as granted, and a request calls onGranted at once for each name without
 * reaching the platform.
 */
using System;
using UnityEngine;

public class AndroidPermissionManagerFacade : IAndroidPermissionManager
{
	public bool IsPermissionGranted(string permissionName)
	{
		if (Application.isEditor)
			return true;

		return AndroidPermissionsManager.IsPermissionGranted(permissionName);
	}


	public void RequestPermission(string[] permissions, Action<string> onGranted, Action<string> onDenied)
	{
		if (Application.isEditor)
		{
            foreach (var permission in permissions)
            {
				onGranted.Invoke(permission);
            }
			return;
		}
		
		AndroidPermissionsManager.RequestPermission(permissions, new AndroidPermissionCallback(onGranted, onDenied));
	}
}
