/*
 * Moves the camera around the world origin. After enabling, it first glides toward the pose set by
 * pitch, x and distance; once there it becomes user-driven, with drag to orbit, pinch or scroll to
 * zoom, and a slow spin when idle. Yaw is eased through xSmooth, while pitch and distance apply at
 * once.
 */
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
	private Quaternion targetRotation;
	private Vector3 targetPosition;

	private void OnEnable()
	{
		targetRotation = Quaternion.Euler(pitch, x, 0f);
		targetPosition = targetRotation * new Vector3(0f, y, -distance);
		cameraOnPosition = false;
	}

	private void LateUpdate()
	{
		if (cameraOnPosition)
		{
			if (Input.GetMouseButton(0) && Input.touchCount == 0)
			{
				// Squaring the axis while keeping its sign makes small drags finer: an axis value
				// of 0.5 turns x by 0.25 * xSpeed.
				x += Input.GetAxis("Mouse X") * Mathf.Abs(Input.GetAxis("Mouse X")) * xSpeed;
				pitch -= Input.GetAxis("Mouse Y") * Mathf.Abs(Input.GetAxis("Mouse Y")) * pitchSpeed;
			}
			else if (Input.touchCount == 1)
			{
				x += Input.GetTouch(0).deltaPosition.x * xSpeed;
				pitch -= Input.GetTouch(0).deltaPosition.y * pitchSpeed;
			}
			else
			{
				// With no input the view keeps turning at 5 degrees per second.
				x += Time.deltaTime * 5f;
			}
			pitch = Mathf.Clamp(pitch, -18f, 60f);
			xSmooth = Mathf.SmoothDamp(xSmooth, x, ref xVelocity, smoothTime);
			if (Input.touchCount > 1 && (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved))
			{
				Touch touch = Input.GetTouch(0);
				Touch touch2 = Input.GetTouch(1);
				curDist = Vector2.Distance(touch.position, touch2.position);
				// Fingers spreading apart bring the camera closer; lastDist starts at 0, so the
				// first pinch frame counts as spreading.
				if (curDist > lastDist)
				{
					distance -= Vector2.Distance(touch.deltaPosition, touch2.deltaPosition) * pinchSpeed * 0.01f;
				}
				else
				{
					distance += Vector2.Distance(touch.deltaPosition, touch2.deltaPosition) * pinchSpeed * 0.01f;
				}
				lastDist = curDist;
			}
			else if (Input.GetAxis("Mouse ScrollWheel") != 0f)
			{
				// The scroll value is added as is, so a positive value pushes the camera out.
				distance += Input.GetAxis("Mouse ScrollWheel");
			}
			if (distance <= minimumDistance)
			{
				distance = minimumDistance;
			}
			if (distance >= maximumDistance)
			{
				distance = maximumDistance;
			}
			Quaternion rotation = Quaternion.Euler(pitch, xSmooth, 0f);
			transform.rotation = rotation;
			transform.position = rotation * new Vector3(0f, y, -distance);
		}
		else
		{
			// Keeping xSmooth equal to x during the glide lets interactive mode start without a
			// yaw jump.
			xSmooth = x;
			transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * 5f);
			transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * 5f);
			// Control passes to the user only once rotation, compared as Euler angles, and
			// position are both within 0.1.
			if ((transform.rotation.eulerAngles - targetRotation.eulerAngles).magnitude < 0.1f && (transform.position - targetPosition).magnitude < 0.1f)
			{
				cameraOnPosition = true;
			}
		}
	}
}
