using System;
using System.Reflection;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class ScreenRatioToCameraFov : MonoBehaviour
{
    [FormerlySerializedAs("autoUpdate")]
    [SerializeField] private bool autoUpdateInEditMode = false;
    [Serializable]
    public class RatioToFovSetup
    {
        public string name;
        public RatioToFovSetup(string name, float height, float width) : this(height, width)
        {
            this.name = name;
        }
        public float height = 18f;
        public float width = 9f;
        public float fov = 20f;
        public RatioToFovSetup(float height, float width)
        {
            this.width = width;
            this.height = height;
        }
        public float ratio => height / width;
    }

    public RatioToFovSetup[] ratioToFovSetups;

    void Start()
    {
        EvaluateCurrent();
    }

    private void OnValidate()
    {
        if (enabled && autoUpdateInEditMode)
        {
            EvaluateCurrent();
        }
    }

    #if UNITY_EDITOR
    void Reset()
    {
        ratioToFovSetups = new RatioToFovSetup[2]
        {
            new RatioToFovSetup("default", 16f, 9f),
            new RatioToFovSetup("iPad", 4f, 3f),
        };
    }
    #endif

    [Button(ButtonSizes.Small)]
    public void EvaluateCurrent()
    {
        var gameViewSize = GetMainGameViewSize();
        var heightf = gameViewSize.y;
        var widthf = gameViewSize.x;
        var fov = Evaluate(heightf, widthf);
        GetComponent<Camera>().fieldOfView = fov;
    }

    public float Evaluate(float height, float width)
    {
        if (ratioToFovSetups == null || ratioToFovSetups.Length == 0)
        {
            return GetComponent<Camera>().fieldOfView;
        }
        var ratio = height / width;

        AnimationCurve curve = new AnimationCurve();
        foreach (var setup in ratioToFovSetups)
            curve.AddKey(setup.ratio, setup.fov);

        return curve.Evaluate(ratio);
    }

    private static Vector2 GetMainGameViewSize()
    {
        if (!Application.isEditor)
            return new Vector2(Screen.width, Screen.height);
        Type T = Type.GetType("UnityEditor.GameView,UnityEditor");
        MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView",BindingFlags.NonPublic | BindingFlags.Static);
        System.Object Res = GetSizeOfMainGameView.Invoke(null,null);
        return (Vector2)Res;
    }
}
