using UnityEngine;

public class RotateScript : MonoBehaviour {

    public float speed;

	// Update is called once per frame
	void Update () {

        // Multiplying by deltaTime makes speed degrees per second, frame-rate independent, around
        // local Y.
        transform.Rotate(0f, Time.deltaTime * speed, 0f);


    }
}
