/*
 * Shows a series of explanation screens that ask for the Android external-storage write
 * permission. If the permission is already granted at Start, every screen and this object are
 * hidden. Otherwise each ask button sends a request through the permission manager. A grant hides
 * the object and raises OnPermissionSuccess, and a denial moves to the next explanation screen.
 */
using System;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class AndroidAskPermissionBehaviour : MonoBehaviour
{
	public const string STORAGE_PERMISSION = "android.permission.WRITE_EXTERNAL_STORAGE";


	[Header("UIs")]
	[FormerlySerializedAs("explanationPhases")]
	public GameObject[] explanationUIs;

	[Header("Buttons")]
	[FormerlySerializedAs("askPermission")]
	public Button[] askPermissionButtons;
	public Button quitButton;


	/// <summary>
	/// If this is assigned before Awake, it replaces the facade that Awake would otherwise create.
	/// </summary>
	public IAndroidPermissionManager androidPermissionManager;


	/// <summary>
	/// Index of the explanation screen being shown. It starts at 0 and only grows, by one per
	/// denial, in NextPhase.
	/// </summary>
	private int permissionAskedCount;


	public event Action OnPermissionSuccess;


	private void Awake()
	{
		if (androidPermissionManager == null)
		{
			androidPermissionManager = new AndroidPermissionManagerFacade();
		}

		Debug.Log("Permission Awake");
	}


	private void Start()
	{
		if (HasPermission())
		{
			explanationUIs.ForEach(go => go.SetActive(false));

			gameObject.SetActive(false);
		}
		else
		{
			quitButton.onClick.AddListener(Application.Quit);

            foreach (var button in askPermissionButtons)
            {
                if (button != null)
                {
					button.onClick.AddListener(AskPermission);
                }
            }

			ShowPhase(0);
		}
	}


	/// <summary>
	/// Only the screen at index is active, so an index outside the array hides them all.
	/// </summary>
	public void ShowPhase(int index)
	{
		for (var i = 0; i < explanationUIs.Length; i++)
		{
			explanationUIs[i].SetActive(i == index);
		}
	}


	public void NextPhase()
	{
		// Stops at the last screen: with 3 screens the index goes 0→1→2, and later denials leave
		// screen 2 showing.
		if (permissionAskedCount + 1 < explanationUIs.Length)
		{
			ShowPhase(++permissionAskedCount);
		}
	}


	public void AskPermission()
	{
		androidPermissionManager.RequestPermission(new[] {STORAGE_PERMISSION}, OnGranted, OnDenied);
	}


	public bool HasPermission()
	{
		return androidPermissionManager.IsPermissionGranted(STORAGE_PERMISSION);
	}


	private void OnGranted(string permissionName)
	{
		if (permissionName == STORAGE_PERMISSION)
		{
			// Both callbacks go through the dispatcher, so deactivating the object and running the
			// handlers happen on Unity's main thread.
			UnityMainThreadDispatcher.Instance().Enqueue(() =>
			{
				gameObject.SetActive(false);
				OnPermissionSuccess?.Invoke();
			});
		}
	}


	private void OnDenied(string permissionName)
	{
		if (permissionName == STORAGE_PERMISSION)
		{
			UnityMainThreadDispatcher.Instance().Enqueue(NextPhase);
		}
	}
}
