/*
 * Ending sequence run as a coroutine. After 10 seconds it shows the dialog and advances a line
 * every 5 seconds until Next returns false, then hides it, waits 20 seconds, fades the final text
 * in and out, and loads scene 2.
 */
using System.Collections;
using Entities.Human;
using UnityEngine;
using UnityEngine.Video;
using DG.Tweening;

public class Ending : MonoBehaviour
{
    public DialogData dialog;

    [Space]
    public VideoPlayer videoPlayer;
    public CanvasGroup finalTextCanvasGroup;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(10);
        
        DialogMenu.Show(dialog, false);

        DialogMenu dialogMenu = Menu<DialogMenu>.instance;

        do
        {
            yield return new WaitForSeconds(5);
        } 
        while (dialogMenu.Next());

        DialogMenu.Hide();

        yield return new WaitForSeconds(20);

        yield return finalTextCanvasGroup.DOFade(1, 1).WaitForCompletion();
        yield return new WaitForSeconds(4);
        yield return finalTextCanvasGroup.DOFade(0, 3).WaitForCompletion();

        SceneLoader.LoadScene(2);
    }
}
