/*
 * Polls the current gamepad each physics step, logging when the right trigger is pressed and
 * logging the left stick value; with no gamepad connected it returns at once.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using TalteTix;

public class MyPlayerScript : MonoBehaviour
{

    private void FixedUpdate()
    {
        Gamepad gamepad = Gamepad.current;

        if (gamepad == null)
        {
            return;
        }

        if (gamepad.rightTrigger.wasPressedThisFrame)
        {
            Debug.Log("ici");
        }

        Vector2 leftS = gamepad.leftStick.ReadValue();
        Debug.Log("La  " + leftS);
    }
}
