/*
 * Shows wall-scrape sparks. A touched collider with wallMaterial picks a side from the first
 * contact's local x. Each step of contact sets emission from relative speed and grazing angle, and
 * leaving the wall stops both systems and clears the side flags.
 */
using UnityEngine;

public class SparkManager : MonoBehaviour 
{
	public ParticleSystem leftSparkles;
	public ParticleSystem rightSparkles;
	
	bool leftSparklesOn = false;
	bool rightSparklesOn = false;
	public PhysicMaterial wallMaterial;

	void Start()
	{		
		StopSparkles();
	}
	
	void PlaySparkles()
	{
		if (rightSparklesOn == true)
			rightSparkles.Play();
		if (leftSparklesOn == true)
			leftSparkles.Play();
	}
	
	void StopSparkles()
	{
		rightSparkles.Stop();
		leftSparkles.Stop();
	}
	
	void OnCollisionEnter(Collision collInfo) 
	{
		// A local x above 0.5 marks the right side and at or below -0.5 the left. Contacts in
		// between set neither flag, so no sparks play for them.
		Vector3 localPoint = transform.InverseTransformPoint(collInfo.contacts[0].point);	
		
		if (collInfo.collider.sharedMaterial == wallMaterial && localPoint.x > 0.5f)
		{
			rightSparklesOn = true;
		}
		else if (collInfo.contacts.Length > 0 && collInfo.collider.sharedMaterial == wallMaterial && localPoint.x <= -0.5f)
		{
			leftSparklesOn = true;		
		}
	}
	
	void OnCollisionExit(Collision collInfo) 
	{
		if (collInfo.collider != null && collInfo.collider.sharedMaterial == wallMaterial)
		{
			StopSparkles();
			rightSparklesOn = false;
			leftSparklesOn = false;
		}
	}
	
	void OnCollisionStay(Collision collInfo)
	{
		if (collInfo.collider != null && collInfo.collider.sharedMaterial == wallMaterial)
		{
			UpdateSparkles(collInfo, 10);		
		}
	}
	
	float UpdateSparkles(Collision collInfo, float factor)
	{
		float scraping = 0;
		if (collInfo.contacts.Length > 0)
		{
			// scraping is 1 for motion along the surface and 0 head-on. For example, speed 5 with
			// factor 10 and scraping 0.8 gives 0.4, above 0.3, so the flagged sides play.
			scraping = 1.0f - Mathf.Abs(Vector3.Dot(collInfo.contacts[0].normal, collInfo.relativeVelocity.normalized));
		}

		float sparkleEmission = Mathf.Clamp01(collInfo.relativeVelocity.magnitude / factor * scraping);
		
		if (sparkleEmission > 0.3f)
		{
			PlaySparkles();
		}
		else
		{
			StopSparkles();
		}
		return sparkleEmission;
	}
}
