/*
 * Spins this object around its local Z axis at speed degrees per second, scaled by frame time.
 */
using UnityEngine;

public class Rotetor : MonoBehaviour
{
    public float speed = 10f;
    void Start()
    {
		
    }

    void Update()
    {
        transform.localRotation *= Quaternion.Euler(new Vector3(0, 0, speed * Time.deltaTime));
    }
}
