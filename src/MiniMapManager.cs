/*
 * Places a marker on a minimap by mapping a car's world x and z, measured from a top-left locator,
 * onto the minimap's scaled rectangle, and turns it with the car's heading. Start caches the track
 * extent and minimap corner that LateUpdate relies on every frame.
 */
using UnityEngine;

public class MiniMapManager : MonoBehaviour
{
	public Transform miniMap;
	public Transform positionMarker;
	public Transform trackLocatorTopLeft;
	public Transform trackLocatorBottomRight;
	public Transform carTransform;
	
	private float mapWidth;
	private float mapHeight;
	private Vector3 miniMapTopLeft;
	
	private void Start()
	{
		mapWidth = Mathf.Abs(trackLocatorBottomRight.position.x - trackLocatorTopLeft.position.x);
		mapHeight = Mathf.Abs(trackLocatorBottomRight.position.z - trackLocatorTopLeft.position.z);
		miniMapTopLeft = miniMap.localPosition + new Vector3(-miniMap.localScale.x * 0.5f, miniMap.localScale.y * 0.5f, miniMap.localScale.z);
		
		// If the assigned car has no Drivetrain, the first transform in its hierarchy that has one
		// is used instead; with no match the original stays.
		if(carTransform.gameObject.GetComponent<Drivetrain>() == null)
		{
			Transform[] carChilds = carTransform.gameObject.GetComponentsInChildren<Transform>();
			foreach(Transform child in carChilds)
			{
				if(child.gameObject.GetComponent<Drivetrain>() != null)
				{
					carTransform = child;
					break;
				}
			}	
		}
	}
	
	private void LateUpdate()
	{
		UpdatePositionMarker(ref positionMarker, ref carTransform);		
	}
	
	private void UpdatePositionMarker(ref Transform marker, ref Transform car)
	{
		marker.eulerAngles = new Vector3(0, 0, -carTransform.eulerAngles.y);
		// Example: mapWidth 100, minimap scale x 2, car 25 units right of the top-left locator
		// gives an x offset of 0.5 from the corner.
		Vector3 lPos = new Vector3((-car.position.x + trackLocatorTopLeft.position.x) / mapWidth * miniMap.localScale.x,
									   (-car.position.z + trackLocatorTopLeft.position.z) / mapHeight * miniMap.localScale.y, 0);
		
		marker.localPosition = miniMapTopLeft - lPos;
	}
}
