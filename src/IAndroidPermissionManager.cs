/*
 * Checks whether a named permission is granted, and requests several at once with string callbacks
 * for granted and denied results.
 */
using System;

public interface IAndroidPermissionManager
{
	bool IsPermissionGranted(string permissionName);
	void RequestPermission(string[] permissions, Action<string> onGranted, Action<string> onDenied);
}
