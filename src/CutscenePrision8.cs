/*
 * Opens prison gates when the lever trigger is used. The door halves slide apart, a burst of
 * overlapping door sounds plays and the roof is hidden. Half a second later, every listed zombie
 * that is not eating is turned to walk. Start sets the roof's first visibility and hooks the
 * trigger's OnInteract to RunOpenDoors, which starts the coroutine.
 */
using System;
using AudioSystem;
using AudioSystemV2;
using System.Collections;
using DG.Tweening;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Zenject;
using Random = UnityEngine.Random;

public class CutscenePrision8 : MonoBehaviour
{
	[Title("Abrir cancelas", null, TitleAlignments.Left, true, true)]
	[FormerlySerializedAs("trigger")]
	public GenericInteractableTrigger alavancaTrigger;

	[Space]
	public Zombie[] zombiesToForceWalk;

	[Space]
	public Transform topMetalGridDoorTransform;
	public Transform bottomMetalGridDoorTransform;
	public GameObject roofGameObject;
	
	[Title("Dialogo pós cutscene", null, TitleAlignments.Left, true, true)]
	public DialogData dialog;

	[Inject(Id = "audio.porta grade metal")]
	IAudioClipV2 openDoorClip;

	[Inject]
	Player player;

	bool isPlayerInsideTrigger;
	CompositeDisposable disposables;

	[Space]
	public bool dontHideRoofInEditor = true;

	void Start()
	{
		// The roof stays shown in the editor only while dontHideRoofInEditor is true; builds
		// always start with it shown.
		if (Application.isEditor)
		{
			roofGameObject.SetActive(dontHideRoofInEditor);
		}
		else
		{
			roofGameObject.SetActive(true);
		}

		alavancaTrigger.OnInteract.AddListener(RunOpenDoors);

		disposables = new CompositeDisposable();
		disposables.AddTo(this);
	}

	[Button]
	[DisableInEditorMode]
	void RunOpenDoors()
	{
		StartCoroutine(OpenDoorsRoutine());
	}

	IEnumerator OpenDoorsRoutine()
	{
		// DOMoveX tweens to an absolute world X, so the two halves end at x = -1 and x = 1 after
		// 0.3 s, wherever they start.
		topMetalGridDoorTransform.DOMoveX(-1f, 0.3f);
		bottomMetalGridDoorTransform.DOMoveX(1f, 0.3f);

		// Eight short-lived sources, each with a random pitch from 0.5 to 1 and each started up to
		// 0.05 s after the previous one, layer into one rough gate sound.
		for (var i = 0; i < 8; i++)
		{
			var source = new GameObject().AddComponent<AudioSource>();
			source.clip = openDoorClip.clip;
			source.pitch = Random.Range(0.5f, 1f);
			source.volume = 0.35f;
			source.Play();
			source.hideFlags = HideFlags.HideInHierarchy;
			// Lifetime is clip length divided by pitch; a 2 s clip at pitch 0.5 plays for 4 s.
			Destroy(source.gameObject, openDoorClip.clip.length / source.pitch);
            
			yield return new WaitForSeconds(Random.Range(0f, 0.05f));
		}

		roofGameObject.SetActive(false);

		yield return new WaitForSeconds(0.5f);

		// Builds one walk loop from ZombieAction.Walk(1) and shares it with every zombie turned
		// below.
		var zombieLoop = ZombieLoop.Create(ZombieAction.Walk(1))[0];
		foreach (var zombie in zombiesToForceWalk)
		{
			if (zombie.isEating) continue;
			
			zombie.DoTheFuckingTurn(zombieLoop).Subscribe();
		}

		yield return new WaitForSeconds(1f);
	}
}
