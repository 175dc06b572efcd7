/*
 * Serializable holder for an entity's head transform, flagged in the inspector as required.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class BodyParts
{
    [FormerlySerializedAs("headTransform")]
    [Required(InfoMessageType.Error)]
    public Transform head;
}
