/*
 * Control panel runner that plays a legacy Animation and, if one is assigned, deactivates a second
 * GameObject at the same moment.
 */
using UnityEngine;

public class ControlPanelLegacyAnimation : ControlPanelRunnerBase
{
    [SerializeField]
    private Animation anim;
    [SerializeField]
    private GameObject disableGameObject;

    public override void Run()
    {
        anim.Play();
        if(disableGameObject != null)
        {
            disableGameObject.SetActive(false);
        }
    }
}
