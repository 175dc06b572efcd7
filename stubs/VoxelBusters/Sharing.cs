// Stand-in for VoxelBusters Native Plugins sharing (VoxelBusters.NativePlugins.Sharing, ShareSheet, UI): a shown share sheet
// is recorded in Sharing.Shown and reported closed.
using System;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
    public enum eShareResult { CLOSED }

    public class ShareSheet
    {
        public string Text { get; set; }
        public string URL { get; set; }
        public bool HasScreenShot { get; private set; }
        public void AttachScreenShot() => HasScreenShot = true;
        public override string ToString() => Text + " " + URL + (HasScreenShot ? " [screenshot]" : "");
    }

    public class Sharing
    {
        public delegate void SharingCompletion(eShareResult _result);
        public readonly List<ShareSheet> Shown = new List<ShareSheet>();

        public void ShowView(ShareSheet _shareView, SharingCompletion _onCompletion)
        {
            Shown.Add(_shareView);
            Console.WriteLine("[Sharing] " + _shareView);
            // The completion runs at once with CLOSED and no sheet is shown, unlike the plugin,
            // which opens the native share sheet and reports only after the user closes it.
            _onCompletion?.Invoke(eShareResult.CLOSED);
        }
    }

    public class UI
    {
        public void SetPopoverPointAtLastTouchPosition() { }
    }
}
