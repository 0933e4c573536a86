/*
 * Logs the down, held and up states of the custom "Test" button each frame, then the "Mouse X" and
 * "Mouse Y" axis values.
 */
using CustomInput;
using UnityEngine;

public class TestButton : MonoBehaviour
{

    void Update()
    {
        if (CustomButton.AllButtons1["Test"].GetButtonDown())
        {
            Debug.Log(gameObject.name + " was down");
        }
        if (CustomButton.AllButtons1["Test"].GetButton())
        {
            Debug.Log(gameObject.name + " was pressed");
        }
        if (CustomButton.AllButtons1["Test"].GetButtonUp())
        {
            Debug.Log(gameObject.name + " was uped");
        }
        // This runs unconditionally, so the console gets one axis line every frame.
        Debug.Log("Mouse X - " + CustomAxis.AllAxis["Mouse X"].GetAxisValue() + "___" + "Mouse Y - " + CustomAxis.AllAxis["Mouse Y"].GetAxisValue());
    }
}
