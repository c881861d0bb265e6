/*
 * Supplies a car controller that gives no driver input: throttle, brake, steering and handbrake
 * stay at zero, and only an external clutch value passes through.
 */
using UnityEngine;

public class EmptyCarController : CarController {

    protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput,
        out float handbrakeInput, out float clutchInput, out bool startEngineInput, out bool changeCameraInput,
        out int targetGear) {

        throttleInput = 0;
        steerInput = steerInputRaw = 0;
        brakeInput = 0;
        handbrakeInput = 0;
        // Negative external clutch values are clamped to zero, so -0.5 becomes 0.
        clutchInput = Mathf.Max(0, externalClutchInput);
        startEngineInput = false;
        changeCameraInput = false;

        // get target gear from automatic/semi-automatic gearbox
        targetGear = drivetrain.gear; //IMPORTANT TO KEEP THIS FOR GEARBOX

    }

}
