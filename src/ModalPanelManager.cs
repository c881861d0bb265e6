/*
 * Each method fills the confirmation label and points the OK button's UIButtonMessage at a
 * same-named function, so the button sends that name.
 */
using UnityEngine;

public class ModalPanelManager : MonoBehaviour {

	public GameObject buttonOK;
	public UILabel label;

	private void RestartRace() {
		label.text = "Are you sure you want to restart the race?";
		buttonOK.GetComponent<UIButtonMessage>().functionName = "RestartRace";
	}

	private void QuitRace() {
		label.text = "Are you sure you want to quit the race?";
		buttonOK.GetComponent<UIButtonMessage>().functionName = "QuitRace";
	}
}
