using UnityEngine;

namespace Util
{
    public static class AudioUtil
    {

        #region Clip
        public static void PlayOnEditor(this AudioClip clip)
        {
            #if ENABLE_EDITOR_AUDIO_CONTROLS && UNITY_EDITOR
            MasterDirector.PlayClipOnEditor(clip);
            #endif
        }
        #endregion
    }
}
