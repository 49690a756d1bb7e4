/*
 * Spins the GameObject every frame about one local axis, chosen in Start, at Speed degrees per
 * second, using either scaled game time or real time that keeps running when Time.timeScale is
 * zero.
 */
using UnityEngine;

public class RotateTransform : MonoBehaviour
{
    public bool useRealTime = false;
    float currentTime;

    float _deltaTime = 0.0f;

    public enum RotationAxis
    { X, Y, Z };

    public enum RotationDirection
    {
        Left,
        Right
    };

    public RotationAxis axis;
    private Vector3 rotationVector;
    public RotationDirection direction;

    public float Speed = 50;

	// Use this for initialization
	void Start () 
    {
        // Turns the chosen axis into a unit vector once, so changing axis after Start has no
        // effect.
        switch (axis)
        {
            case RotationAxis.X:
                rotationVector = new Vector3(1, 0, 0);
                break;
            case RotationAxis.Y:
                rotationVector = new Vector3(0, 1, 0);
                break;
            case RotationAxis.Z:
                rotationVector = new Vector3(0, 0, 1); 
                break;
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (useRealTime)
        {
            _deltaTime = Time.realtimeSinceStartup - currentTime;
            currentTime = Time.realtimeSinceStartup;
        }
        else
        {
            _deltaTime = Time.deltaTime; 
        }
    
        // Left gives a positive angle and Right a negative one; with axis Y, Speed 50 and a 0.02 s
        // frame, Left turns 1 degree.
        gameObject.transform.Rotate(rotationVector * _deltaTime * Speed * (direction == RotationDirection.Left ? 1 : -1));
	}
}
