/*
 * Abstract base that gives control panel components a single Run action for subclasses to
 * implement.
 */
using UnityEngine;

public abstract class ControlPanelRunnerBase : MonoBehaviour
{
    public abstract void Run();
}
