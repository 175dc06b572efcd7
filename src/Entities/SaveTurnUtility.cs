/*
 * Copies an Animator's layer-0 state and every controller parameter into a shared dictionary and
 * writes them back later. Entries sit under keys prefixed with "animation/", one for the current
 * state's full path hash and one per parameter name hash, so other data can share the dictionary.
 * RestoreAnimationState expects SaveAnimationData to have run earlier for an animator whose
 * controller has the same parameters.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Entities
{
	public static class SaveTurnUtility
	{
		public static void SaveAnimationData(IDictionary hashtable, Animator animator)
		{
			// Only layer 0 is saved; other layers are not recorded.
			int fullPathHash = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
			hashtable["animation/currentAnimation"] = fullPathHash;
			foreach (AnimatorControllerParameter parametr in animator.parameters)
			{
				AnimationSaveData animationSaveData = new AnimationSaveData();
				animationSaveData.nameHash = parametr.nameHash;
				animationSaveData.animatorControllerParameterType = parametr.type;
				switch (parametr.type)
				{
					case AnimatorControllerParameterType.Float:
						animationSaveData.value = animator.GetFloat(animationSaveData.nameHash);
						break;
					case AnimatorControllerParameterType.Int:
						animationSaveData.value = animator.GetInteger(animationSaveData.nameHash);
						break;
					case AnimatorControllerParameterType.Bool:
						animationSaveData.value = animator.GetBool(animationSaveData.nameHash);
						break;
					case AnimatorControllerParameterType.Trigger:
						// A trigger's pending state is read as a bool, so it is saved as true or
						// false.
						animationSaveData.value = animator.GetBool(animationSaveData.nameHash);
						break;
				}
				// Keys depend only on the parameter hash, so two animators saved into one
				// dictionary overwrite each other's same-named parameters.
				hashtable["animation/" + animationSaveData.nameHash] = animationSaveData;
			}
		}

		public static void RestoreAnimationState(IDictionary hashtable, Animator animator)
		{
			// Throws if the dictionary has no saved state for this animator.
			// Plays the state first and sets parameters after it, so the restored values take
			// effect from that state.
			animator.Play((int)hashtable["animation/currentAnimation"], 0);
			foreach (AnimatorControllerParameter parametr in animator.parameters)
			{
				AnimationSaveData animationSaveData = (AnimationSaveData)hashtable["animation/" + parametr.nameHash];
				switch (animationSaveData.animatorControllerParameterType)
				{
					case AnimatorControllerParameterType.Float:
						// Unboxing needs the exact stored type; GetFloat stored a boxed float, so
						// the cast succeeds.
						animator.SetFloat(animationSaveData.nameHash, (float)animationSaveData.value);
						break;
					case AnimatorControllerParameterType.Int:
						animator.SetInteger(animationSaveData.nameHash, (int)animationSaveData.value);
						break;
					case AnimatorControllerParameterType.Bool:
						animator.SetBool(animationSaveData.nameHash, (bool)animationSaveData.value);
						break;
					case AnimatorControllerParameterType.Trigger:
						// A saved true fires the trigger again; false clears any trigger still
						// pending.
						if ((bool)animationSaveData.value)
						{
							animator.SetTrigger(animationSaveData.nameHash);
						}
						else
						{
							animator.ResetTrigger(animationSaveData.nameHash);
						}
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}
	}
}
