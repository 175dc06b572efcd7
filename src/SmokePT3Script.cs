using UnityEngine;

public class SmokePT3Script : MonoBehaviour {

    public float Speed;
    float startTime;
    Renderer rend;

    // Use this for initialization
    void Start()
    {
        rend = GetComponent<Renderer>();

    }

    // Update is called once per frame
    void Update()
    {
        float offset = Time.time * Speed;
        // Offset grows without bound from Time.time; Renderer.material makes a per-object material
        // copy.
        rend.material.SetTextureOffset("_MainTex", new Vector2(offset, 0.0f));

    }
}
