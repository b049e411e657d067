/*
 * Rotates the transform each frame by RotationPerSecond degrees, scaled by frame time.
 */
using UnityEngine;

public class Spinner : MonoBehaviour
{
    public Vector3 RotationPerSecond;
    void Update()
    {
        transform.Rotate(RotationPerSecond * Time.deltaTime);
    }
}
