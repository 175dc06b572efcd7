/*
 * Scrolls the shared material's main texture sideways for OffsetLoop seconds, then zeroes the
 * timer so the scroll starts over.
 */
using UnityEngine;

public class HighLightScript : MonoBehaviour {

    public float Speed = .4f;
    public float OffsetLoop = 10;

    float Timer;

    Renderer rend;

    // Use this for initialization
    void Start () {
        rend = GetComponent<Renderer>();

    }
	
	void FixedUpdate () {

        Timer += Time.deltaTime;
        if (Timer < OffsetLoop)
        {
            HighLight();
        }
        if (Timer > OffsetLoop)
        {
            Timer = 0;
        }



    }

    void HighLight()
    {
        float offset = Timer* Speed;

        // Changing sharedMaterial moves the texture on every renderer that uses this material.
        rend.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(offset, 0.0f));
    }
}
