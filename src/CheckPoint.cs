using UnityEngine;

/// <summary>
/// A trigger on the route; RaceManager reads passed and clears it for the next lap.
/// </summary>
public class CheckPoint : MonoBehaviour
{
	public bool passed;

	void OnTriggerEnter(Collider other)
	{
		passed = true;
	}
}
