/*
 * Animates a heart from a world position to a fixed UI spot. Show stores the position after Open,
 * Start converts it to screen space, and DoAnim runs the tween and then closes the menu.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class LifeFoundMenu : Menu<LifeFoundMenu>
{
    [SerializeField]
    private Image hearthImage = default;

    [SerializeField]
    private Transform hearthEndTrasnform = default;

    [SerializeField, Title("Testing")]
    private Transform worldObjectTestTransform = default;
    private Vector3 wPos;

    private void Start()
    {
        var screenPos = Camera.main.WorldToScreenPoint(wPos);
        DoAnim(screenPos);
    }

    private void DoAnim(Vector3 screenPoint)
    {
        hearthImage.rectTransform.position = screenPoint;

        // After 1.7 seconds the heart moves for 1 second while it shrinks, waits and fades over
        // 1.5 seconds, so Close runs at about 3.2 seconds.
        DOTween
            .Sequence()
            .AppendInterval(1.7f)
            .Append(hearthImage.transform.DOMove(hearthEndTrasnform.position, 1f))
            .Join(DOTween.Sequence().Append(hearthImage.transform.DOScale(.5f, .5f)).AppendInterval(.5f).Append(hearthImage.DOFade(0f, .5f)))
            .AppendCallback(Close);

    }

    public static void Show(Vector3 wpos)
    {
        Open();
        instance.wPos = wpos;
    }

    [Button]
    private void Animate()
    {
        var screenPos = Camera.main.WorldToScreenPoint(worldObjectTestTransform.position);
        DoAnim(screenPos);
    }
}
