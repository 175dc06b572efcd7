using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a bullet at a world position, then moves it to the HUD counter, shrinking and fading it,
/// and closes.
/// </summary>
public class BulletFoundMenu : Menu<BulletFoundMenu>
{
    [SerializeField]
    private Image bulletImage = default;

    [SerializeField]
    private Transform bulletEndTransform = default;

    private Vector3 wPos;

    /// <summary>
    /// Show sets wPos right after Open, so it has its value by the time Start runs.
    /// </summary>
    private void Start()
    {
        bulletImage.rectTransform.position = Camera.main.WorldToScreenPoint(wPos);

        DOTween
            .Sequence()
            .AppendInterval(1.7f)
            .Append(bulletImage.transform.DOMove(bulletEndTransform.position, 1f))
            .Join(DOTween.Sequence().Append(bulletImage.transform.DOScale(.5f, .5f)).AppendInterval(.5f).Append(bulletImage.DOFade(0f, .5f)))
            .AppendCallback(Close);
    }

    public static void Show(Vector3 wpos)
    {
        Open();
        instance.wPos = wpos;
    }
}
