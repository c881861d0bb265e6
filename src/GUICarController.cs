/*
 * Drives a car from four on-screen buttons. OnGUI records which buttons are held into three axis
 * fields, and GetInput later copies them into the throttle, brake and steering outputs.
 */
using UnityEngine;

public class GUICarController : CarController {
    /// <summary>
    /// Throttle and brake axes hold 0 or 1, and the steering axis holds -1, 0 or 1.
    /// </summary>
    private float axisH, axisVT, axisVB;

    protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput,
        out float handbrakeInput, out float clutchInput, out bool startEngineInput, out bool changeCameraInput,
        out int targetGear) {
        throttleInput = axisVT;
        steerInput = steerInputRaw = axisH;
        brakeInput = axisVB;
        handbrakeInput = 0;
        clutchInput = Mathf.Max(0, externalClutchInput);
        startEngineInput = false;
        changeCameraInput = false;

        // get target gear from automatic/semi-automatic gearbox
        targetGear = drivetrain.gear; //IMPORTANT TO KEEP THIS FOR GEARBOX

    }

    void OnGUI() {
        // Reset at the start of every OnGUI call, so a value lasts only while its button is held.
        axisH = axisVB = axisVT = 0;
        if (GUI.RepeatButton(new Rect(100, 10, 80, 80), "W")) {
            axisVT = 1;
        }
        if (GUI.RepeatButton(new Rect(100, 180, 80, 80), "S")) {
            axisVB = 1;
        }
        if (GUI.RepeatButton(new Rect(10, 100, 80, 80), "A")) {
            axisH = -1;
        }
        // If A and D are both held, D is checked last and wins, giving 1.
        if (GUI.RepeatButton(new Rect(180, 100, 80, 80), "D")) {
            axisH = 1;
        }
    }
}
