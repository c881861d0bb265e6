using UnityEngine;

/// <summary>
/// The figures shown in car selection. Enum names use "_" for a space and "dot" for ".", which
/// MenuManager.ParseString turns back.
/// </summary>
public class CarSpecs : MonoBehaviour
{
	public enum Layout { Front_Engine_Rear_Wheel_Drive, Front_Engine_Front_Wheel_Drive, Mid_Engine_Rear_Wheel_Drive, Rear_Engine_Rear_Wheel_Drive, Front_Engine_All_Wheel_Drive }
	public enum Transmission { _5_Speed_Manual, _6_Speed_Manual, _6_Speed_Sequential }
	public enum Differential { Open, Limited_Slip, _1dot5_Way_LSD, _2_Way_LSD, Welded }

	public bool undisclosed;
	public Layout layout;
	public string engine;
	public int maxPower;
	public int maxPowerRPM;
	public int maxTorque;
	public int maxTorqueRPM;
	public Transmission transmission;
	public Differential differential;
	public int weight;
	public bool turbocharged;
}
