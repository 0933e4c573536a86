/*
 * Each frame, moves the object to the point at _time on a Bezier curve with _points as control
 * points, found by repeated linear interpolation.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BezierTest : MonoBehaviour
{
    [SerializeField] Vector3[] _points;
    [SerializeField, Range(0, 1)] float _time;

    private void Update()
    {
        transform.position = GetPoint(_points, _time);
    }

    private Vector3 GetPoint(Vector3[] points, float time)
    {
        var currentPoints = points;

        // Each pass makes one fewer point, so Length-1 passes leave one. For example, three points
        // at 0.5 give two midpoints, then the midpoint of those.
        for (int i = 0; i < points.Length - 1; i++)
        {
            var lerpedPoints = new Vector3[currentPoints.Length - 1];
            for (int j = 0; j < lerpedPoints.Length; j++)
            {
                lerpedPoints[j] = Vector3.Lerp(currentPoints[j], currentPoints[j + 1], time);
            }

            currentPoints = lerpedPoints;
        }

        return currentPoints[0];
    }
}
