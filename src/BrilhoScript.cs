/*
 * Spins the object around its up axis and pulses its X and Z scale over time.
 */
using UnityEngine;

public class BrilhoScript : MonoBehaviour {

    public float rotateSpeed;
    float speedRot;

    public float scaleSpeed;
    float speedSca;

    Renderer rend;

    // Use this for initialization
    void Start () {
        GetComponent<Renderer>();

    }
	
	void FixedUpdate () {

        //Rotação
        speedRot = rotateSpeed * Time.deltaTime;
        transform.Rotate(Vector3.up * speedRot);

        //Escala
        speedSca = scaleSpeed * Time.time;

        // PingPong makes X and Z rise from 0 to 1 and fall back, so Y keeps its value; scaleSpeed
        // 0.5 at 3 seconds gives 1.5, which maps to 0.5.
        transform.localScale = new Vector3(Mathf.PingPong(speedSca, 1.0f), transform.localScale.y, Mathf.PingPong(speedSca, 1.0f));

    }
}
