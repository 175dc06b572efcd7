// Stand-in for VoxelBusters Native Plugins' entry point (NPBinding, global namespace): one instance of each feature per world.
using UnityEngine;
using VoxelBusters.NativePlugins;

public class NPBinding
{
    static CloudServices cloudServices;
    static NotificationService notificationService;
    static Utility utility;
    static UI ui;
    static Sharing sharing;

    static NPBinding()
    {
        Host.WorldReset += () =>
        {
            cloudServices = null; notificationService = null; utility = null; ui = null; sharing = null;
            CloudServices.ResetEvents();
            NPSettings.Reset();
        };
    }

    public static CloudServices CloudServices => cloudServices ??= new CloudServices();
    public static NotificationService NotificationService => notificationService ??= new NotificationService();
    public static Utility Utility => utility ??= new Utility();
    public static UI UI => ui ??= new UI();
    public static Sharing Sharing => sharing ??= new Sharing();
}
