// Stand-in for the vehicle-physics package, plain: no simulation. The car's Rigidbody velocity
// (set by the host, as the physics would) gives the speed and the slide; the controllers read
// their input each Update and keep it in public fields.
using UnityEngine;

public abstract class CarController : MonoBehaviour
{
    public float throttleInput;
    public float brakeInput;
    public float steerInput;
    public float steerInputRaw;
    public float handbrakeInput;
    public float clutchInput;
    public bool startEngineInput;
    public bool changeCameraInput;
    public int targetGear;
    public float externalClutchInput;
    public float steerInputMultiplier = 1f;
    public bool autoReverse = true;
    protected Drivetrain drivetrain;

    /// <summary>Which way the car slides: the sign of its sideways velocity, 0 when still.</summary>
    public float sign
    {
        get
        {
            Rigidbody body = GetComponent<Rigidbody>();
            if (body == null) return 0;
            float side = Vector3.Dot(body.velocity, transform.right);
            return Mathf.Abs(side) < 0.01f ? 0 : Mathf.Sign(side);
        }
    }

    protected abstract void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out bool changeCameraInput, out int targetGear);

    void Awake()
    {
        drivetrain = GetComponent<Drivetrain>();
    }

    void Update()
    {
        GetInput(out throttleInput, out brakeInput, out steerInput, out handbrakeInput, out clutchInput, out startEngineInput, out changeCameraInput, out targetGear);
    }
}

public class MobileCarController : CarController
{
    public bool accelerometerSteer = true;
    public float NGUIThrottleInput;
    public float NGUIBrakeInput;

    protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out bool changeCameraInput, out int targetGear)
    {
        throttleInput = NGUIThrottleInput;
        brakeInput = NGUIBrakeInput;
        steerInput = steerInputRaw = accelerometerSteer ? Mathf.Clamp(Input.acceleration.x, -1f, 1f) : 0f;
        handbrakeInput = 0;
        clutchInput = Mathf.Max(0, externalClutchInput);
        startEngineInput = false;
        changeCameraInput = false;
        targetGear = drivetrain.gear;
    }
}

public class CarDynamics : MonoBehaviour
{
    /// <summary>The controllers a car can be driven by, by their class names.</summary>
    public enum Controller { MobileCarController, GUICarController, EmptyCarController }

    public Controller controller = Controller.MobileCarController;
    public CarController carController;
    public Skidmarks skidmarks;

    void Awake()
    {
        SetController(controller.ToString());
    }

    /// <summary>Makes the CarController of that class name the active one; the others are disabled.</summary>
    public void SetController(string controllerName)
    {
        foreach (CarController c in GetComponentsInChildren<CarController>(true))
        {
            c.enabled = c.GetType().Name == controllerName;
            if (c.enabled) carController = c;
        }
    }
}

public class Drivetrain : MonoBehaviour
{
    public float rpm = 1000f;
    public float maxRPM = 7000f;
    public int gear = 1;
    public int neutral = 1;
    public bool automatic = true;

    /// <summary>The body's speed in m/s.</summary>
    public float velo
    {
        get
        {
            Rigidbody body = GetComponent<Rigidbody>();
            return body == null ? 0f : body.velocity.magnitude;
        }
    }
}

public class Arcader : MonoBehaviour
{
    public float overallStrength = 1f;

    /// <summary>The angle in degrees between the body's velocity and its heading; 0 when still.</summary>
    public float angleY
    {
        get
        {
            Rigidbody body = GetComponent<Rigidbody>();
            return body == null || body.velocity.magnitude < 0.01f ? 0f : Vector3.Angle(body.velocity, transform.forward);
        }
    }
}

public class Skidmarks : MonoBehaviour
{
}

public class CarCameras : MonoBehaviour
{
    public Camera activeCamera;
}
