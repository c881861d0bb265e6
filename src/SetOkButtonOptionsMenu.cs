/*
 * On Awake, points this object's UIButtonMessage at the scene's OptionsManager object. The target
 * is left unchanged if either is missing.
 */
using UnityEngine;

public class SetOkButtonOptionsMenu : MonoBehaviour 
{

    private UIButtonMessage OkButton;
    private OptionsManager optionsManager;

    void Awake()
    {
        OkButton = GetComponent<UIButtonMessage>();
        optionsManager = FindObjectOfType(typeof(OptionsManager)) as OptionsManager;

        if (OkButton != null && optionsManager != null)
        {
            OkButton.target = optionsManager.gameObject;
        }
    }
}
