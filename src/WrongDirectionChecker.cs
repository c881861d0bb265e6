using UnityEngine;

/// <summary>
/// The waypoint container's children, in order, make a closed route; wrongDirection is set while
/// the car moves against that order along the nearest leg. Free ride never flags it.
/// </summary>
public class WrongDirectionChecker : MonoBehaviour
{
	public GameObject waypointContainer;
	public bool freerideMode;
	public bool wrongDirection;
	const float MinimumSpeed = 1f;

	void Update()
	{
		if (freerideMode || waypointContainer == null)
		{
			wrongDirection = false;
			return;
		}
		Vector3 velocity = rigidbody != null ? rigidbody.velocity : Vector3.zero;
		velocity.y = 0;
		// Standing still keeps the last reading.
		if (velocity.magnitude < MinimumSpeed)
			return;

		Transform container = waypointContainer.transform;
		int count = container.childCount;
		if (count < 2)
			return;
		Vector3 position = transform.position;
		float nearest = float.MaxValue;
		Vector3 legDirection = Vector3.zero;
		for (int i = 0; i < count; i++)
		{
			Vector3 from = container.GetChild(i).position;
			Vector3 leg = container.GetChild((i + 1) % count).position - from;
			leg.y = 0;
			Vector3 offset = position - from;
			offset.y = 0;
			float t = leg.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(offset, leg) / leg.sqrMagnitude) : 0;
			float distance = (offset - leg * t).magnitude;
			if (distance < nearest)
			{
				nearest = distance;
				legDirection = leg;
			}
		}
		wrongDirection = Vector3.Dot(velocity, legDirection) < 0;
	}
}
