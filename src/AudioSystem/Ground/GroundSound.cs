using UnityEngine;

namespace AudioSystem.Ground
{
    public class GroundSound : MonoBehaviour
    {
        public GroundSoundType soundType;
        #if UNITY_EDITOR
        private void Reset()
        {
            gameObject.layer = Layers.groundSound;
            var col = GetComponent<BoxCollider>();
            if (col == null)
            {
                col = gameObject.AddComponent<BoxCollider>();
            }

            col.size = new Vector3(1, 0, 1);
        }
        #endif
    }
}
