using System;
using UnityEngine;

/// <summary>
/// A bool parameter of an animator, set from code without repeating its name.
/// </summary>
[Serializable]
public class AnimBool
{
    public Animator animator;
    public string parameterName;

    public void Set(bool value)
    {
        if (animator) animator.SetBool(parameterName, value);
    }
}
