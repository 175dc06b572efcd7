/*
 * Bundles one animator parameter: its hashed name, its value boxed as object, and which parameter
 * type that value belongs to.
 */
using UnityEngine;

public struct AnimationSaveData
{
    public AnimationSaveData(int nameHash, object value, AnimatorControllerParameterType animatorControllerParameterType) : this()
    {
        this.nameHash = nameHash;
        this.value = value;
        this.animatorControllerParameterType = animatorControllerParameterType;
    }

    public int nameHash { get; set; }

    public object value { get; set; }

    public AnimatorControllerParameterType animatorControllerParameterType { get; set; }
}
