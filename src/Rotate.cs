/*
 * Spins the object every frame by per-axis rates in degrees per second, scaled by rotateSpeed;
 * positive rotateX turns about the negative X axis.
 */
using UnityEngine;

public class Rotate : MonoBehaviour {
public float rotateX;
public float rotateY;
public float rotateZ;
public float rotateSpeed = 1f;
	void Update () 
	{
        transform.Rotate(Vector3.left, rotateX * Time.deltaTime * rotateSpeed);
        transform.Rotate(Vector3.up, rotateY * Time.deltaTime * rotateSpeed);
        transform.Rotate(Vector3.forward, rotateZ * Time.deltaTime * rotateSpeed);
	}
}
