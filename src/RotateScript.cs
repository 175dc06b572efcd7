using UnityEngine;

public class RotateScript : MonoBehaviour {

    public float speed;

	// Update is called once per frame
	void Update () {

        // Multiplying by deltaTime makes speed degrees per second, frame-rate independent, around
        // local Y.
        float rota = Time.deltaTime * speed;
        transform.Rotate(0f, rota, 0f);


    }
}
