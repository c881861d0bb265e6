/*
 * Runs the game through Run commands (clicks, waits, mouse, touch, keys, scroll and slider moves)
 * and checks the state that follows. The tests cover the race camera's glide, orbit, pitch and
 * zoom; the older drag camera's inertia and bounds; the on-screen and empty car controllers; the
 * throttle slider; OnStartSendMessage's choice of receivers; and the JSON helper extensions. Some
 * tests build their own objects in code and then advance frames with "wait". Most assertions pin
 * exact values, so a change to a speed, limit or screen position makes them fail.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CameraAndInputTests : Play
{
    [Fact]
    public void OrbitCameraGlidesToItsPoseThenOrbitsZoomsAndTurnsWithinItsLimits()
    {
        OrbitCamera orbit = Get<OrbitCamera>("Main Camera");
        Run("click RaceButton", "wait 5");
        Assert.False(orbit.cameraOnPosition);
        // The glide takes more than 5 frames but is done within 125, and only then does x start to
        // change on its own.
        Run("wait 120");
        Assert.True(orbit.cameraOnPosition);
        float x = orbit.x;
        Run("wait 50");
        // Fifty idle frames add exactly 5 to x, so the camera orbits at 0.1 per frame once it is
        // in position.
        Assert.Equal(x + 5f, orbit.x, 2);

        Run("mouse 500 300", "mouse 500 300 down", "mouse 520 200", "mouse 520 200 up");
        Assert.Equal(x + 9.2f, orbit.x, 2);
        Assert.Equal(60f, orbit.pitch);
        Input.SetTouches(new Touch { deltaPosition = new Vector2(3, 100), phase = TouchPhase.Moved });
        Run("wait 1");
        Assert.Equal(x + 12.2f, orbit.x, 2);
        Assert.Equal(-18f, orbit.pitch);
        Input.SetTouches(new Touch { position = new Vector2(0, 0), deltaPosition = new Vector2(-100, 0), phase = TouchPhase.Moved },
                         new Touch { position = new Vector2(300, 0), deltaPosition = new Vector2(100, 0), phase = TouchPhase.Moved });
        Run("wait 1");
        Assert.Equal(2f, orbit.distance);
        Input.SetTouches(new Touch { position = new Vector2(0, 0), deltaPosition = new Vector2(-100, 0), phase = TouchPhase.Moved },
                         new Touch { position = new Vector2(100, 0), deltaPosition = new Vector2(100, 0), phase = TouchPhase.Moved });
        Run("wait 1");
        Assert.Equal(3.3f, orbit.distance);
        Input.SetTouches();
        // With the touches cleared, the scroll of -0.5 takes exactly 0.5 off the 3.3 distance.
        Run("scroll -0.5");
        Assert.Equal(2.8f, orbit.distance, 4);
        // Only the length is compared, about 3.176 for (0, 1.5, -2.8), so the check holds whatever
        // x and pitch the orbit has reached.
        Assert.Equal(new Vector3(0, 1.5f, -2.8f).magnitude, Object("Main Camera").transform.position.magnitude, 3);
    }

    [Fact]
    public void OldOrbitCameraDragsWithInertiaZoomsAndKeepsAboveTheGround()
    {
        GameObject rig = new GameObject("Rig");
        Camera view = new GameObject("View").AddComponent<Camera>();
        OrbitCamera_old orbit = rig.AddComponent<OrbitCamera_old>();
        orbit.view = view;
        orbit.orbitCenter = new GameObject("Centre").transform;
        orbit.orbitMin = new GameObject("Min").transform;
        orbit.orbitMin.position = new Vector3(2, 0, 0);
        orbit.orbitMax = new GameObject("Max").transform;
        orbit.orbitMax.position = new Vector3(-2, 0, 0);
        orbit.rotationSpeed = 100f;
        orbit.initDistance = 1f;
        // The drag crosses 1024 pixels in a single frame, enough to turn the azimuth by more than
        // 40 degrees.
        Run("wait 1", "mouse 0 0 down", "mouse 1024 0", "wait 1", "mouse 1024 0 up");
        float azimuth = orbit.azimuthAngle;
        Assert.True(azimuth > 40f);
        Run("wait 1");
        // The azimuth keeps growing after the button is released, so the drag leaves inertia
        // behind.
        Assert.True(orbit.azimuthAngle > azimuth);
        Run("wait 400");
        azimuth = orbit.azimuthAngle;
        Run("wait 1");
        // After 400 frames the inertia has died out and one more frame changes nothing.
        Assert.Equal(azimuth, orbit.azimuthAngle);

        orbit.azimuthAngle = 90f;
        Run("wait 1");
        // orbitMin sits at x = 2 and orbitMax at x = -2; the azimuths 90 and -45 are chosen to
        // give ler values of 1 and 0.5.
        Assert.Equal(1f, orbit.ler, 3);
        Assert.True(view.transform.position == new Vector3(1f, orbit.minHeight, 0));
        orbit.azimuthAngle = -45f;
        Run("wait 1");
        Assert.Equal(0.5f, orbit.ler, 3);

        Run("scroll 0.5");
        Assert.Equal(1f, orbit.distance);
        orbit.distance = 9.99f;
        Run("key DownArrow", "wait 10", "unkey DownArrow");
        // Starting from 9.99, ten frames of DownArrow end at exactly 10, so the distance stops at
        // that bound instead of passing it.
        Assert.Equal(10f, orbit.distance);
        Run("key UpArrow", "wait 10");
        Assert.True(orbit.distance < 10f);
        // The 1e-4 allows for float error in the camera's height.
        Assert.True(view.transform.position.y >= orbit.minHeight - 1e-4f);
    }

    /// <summary>
    /// Drivetrain is added before the controller, which looks it up with GetComponent in Awake.
    /// </summary>
    static CarController TestCar(System.Type controller)
    {
        GameObject car = new GameObject("Test car");
        car.AddComponent<Rigidbody>();
        car.AddComponent<Drivetrain>();
        car.AddComponent(controller);
        CarDynamics dynamics = car.AddComponent<CarDynamics>();
        // CarDynamics' own Awake selects its default, MobileCarController, which this object
        // lacks; this call selects the controller that was actually added and sets carController.
        dynamics.SetController(controller.Name);
        return dynamics.carController;
    }

    [Fact]
    public void OnScreenButtonsDriveTheCarWhileHeldAndTheEmptyControllerGivesOnlyTheClutch()
    {
        CarController gui = TestCar(typeof(GUICarController));
        // Input follows the held pointer: pressing at one point gives full throttle, and moving it
        // elsewhere switches to brake or steer.
        Run("mouse 140 718 down", "wait 1");
        Assert.Equal(1f, gui.throttleInput);
        Run("mouse 140 548", "wait 1");
        Assert.Equal(0f, gui.throttleInput);
        Assert.Equal(1f, gui.brakeInput);
        Run("mouse 50 628", "wait 1");
        Assert.Equal(-1f, gui.steerInput);
        Run("mouse 220 628", "wait 1");
        Assert.Equal(1f, gui.steerInput);
        // Releasing the pointer brings steering back to 0.
        Run("mouse 220 628 up", "wait 1");
        Assert.Equal(0f, gui.steerInput);

        // The first test car still exists; this one's empty controller ignores the held pointer
        // and passes on only the clutch.
        CarController empty = TestCar(typeof(EmptyCarController));
        empty.externalClutchInput = 0.7f;
        Run("mouse 140 718 down", "wait 1");
        Assert.Equal(0f, empty.throttleInput);
        Assert.Equal(0.7f, empty.clutchInput);
        // A negative external clutch comes out as 0.
        empty.externalClutchInput = -1f;
        Run("wait 1");
        Assert.Equal(0f, empty.clutchInput);
    }

    [Fact]
    public void ThrottleSliderSnapsToFullAndGoesBackOnRelease()
    {
        // The slider only appears once its option is turned on before the race.
        Run("click ThrottleSliderCheckbox", "click OptionsOkButton");
        ToRace();
        Run("slide ThrottleSlider 0.7");
        Assert.Equal(0.7f, Get<UISlider>("ThrottleSlider").sliderValue);
        // 0.7 is kept as it is, but 0.85 snaps to full.
        Run("slide ThrottleSlider 0.85");
        Assert.Equal(1f, Get<UISlider>("ThrottleSlider").sliderValue);
        Run("release ThrottleSlider");
        Assert.Equal(0f, Get<UISlider>("ThrottleSlider").sliderValue);
    }

    /// <summary>
    /// Ping takes the GameObject passed as the message's argument, so each receiver records who
    /// sent to it.
    /// </summary>
    class Receiver : MonoBehaviour
    {
        public List<GameObject> from = new List<GameObject>();
        void Ping(GameObject sender) { from.Add(sender); }
    }

    [Fact]
    public void OnStartSendMessageSendsToItsTargetItselfOrTheChildren()
    {
        GameObject target = new GameObject("Target"), child = new GameObject("Child"), self = new GameObject("Self"), quiet = new GameObject("Quiet");
        child.transform.parent = target.transform;
        Receiver t = target.AddComponent<Receiver>(), c = child.AddComponent<Receiver>(), s = self.AddComponent<Receiver>(), q = quiet.AddComponent<Receiver>();
        GameObject sender = new GameObject("Sender");
        OnStartSendMessage toChildren = sender.AddComponent<OnStartSendMessage>();
        toChildren.target = target;
        toChildren.functionName = "Ping";
        toChildren.includeChildren = true;
        // With no target set, the sender messages itself.
        self.AddComponent<OnStartSendMessage>().functionName = "Ping";
        // With no functionName set, nothing is sent.
        quiet.AddComponent<OnStartSendMessage>();
        Run("wait 1");
        Assert.Equal(new[] { sender }, t.from);
        Assert.Equal(new[] { sender }, c.from);
        Assert.Equal(new[] { self }, s.from);
        Assert.Empty(q.from);
    }

    [Fact]
    public void JsonHelpersEncodeAndDecodeAndGiveNullOnTheWrongInput()
    {
        // The round trip brings the number back as a double and the list back as an ArrayList.
        Hashtable table = new Hashtable { { "score", 12.5 }, { "names", new ArrayList { "a", "b" } } };
        Hashtable back = table.toJson().hashtableFromJson();
        Assert.Equal(12.5, back["score"]);
        Assert.Equal(new ArrayList { "a", "b" }, back["names"]);
        Assert.Equal("{\"id\":\"x\"}", new Dictionary<string, string> { { "id", "x" } }.toJson());
        // The null element still counts, so the list has 2 entries.
        Assert.Equal(2, "[{\"a\":true},null]".arrayListFromJson().Count);
        // Truncated input gives null, and so does valid JSON of the wrong kind (an object for
        // arrayListFromJson, an array for hashtableFromJson).
        Assert.Null("[1,2".arrayListFromJson());
        Assert.Null("{\"a\":1}".arrayListFromJson());
        Assert.Null("[1]".hashtableFromJson());
        Assert.Null("{".hashtableFromJson());
    }
}
