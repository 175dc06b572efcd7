using System;
using System.Collections;
using System.Linq;
using UniRx;

#pragma warning disable 649
namespace Interactables
{
	/// <summary>
	/// Forwards icon display and interaction to one main target and a list of extra targets. It
	/// stores no turn data of its own.
	/// </summary>
	public sealed class InteractableProxy : Interactable
	{
		[UnityEngine.SerializeField]
		private Interactable targetObject;
		[UnityEngine.SerializeField]
		private Interactable[] targetInteractables;

		/// <summary>
		/// These read targetObject directly, with no null check, unlike the calls below.
		/// </summary>
		public override bool canJoinTile => targetObject.canJoinTile;
		public override bool alreadyInteracted => targetObject.alreadyInteracted;

		public override void ShowInteractIcon(bool state)
		{
			if (targetObject != null)
			{
				targetObject.ShowInteractIcon(state);
			}

			foreach (var interactable in targetInteractables)
			{
				interactable.ShowInteractIcon(state);
			}
		}
		
		public override IObservable<Unit> InteractObservable()
		{
			// All target interactions are subscribed together. The merged stream completes only
			// after every target has completed.
			var observable = Observable.Merge(targetInteractables.Select(interactable => interactable.InteractObservable()));
			if (targetObject != null)
			{
				observable = observable.Merge(targetObject.InteractObservable());
			}

			return observable;
		}

		public override void EmitInteractionEvent()
		{
			targetObject.EmitInteractionEvent();
		}

		protected override void OnRewindTurn(Hashtable hashtable)
		{
		}

		protected override void OnStoreTurnData(Hashtable hashtable)
		{
		}
	}
}
#pragma warning restore 649
