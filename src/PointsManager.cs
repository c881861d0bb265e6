/*
 * Scores drifting for a car on every physics step. The slip angle and speed add to a pending
 * partial score, and when the drift ends that score is multiplied by the combo factor and banked
 * into the total, with the HUD labels updated along the way. Start finds sibling components and
 * places four corner markers from the collider bounds. FixedUpdate casts side rays from those
 * markers to find nearby obstacles and raise a proximity multiplier. Collision callbacks wipe the
 * pending score and set a flag that FixedUpdate clears after two seconds.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

#region PointsManager

public class PointsManager : MonoBehaviour
{
	public UILabel totalPointsLabel;
	public UILabel partialPointsLabel;
	public UILabel driftAngleLabel;
	public Transform proximityArrowRear;
	public Transform proximityArrowFront;
	
	private Rigidbody body;
	private CarDynamics carDynamics;
	private Drivetrain drivetrain;
	private Arcader arcader;
	private WrongDirectionChecker wrongDirectionChecker;
	
	/// <summary>
	/// Banked score, added to only when a drift ends, as partialPoints times driftComboFactor.
	/// </summary>
	[HideInInspector] public ObscuredInt totalPoints = 0;
	
	public float speedFactor;
	public float driftAngleFactor;
	public float driftTimeFactor;
	public float totalFactor;
	public int driftComboFactor = 1;
	/// <summary>
	/// Reset to 1 on every step and raised only while a proximity ray keeps hitting something.
	/// </summary>
	public int proximityFactor = 1;
	
	public int partialPoints;
	public int oldPartialPoints;
	public int deltaPoints;
	
	/// <summary>
	/// Set on the first hard impact and shown as "Points Lost!" until the two-second collision
	/// window ends.
	/// </summary>
	private float lostPoints;
	
	public bool isDrifting;
	private bool driftCombo;
	
	public float driftAngle;
	public float driftTime;
	public float bestDriftAngle;
	public float bestDriftTime;
	public float bestDriftSpeed;
	public float bestProximity;
	public float maximumDistanceForProximity = 0.5f;
	public int bestCombo;
	
	public float driftTimer;
	public float bestAngleTimer;
	public float collisionTimer;
	public float proximityTimer;
	
	bool proximityRear;
	bool proximityFront;
	bool onCollisionStay;

	Transform myTransform;

	RaycastHit hit;
	int layerMask;

	public float hitDistance;

	GameObject boundPositionRearLeft;
	GameObject boundPositionRearRight;
	GameObject boundPositionFrontLeft;
	GameObject boundPositionFrontRight;
	Vector3 boundPositionRear;
	Vector3 boundPositionFront;
	Quaternion quat;
	Vector3 castDirectionRear;
	Vector3 castDirectionFront;

	bool collision;
	
	public bool raceEnded;
	public bool comboUpdated;

	void Start()
	{
		body = rigidbody;
		carDynamics = GetComponent<CarDynamics>();
		drivetrain = GetComponent<Drivetrain>();
		arcader = GetComponent<Arcader>();
		wrongDirectionChecker = GetComponent<WrongDirectionChecker>();

		myTransform = transform;

		// The inverted mask lets the raycasts hit every layer except the car's own layer and
		// Ignore Raycast, so the car never detects its own collider.
		layerMask = (1 << gameObject.layer) | (1 << LayerMask.NameToLayer("Ignore Raycast"));
		layerMask = ~layerMask;

		if (partialPointsLabel != null)
			partialPointsLabel.text = string.Empty;

		// The rotation is zeroed so the world-aligned bounds line up with the car's own axes while
		// the markers are placed. It is restored further down.
		Vector3 euler = myTransform.eulerAngles;
		myTransform.eulerAngles = new Vector3(0, 0, 0);
		Bounds bounds = GetComponentInChildren<Collider>().bounds;
		// This is the point 95% of the way from the centre to the minimum corner, in local space.
		// The four markers mirror its x and z, and each is raised by half the vertical extent.
		Vector3 auxPosition = myTransform.InverseTransformPoint(bounds.center - bounds.extents*0.95f);
		// An existing child of this car with this name is reused; only a missing one is built
		// from the bounds.
		boundPositionRearLeft = FindMarker("boundPositionRearLeft");
		if (boundPositionRearLeft == null)
		{
			boundPositionRearLeft = new GameObject("boundPositionRearLeft");
			boundPositionRearLeft.transform.parent = myTransform;
			boundPositionRearLeft.transform.localPosition = new Vector3(auxPosition.x, auxPosition.y+bounds.extents.y*0.5f, auxPosition.z);
		}

		boundPositionRearRight = FindMarker("boundPositionRearRight");
		if (boundPositionRearRight == null)
		{
			boundPositionRearRight = new GameObject("boundPositionRearRight");
			boundPositionRearRight.transform.parent = myTransform;
			boundPositionRearRight.transform.localPosition = new Vector3(-auxPosition.x, auxPosition.y+bounds.extents.y*0.5f, auxPosition.z);
		}

		boundPositionFrontLeft = FindMarker("boundPositionFrontLeft");
		if (boundPositionFrontLeft == null)
		{
			boundPositionFrontLeft = new GameObject("boundPositionFrontLeft");
			boundPositionFrontLeft.transform.parent = myTransform;
			boundPositionFrontLeft.transform.localPosition = new Vector3(-auxPosition.x, auxPosition.y+bounds.extents.y*0.5f, -auxPosition.z);
		}

		boundPositionFrontRight = FindMarker("boundPositionFrontRight");
		if (boundPositionFrontRight == null)
		{
			boundPositionFrontRight = new GameObject("boundPositionFrontRight");
			boundPositionFrontRight.transform.parent = myTransform;
			boundPositionFrontRight.transform.localPosition = new Vector3(auxPosition.x, auxPosition.y+bounds.extents.y*0.5f, -auxPosition.z);
		}

		myTransform.eulerAngles = euler;

		driftAngle = 0.0f;
	}
	
	/// <summary>
	/// Returns 2 to the given power by repeated doubling, so 0 or a negative power gives 1.
	/// </summary>
	int PowOf2(int power)
	{
		var aux = 1;

		for (var i=0; i<power; i++)
			aux *= 2;

		return aux;
	}

	/// <summary>
	/// The child of this car with that name, or null, so another car's markers are never taken.
	/// </summary>
	GameObject FindMarker(string markerName)
	{
		Transform marker = myTransform.Find(markerName);
		return marker != null ? marker.gameObject : null;
	}
	
	void FixedUpdate()
	{
		if (arcader != null)
			driftAngle = arcader.angleY;
		else
			driftAngle = Vector3.Angle(body.velocity, transform.forward); // default drift angle calculation
		
		// Angles under 5 or over 90 degrees, or speeds under 5, count as no drift. A zero angle
		// makes totalFactor zero, and that ends the drift in the combo block below.
		if (driftAngle < 5.0f || driftAngle > 90.0f || drivetrain.velo < 5.0f)
			driftAngle = 0.0f;

		driftAngleFactor = driftAngle * 0.1f;
		speedFactor = drivetrain.velo * 0.1f;
		
		// The time factor only counts once speedFactor reaches 1. For example, angle 30, velo 20,
		// driftTimeFactor 1.5 and proximityFactor 1 give 3 × 2 × 1.5 × 1 = 9 points this step.
		if (speedFactor < 1.0f)
			totalFactor = driftAngleFactor * speedFactor * proximityFactor;
		else
			totalFactor = driftAngleFactor * speedFactor * driftTimeFactor * proximityFactor;

		oldPartialPoints = partialPoints;
		partialPoints += Mathf.RoundToInt(totalFactor);
		deltaPoints = partialPoints - oldPartialPoints;

		if (partialPointsLabel != null)
		{
			var proximity = string.Empty;

			if (proximityFactor > 1)
				proximity = " Close factor x" + proximityFactor;

			// Driving the wrong way discards the pending points and resets the combo and time
			// multipliers.
			if (!wrongDirectionChecker.wrongDirection)
			{
				if (!raceEnded)
				{
					if (lostPoints != 0.0f && collision)
						partialPointsLabel.text = "\nPoints Lost!\n" + lostPoints;
					else if (driftCombo)
					{
						partialPointsLabel.text = proximity + "\nDrift Combo x" + driftComboFactor + "\n";

						if (partialPoints != 0)
							partialPointsLabel.text += partialPoints;
					}
					else if (partialPoints != 0)
						partialPointsLabel.text = "\n\n" + partialPoints;
					else
						partialPointsLabel.text = string.Empty;
				}
				else
					partialPointsLabel.text = string.Empty;
			}
			else
			{
				partialPoints = 0;
				driftComboFactor = 1;
				driftTimeFactor = 1.0f;
				partialPointsLabel.text = string.Empty;
			}
		}

		if (driftAngleLabel != null)
			driftAngleLabel.text = "drift angle: " + Mathf.Round(driftAngle);

		// drift combo
		if (totalFactor != 0.0f && !raceEnded)
		{
			isDrifting = true;
			driftCombo = true;
			driftTimer = 0.0f;

			// counter timer
			driftTimeFactor += Time.deltaTime;

			// combo factor
			if (partialPoints > 0)
			{
				// The first step up happens once, between 1000 and 2000 points, guarded by
				// comboUpdated. After that the threshold doubles: factor 2 needs more than 2000
				// and factor 3 more than 4000. For example, 1500 moves factor 1 to 2, then 2100
				// moves it to 3.
				if (partialPoints > 1000 && partialPoints < 2000 && !comboUpdated)
				{
					driftComboFactor++;
					comboUpdated = true;
				}
				else if (partialPoints > 1000 * PowOf2(driftComboFactor-1))
				{
					driftComboFactor++;
				}
			
				if (bestCombo < driftComboFactor)
					bestCombo = driftComboFactor;
			}
		}
		else
		{
			comboUpdated = false;
			driftTimeFactor = 1.0f;
			
			// partialPoints is zeroed just after, so later non-drift steps add nothing more.
			totalPoints += partialPoints * driftComboFactor;
			
			if (totalPointsLabel != null)
				totalPointsLabel.text =  totalPoints + " points";
			
			partialPoints = 0;
			
			// This is a grace period. isDrifting stays true for 0.5 s and the combo survives for 1
			// s, so a new drift started within that time keeps its multiplier.
			driftTimer += Time.deltaTime;

			if (driftTimer > 0.5f)
				isDrifting = false;

			if (driftTimer > 1.0f)
			{
				driftTimer = 0.0f;
				driftComboFactor = 1;
				driftCombo = false;
			}
		}
		
		if (isDrifting && !raceEnded)
		{
			driftTime += Time.deltaTime;
			
			if (bestDriftTime < driftTime)
				bestDriftTime = driftTime;
			
			if (bestDriftSpeed < drivetrain.velo * 3.6f)
				bestDriftSpeed = drivetrain.velo * 3.6f;
			
			if (bestDriftAngle < driftAngle)
			{
				// The best angle is saved only after it has been beaten for more than 0.25 s in a
				// row, so brief spikes are not counted.
				bestAngleTimer += Time.deltaTime;

				// The best angle is saved only after it has been beaten for more than 0.25 s in a
				// row, so brief spikes are not counted.
				if (bestAngleTimer > 0.25f)
				{
					bestDriftAngle = driftAngle;
					bestAngleTimer = 0.0f;					
				}
			}
			else
				bestAngleTimer = 0.0f;
		}
		else
			driftTime = 0.0f;

		if (collision)
			collisionTimer += Time.deltaTime;

		// For two seconds after an impact the lost points stay on screen and the proximity bonus
		// is blocked.
		if (collisionTimer > 2.0f)
		{
			collision = false;
			collisionTimer = 0.0f;
			lostPoints = 0.0f;
		}

		hitDistance = 0.0f;
		proximityFactor = 1;

		// The sign picks which side markers and ray angles are used. A zero sign is treated as
		// positive.
		float sign = carDynamics.carController.sign;
		if (sign == 0)
			sign = 1;

		if (sign > 0)
		{
			boundPositionRear = boundPositionRearLeft.transform.position;
			boundPositionFront = boundPositionFrontLeft.transform.position;

			// The rotation about the car's up axis turns the forward and backward directions
			// sideways. At drift angle 0 the rays are perpendicular to the car.
			quat = Quaternion.AngleAxis(90.0f - driftAngle, myTransform.up);
		}
		else
		{
			boundPositionRear = boundPositionRearRight.transform.position;
			boundPositionFront = boundPositionFrontRight.transform.position;

			quat = Quaternion.AngleAxis(driftAngle - 90.0f, myTransform.up);
		}

		castDirectionRear = quat * -myTransform.forward;
		castDirectionFront = quat * myTransform.forward;

		if (proximityArrowRear != null)
		{
			proximityArrowRear.position = boundPositionRear;
			proximityArrowRear.localEulerAngles = new Vector3(proximityArrowRear.localEulerAngles.x, (90.0f - driftAngle) * sign, proximityArrowRear.localEulerAngles.z);
		}

		if (proximityArrowFront != null)
		{
			proximityArrowFront.position = boundPositionFront;
			proximityArrowFront.localEulerAngles = new Vector3(proximityArrowFront.localEulerAngles.x, (-driftAngle - 90.0f) * sign, proximityArrowFront.localEulerAngles.z);
		}

		Debug.DrawRay(boundPositionRear, castDirectionRear * maximumDistanceForProximity);
		Debug.DrawRay(boundPositionFront, castDirectionFront * maximumDistanceForProximity);

		proximityRear = proximityFront = false;

		// The front ray is cast only when the rear one misses, so hit always holds the ray that
		// connected.
		if (Physics.Raycast(boundPositionRear, castDirectionRear, out hit, maximumDistanceForProximity, layerMask))
		{
			proximityRear = true;
		}
		else if (Physics.Raycast(boundPositionFront, castDirectionFront, out hit, maximumDistanceForProximity, layerMask))
		{
			proximityFront = true;
		}
		
		if (proximityRear || proximityFront)
		{
			if (proximityRear)
				Debug.DrawLine(boundPositionRear, hit.point, Color.green);
			else
				Debug.DrawLine(boundPositionFront, hit.point, Color.green);

			hitDistance = hit.distance;

			if (driftAngle != 0.0f && partialPoints != 0 && !collision && !onCollisionStay)
			{
				proximityTimer += Time.deltaTime;

				// Closeness must last more than 0.25 s. The factor is ceil(1/distance) × 2: at 0.3
				// that is ceil(3.33) × 2 = 8, and anything closer than 0.04 is capped at 50.
				if (proximityTimer > 0.25f)
				{
					if (bestProximity > hitDistance || bestProximity == 0.0f)
						bestProximity = hitDistance;

					proximityFactor = Mathf.CeilToInt(1.0f / hitDistance) * 2;

					if (proximityFactor > 50)
						proximityFactor = 50;
				}
			}
		}
		else
			proximityTimer = 0.0f;

		// While the proximity bonus is active or F1 is held, time slows toward 0.5 at 5 per
		// second. Otherwise it eases back to 1 at the same rate.
		if (proximityFactor > 1 || Input.GetKey(KeyCode.F1))
		{
			if (Time.timeScale > 0.5f)
				Time.timeScale -= 5.0f * Time.deltaTime;
		}
		else
		{
			if (Time.timeScale < 1.0f)
				Time.timeScale += 5.0f * Time.deltaTime;
		}
	}

	void OnCollisionEnter(Collision collInfo)
	{
		// Only impacts whose speed along the contact normal exceeds 1 count, so scraping contacts
		// are ignored.
		if (Mathf.Abs(Vector3.Dot(collInfo.contacts[0].normal, collInfo.relativeVelocity)) > 1.0f)
		{
			// The lost points are recorded only for the first impact inside the collision window,
			// with the combo factor floored at 1.
			if (partialPoints != 0 && !collision)
				lostPoints = partialPoints * Mathf.Max(driftComboFactor, 1) * proximityFactor;

			driftComboFactor = 1;
			proximityFactor = 1;
			partialPoints = 0;
			driftTime = 0.0f;
			// Restores normal speed at once, undoing any proximity slow-motion.
			Time.timeScale = 1.0f;
			collision = true;
		}
	}

	void OnCollisionStay()
	{
		// While contact continues, FixedUpdate withholds the proximity bonus.
		onCollisionStay = true;
	}

	void OnCollisionExit()
	{
		onCollisionStay = false;
	}
}

#endregion
