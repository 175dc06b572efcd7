/*
 * Cycles an Image's sprite through an array at a set frame rate and wraps back to the first frame
 * after the last.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace DefaultNamespace
{
    [RequireComponent(typeof(Image))]
    public class UISpriteAnimation : MonoBehaviour
    {
        [MinValue(1)]
        public int fps = 30;
        [DrawWithUnity]
        public Sprite[] spritesheet;

        private int spriteIndex;
        
        private Image image;
        private float last = 0;
        
        
        void Awake()
        {
            image = GetComponent<Image>();
        }

        void Update()
        {
            // The frame interval is 1/fps, so 30 fps swaps the sprite about every 0.033 seconds.
            if (Time.time > last + 1f / fps)
            {
                last = Time.time;
                // The timer resets before this check, so an empty array simply shows nothing.
                if (spritesheet.Length == 0) return;
                
                // Because of the pre-increment, the first swap shows index 1, and index 0 appears
                // only after a wrap.
                if (++spriteIndex >= spritesheet.Length) spriteIndex = 0;
                image.sprite = spritesheet[spriteIndex];
            }
        }
    }
}
