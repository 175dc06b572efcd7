// Stand-in for VoxelBusters Native Plugins demo scaffolding used by the SDK's own demo files: NPDisabledFeatureDemo,
// AddressBookContact and VoxelBusters.Utility.GUIScrollView (types only; the demos hold them in unused fields).
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class AddressBookContact { }
}

namespace VoxelBusters.NativePlugins.Demo
{
    public class NPDisabledFeatureDemo : MonoBehaviour { }
}

namespace VoxelBusters.Utility
{
    public class GUIScrollView { }
}
