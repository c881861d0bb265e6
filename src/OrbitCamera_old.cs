/*
 * Orbits a camera around a focus point using mouse drag, the scroll wheel and the arrow keys.
 * Update turns input into a smoothed mouse delta and a clamped distance. LateUpdate then turns
 * that delta into azimuth and tilt angles and places the camera, so the camera moves after every
 * Update of the frame. The focus point slides toward orbitMin or orbitMax as the azimuth nears
 * plus or minus 90 degrees, and back toward orbitCenter as the camera zooms out. After a drag
 * ends, the stored delta keeps turning the camera and fades out.
 */
using UnityEngine;

public class OrbitCamera_old : MonoBehaviour {
	public Vector2 tiltAngleMinMax = new Vector2(-20.0f, 20.0f);
	public float initDistance = 5.0f;
	public Vector2 distanceMinMax = new Vector2(1.0f, 10.0f);
	public Vector2 centerDistanceEffectMinMax = new Vector2(1.0f, 5.0f);
	public float rotationSpeed = 1.0f;
	public float dampening = 0.95f;
	public float minHeight = 0.1f;
	private Vector3 _orbitCenter = Vector3.zero;
	public float distance = 1.0f;
	public float dofDistMin = 1.0f;
	public float dofDistMax = 2.0f;
	public float dofFocalMin = 1.0f;
	public float dofFocalMax = 2.0f;
	
	public Transform orbitCenter;
	public Transform orbitMin;
	public Transform orbitMax;
	public Vector2 initAngles;
	public float azimuthAngle;
	private float tiltAngle;
	public float ler;
	public Camera view;
	public Vector2 additionalRotation;
	private bool _captureOrbit;
	private Vector3 _previousMousePosition;
	Vector3 _storedMouseDelta = Vector2.zero;
	// Use this for initialization
	void Start () {
		// Falls back to the main camera only when none is assigned; orbitCenter, orbitMin and
		// orbitMax have no fallback and are read every LateUpdate.
		if(view == null) {
			view = Camera.main;
		}
		Init();
	}

	/// <summary>
	/// Resets zoom and angles to their start values and drops any leftover drag momentum.
	/// </summary>
	void Init() {
		distance = initDistance;

		azimuthAngle = initAngles.x;
		tiltAngle = initAngles.y;

		_storedMouseDelta = Vector2.zero;
	}

	// Update is called once per frame
	void Update () {
		// Get mouse input for zooming and rotating
		if(Input.GetMouseButtonDown(0)) {
			_captureOrbit = true;
			_storedMouseDelta = Vector2.zero;
			_previousMousePosition = Input.mousePosition;
		}
		
		if(Input.GetMouseButtonUp(0)) {
			_captureOrbit = false;
		}
		if(_captureOrbit) {
			// Each frame keeps half the old delta and half the new movement, which softens
			// one-frame jitter; when the button is up the delta shrinks by dampening per frame, so
			// 0.95 leaves about 36% after 20 frames.
			_storedMouseDelta = _storedMouseDelta * 0.5f + 0.5f * (Input.mousePosition - _previousMousePosition);
			_previousMousePosition = Input.mousePosition;
		} else {
			_storedMouseDelta *= dampening;
		}

		// Get zooming input
		float zoomDelta = Input.GetAxis("Mouse ScrollWheel");
		// Arrow keys replace the scroll value rather than add to it, and Down wins when both are
		// held.
		if(Input.GetKey(KeyCode.UpArrow)) {
			zoomDelta = Time.deltaTime;
		}
		if(Input.GetKey(KeyCode.DownArrow)) {
			zoomDelta = -Time.deltaTime;
		}
		if(Mathf.Abs(zoomDelta) > 0) {
			// Zoom is multiplicative: distance 5 with a scroll of 0.1 becomes 4.5, which is then
			// clamped to distanceMinMax.
			distance = Mathf.Clamp(distance * (1f - zoomDelta), distanceMinMax.x, distanceMinMax.y);
		}
	}
	void LateUpdate () {
		UpdatePosition();
		UpdateView();
	}

	void UpdatePosition() {
		// Angles change only while drag momentum or queued additionalRotation is above a tiny
		// threshold.
		if(_storedMouseDelta.sqrMagnitude > 0.0001f || Vector2.SqrMagnitude(additionalRotation) > 0.00001f) {
				// Each frame the queued rotation loses the share min(deltaTime*5, 1), and the
				// remainder is added to the angles; at 50 fps that share is 0.1.
				float inc = additionalRotation.x * Mathf.Min(Time.deltaTime * 5, 1.0f);
				additionalRotation.x -= inc;

				float dec = additionalRotation.y * Mathf.Min(Time.deltaTime * 5, 1.0f);
				additionalRotation.y -= dec;

			// Mouse motion is scaled by screen size, so a delta of one full screen width adds
			// rotationSpeed degrees.
			azimuthAngle += additionalRotation.x + _storedMouseDelta.x / Screen.width * rotationSpeed;
			// Wraps azimuth into -180..180, which UpdateView relies on when it picks the side of
			// the orbit by sign.
			while(azimuthAngle > 180.0f) {
				azimuthAngle -= 360.0f;
			}
			while(azimuthAngle < -180f) {
				azimuthAngle += 360.0f;
			}
			tiltAngle = Mathf.Clamp(tiltAngle + additionalRotation.y - _storedMouseDelta.y / Screen.height * rotationSpeed, tiltAngleMinMax.x, tiltAngleMinMax.y);			

		}

	}

	void UpdateView() {
		// ler peaks at 1 when azimuth is 90 (or -90 on the other side) and falls to 0 at 0 and
		// 180; azimuth 45 gives 0.5, halfway from orbitCenter to orbitMin.
		if(azimuthAngle >= 0) {
			ler = 1.0f - (Mathf.Abs(90 - azimuthAngle) / 90.0f);
			_orbitCenter = Vector3.Lerp(orbitCenter.position, orbitMin.position, ler);
		} else {
			ler = 1.0f - (Mathf.Abs(-90 - azimuthAngle) / 90.0f);
			_orbitCenter = Vector3.Lerp(orbitCenter.position, orbitMax.position, ler);
		}
		// Pulls the focus back to orbitCenter as distance grows; with the range 1..5, distance 3
		// keeps half the offset, and Lerp clamps the factor, so at 5 or beyond the offset is gone.
		_orbitCenter = Vector3.Lerp(_orbitCenter, orbitCenter.position, (distance - centerDistanceEffectMinMax.x) / (centerDistanceEffectMinMax.y - centerDistanceEffectMinMax.x));
		// Builds the pose from scratch each frame: start at the focus facing +Z, turn by azimuth
		// around world up, then by tilt around the camera's new right axis, then back off by
		// distance along its own view direction.
		view.transform.position = _orbitCenter;
		view.transform.rotation = Quaternion.LookRotation(Vector3.forward);
		view.transform.RotateAround(_orbitCenter, Vector3.up, azimuthAngle);
		view.transform.RotateAround(_orbitCenter, view.transform.right, tiltAngle);
		
		view.transform.Translate(0, 0, -distance);

		// If the camera would sink below minHeight it is lifted and re-aimed at the focus, so the
		// view then no longer follows tiltAngle exactly.
		if(view.transform.position.y < minHeight) {
			Vector3 pos = view.transform.position;
			pos.y = minHeight;
			view.transform.position = pos;
			view.transform.LookAt(_orbitCenter);
		}
		
	}
}
