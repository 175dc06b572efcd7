/*
 * A marker attribute for methods, with no members or behavior of its own.
 */
using System;

[AttributeUsage( AttributeTargets.Method )]
public class CalledByAnimationAttribute : Attribute { }
