using UnityEngine;

/// <summary>
/// The zombie's attack and eating animation flags.
/// </summary>
[RequireComponent(typeof(Animator))]
public class ZombieAnimation : MonoBehaviour
{
    private static readonly int isEatingKey = Animator.StringToHash("isEating");

    private Animator m_animator;
    private Animator animator => m_animator ? m_animator : m_animator = GetComponent<Animator>();

    /// <summary>
    /// While set, the animator stays in the eat loop after the kill.
    /// </summary>
    public bool isEating
    {
        get => animator.GetBool(isEatingKey);
        set => animator.SetBool(isEatingKey, value);
    }

    public void Attack()
    {
        animator.SetTrigger(Zombie.AnimKeys.onAttack);
        isEating = true;
    }
}
