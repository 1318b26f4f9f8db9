/*
 * Moves the object left by _speed each frame and wraps it back to the start point's x once it
 * passes the end point.
 */
using UnityEngine;

public class TrainCloud : MonoBehaviour
{
    [SerializeField]
    private Transform _startPoint;

    [SerializeField]
    private Transform _endPoint;

    [SerializeField]
    private float _speed;

    private void Update()
    {
        // The step is per frame: at 60 fps with _speed 0.1 it covers 6 units a second.
        transform.SetX(transform.position.x - _speed);

        if (transform.position.x < _endPoint.position.x)
        {
            transform.SetX(_startPoint.position.x);
        }
    }
}
