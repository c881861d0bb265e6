/*
 * Serializable record of one race track's scene object, identity, direction and lap settings.
 */
using UnityEngine;

[System.Serializable]
public class Track  
{
	public GameObject track;
	public string trackName;
	public string trackId;
	public bool trainingTrack;
	public bool inverseDirection;
	public int levelIndex;
	public int numberOfLaps = 2;
}
