/*
 * Vetoes the UniRate rating prompt while PersistentData reports a game in progress and records
 * that it should come later; the handler is subscribed in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class MyUniRateEventHandler : MonoBehaviour {

	public PersistentData persistentData;
	
	void Awake () {
		UniRate.Instance.ShouldUniRatePromptForRating += ShouldUniRatePromptForRating;
		persistentData = (PersistentData) FindObjectOfType(typeof(PersistentData));
	}
	
	bool ShouldUniRatePromptForRating ()
	{
		if(persistentData.inGame)
		{
			persistentData.shouldPromptLater = true;
			return false;
		}
		else
		{
			persistentData.shouldPromptLater = false;
			return true;
		}
	}
	
	void OnDestroy()
	{
		UniRate.Instance.ShouldUniRatePromptForRating -= ShouldUniRatePromptForRating;
	}
}
