/*
 * Cycles a SpriteRenderer through spritesheet at roughly fps frames per second, advancing one
 * sprite per tick and wrapping back to the first.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteAnimation : MonoBehaviour
{
    [DrawWithUnity]
    public Sprite[] spritesheet;
    [MinValue(1)]
    public int fps = 30;

    int spriteIndex;
    SpriteRenderer spriteRenderer;
    float last;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        // With fps 30, the sprite changes only after more than 1/30 s has passed since the last
        // change, and at most once per rendered frame.
        if (Time.time <= last + (1f / fps))
            return;

        last = Time.time;

        if (spritesheet.Length == 0)
        {
            return;
        }

        spriteIndex = (spriteIndex + 1);       
        if (spriteIndex >= spritesheet.Length)
        {
            spriteIndex = 0;
        }

        spriteRenderer.sprite = spritesheet[spriteIndex];
    }
}
