/*
 * Sets a shader transparency value on a set of renderers depending on whether the injected player
 * is inside any of the detectors. Each detector's enter and exit events re-run the check, which
 * sets 1 when the player is inside at least one detector and 0 otherwise. Start can also apply 0
 * immediately.
 */
using UnityEngine;
using System.Linq;
using Sirenix.OdinInspector;
using Zenject;

public class ToggleInteriorV2 : MonoBehaviour
{
    [SerializeField] private Collider[] triggers;
    [SerializeField] private EntityDetector[] detectors;
    [SerializeField] private Renderer[] xRayRenderers;

    [SerializeField] private bool hideOnStart = true;

    [Inject] private Player player;

    private void Start()
    {
        foreach (var detector in detectors)
        {
            if (detector == null) { continue; }

            detector.OnEntityEnter += _ => Check();
            detector.OnEntityExit += _ => Check();
        }

        if (hideOnStart) { Hide(); }
    }

    private void Check()
    {
        // Checking every detector on each event keeps the value at 1 while the player passes from
        // one overlapping detector into another.
        Set(detectors.Any(detector => detector != null && detector.Contains(player)) ? 1 : 0);
    }

    private void Set(float transparency)
    {
        foreach (var renderer in xRayRenderers)
        {
            if (renderer == null) { continue; }

            // Renderer.materials gives this renderer its own material instances, so objects that
            // share the original material keep their value.
            foreach (var material in renderer.materials)
            {
                material.SetFloat("_Transparency", transparency);
            }
        }
    }

    [ButtonGroup("_DefaultGroup")]
    private void Show()
    {
        Set(1);
    }

    [ButtonGroup("_DefaultGroup")]
    private void Hide()
    {
        Set(0);
    }
}
