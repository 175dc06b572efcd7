using UnityEngine;

public class FogOffsetScript : MonoBehaviour {

    public float Speed;
    float startTime;
    Renderer rend;

    // Use this for initialization
    void Start () {
        rend = GetComponent<Renderer>();

    }
	
	// Update is called once per frame
	void Update () {
        float offset = Time.time * Speed;
        // Renderer.material gives this object its own material copy, so other users of the
        // material are unaffected.
        rend.material.SetTextureOffset("_MainTex", new Vector2(offset, 0.0f));

    }
}
