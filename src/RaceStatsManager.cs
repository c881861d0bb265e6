/*
 * Holds the stats panel's labels, which RaceManager.EndRace fills with the finished race's figures
 * or dashes.
 */
using UnityEngine;

public class RaceStatsManager : MonoBehaviour 
{
	public UILabel trackName;
	public UILabel raceTime;
	public UILabel racePoints;	
	public UILabel totalPoints;	
	public UILabel cashEarned;
	public UILabel longestDrift;	
	public UILabel topDriftSpeed;
	public UILabel biggestDriftAngle;	
	public UILabel closestDriftToWall;
}
