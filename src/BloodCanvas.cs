/*
 * Cross-fades a cycle of UI images. Start fades in the first image, then Update shows the next one
 * every delayBetweenImages seconds and wraps to index 0 after the last. FadeTo keeps the last two
 * images, so each call fades the new one in while the one before it fades out.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BloodCanvas : MonoBehaviour
{
    public Image[] images;
    public float delayBetweenImages = 1;
    public float currentImageShowDuration = 1;
    public float previousImageHideDuration = 1;
    Image previousImage;
    Image currentImage;
    float currentFuckingDelay;
    int currentFuckingIndex;
    
    void Start()
    {
        if (images.Length > 0)
        {
            FadeTo(images[0]);
            // Moves past image 0, so the first timed switch shows image 1. With a single image the
            // index wraps back to 0.
            if (++currentFuckingIndex >= images.Length) currentFuckingIndex = 0;
        }
    }

    void Update()
    {
        currentFuckingDelay += Time.deltaTime;
        if (currentFuckingDelay >= delayBetweenImages)
        {
            FadeTo(images[currentFuckingIndex]);
            currentFuckingDelay = 0;
            if (++currentFuckingIndex >= images.Length) currentFuckingIndex = 0;
        }
    }

    public void FadeTo(Image image)
    {
        previousImage = currentImage;
        currentImage = image;
        
        if (previousImage != null) previousImage.DOFade(0, previousImageHideDuration);
        if (currentImage != null) currentImage.DOFade(1, currentImageShowDuration);
    }
}
