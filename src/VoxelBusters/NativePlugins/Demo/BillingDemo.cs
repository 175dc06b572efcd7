using UnityEngine;
using VoxelBusters.Utility;

namespace VoxelBusters.NativePlugins.Demo
{
    /// <summary>
    /// The billing demo is an empty subclass of NPDisabledFeatureDemo.
    /// </summary>
    public class BillingDemo : NPDisabledFeatureDemo
    {
    }
}
