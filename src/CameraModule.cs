/*
 * Base for camera modules. It holds the camera, player and Setup assigned by the controller, with
 * empty Start and Update hooks.
 */
using UnityEngine;

public abstract class CameraModule
{
    public Camera camera;
    public Player player;
    public CameraController.Setup setup;

    protected Transform transform => camera.transform;


    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    protected T GetModule<T>() where T : CameraModule
    {
        return Object.FindObjectOfType<CameraController>().GetModule<T>();
    }
}
