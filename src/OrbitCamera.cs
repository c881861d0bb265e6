using UnityEngine;

public class OrbitCamera : MonoBehaviour
{
	public float x;
	public float y;
	private float lastDist;
	private float curDist;
	public float xSmooth;
	private float xVelocity;
	public float pitch;
	public bool cameraOnPosition;
	public float xSpeed = 1f;
	public float pitchSpeed = 1f;
	public float pinchSpeed = 1f;
	public float distance = 10f;
	public float minimumDistance = 5f;
	public float maximumDistance = 100f;
	private float smoothTime = 0.3f;
	private Vector3 vdistance;
	private Quaternion targetRotation;
	private Vector3 targetPosition;

	/// <summary>
	/// On every enable the camera first glides to the preset pose; user control starts only once it
	/// arrives.
	/// </summary>
	private void OnEnable()
	{
		this.targetRotation = Quaternion.Euler(this.pitch, this.x, 0f);
		this.vdistance = new Vector3(0f, this.y, -this.distance);
		this.targetPosition = this.targetRotation * this.vdistance;
		this.cameraOnPosition = false;
	}

	private void LateUpdate()
	{
		if (this.cameraOnPosition)
		{
			// Mouse dragging is ignored while touching, since touch input can also drive the mouse
			// button on mobile. Squaring the axis keeps small moves fine and large moves fast.
			if (Input.GetMouseButton(0) && Input.touchCount == 0)
			{
				this.x += Input.GetAxis("Mouse X") * Mathf.Abs(Input.GetAxis("Mouse X")) * this.xSpeed;
				this.pitch -= Input.GetAxis("Mouse Y") * Mathf.Abs(Input.GetAxis("Mouse Y")) * this.pitchSpeed;
			}
			else if (Input.touchCount == 1)
			{
				this.x += Input.GetTouch(0).deltaPosition.x * this.xSpeed;
				this.pitch -= Input.GetTouch(0).deltaPosition.y * this.pitchSpeed;
			}
			else
			{
				// With no input the camera slowly auto-orbits at 5 degrees per second.
				this.x += Time.deltaTime * 5f;
			}
			this.pitch = Mathf.Clamp(this.pitch, -18f, 60f);
			// Yaw is smoothed over 0.3 seconds; pitch is applied directly.
			this.xSmooth = Mathf.SmoothDamp(this.xSmooth, this.x, ref this.xVelocity, this.smoothTime);
			if (Input.touchCount > 1 && (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved))
			{
				Touch touch = Input.GetTouch(0);
				Touch touch2 = Input.GetTouch(1);
				this.curDist = Vector2.Distance(touch.position, touch2.position);
				// Fingers moving apart zoom in and moving together zoom out; the step is the
				// difference of the two finger deltas, scaled by 0.01.
				if (this.curDist > this.lastDist)
				{
					// lastDist persists between gestures, so the first frame of a new pinch
					// compares against the previous pinch's final spread.
					this.distance -= Vector2.Distance(touch.deltaPosition, touch2.deltaPosition) * this.pinchSpeed * 0.01f;
				}
				else
				{
					this.distance += Vector2.Distance(touch.deltaPosition, touch2.deltaPosition) * this.pinchSpeed * 0.01f;
				}
				this.lastDist = this.curDist;
			}
			else if (Input.GetAxis("Mouse ScrollWheel") != 0f)
			{
				this.distance += Input.GetAxis("Mouse ScrollWheel");
			}
			// Distance is clamped to the minimum and maximum range after every input source.
			if (this.distance <= this.minimumDistance)
			{
				this.distance = this.minimumDistance;
			}
			if (this.distance >= this.maximumDistance)
			{
				this.distance = this.maximumDistance;
			}
			Quaternion quaternion = Quaternion.Euler(this.pitch, this.xSmooth, 0f);
			Vector3 vector = new Vector3(0f, this.y, -this.distance);
			Vector3 vector2 = quaternion * vector;
			base.transform.rotation = quaternion;
			// The orbit is centred on the world origin, not on a target object.
			base.transform.position = vector2;
		}
		else
		{
			this.xSmooth = this.x;
			// Lerping by deltaTime times 5 gets closer each frame without a fixed duration.
			base.transform.rotation = Quaternion.Lerp(base.transform.rotation, this.targetRotation, Time.deltaTime * 5f);
			base.transform.position = Vector3.Lerp(base.transform.position, this.targetPosition, Time.deltaTime * 5f);
			// Arrival needs both rotation and position within 0.1; euler angles that wrap around
			// 360 can keep the angle gap large for a time.
			if ((base.transform.rotation.eulerAngles - this.targetRotation.eulerAngles).magnitude < 0.1f && (base.transform.position - this.targetPosition).magnitude < 0.1f)
			{
				this.cameraOnPosition = true;
			}
		}
	}
}
