/*
 * Spins the object about one chosen Euler axis each frame, starting from the rotation it has at
 * Start.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    public enum Axis
    {
        X,
        Y,
        Z
    }

    #region Variables

    private Vector3 angle;

    [SerializeField]
    private bool isGoRight;

    [SerializeField]
    [Range(0.1f, 10f)]
    private float speed = 1f;

    [SerializeField]
    private Axis axis = Axis.Y;

    #endregion

    #region Unity Methods

    void Start()
    {
        angle = transform.eulerAngles;
    }

    void Update()
    {
        // This is 72 degrees per second times speed, so a speed of 1 makes one full turn every 5
        // seconds; isGoRight makes the step negative.
        var unit = Time.deltaTime * 36f * 2f * speed * (isGoRight == false ? 1f : -1f);

        if (axis == Axis.X)
        {
            angle.x += unit;
        }
        else if (axis == Axis.Y)
        {
            angle.y += unit;
        }
        else if (axis == Axis.Z)
        {
            angle.z += unit;
        }
        transform.eulerAngles = angle;
    }

    #endregion
}
