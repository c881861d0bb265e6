// Stand-in for the NGUI 2 interface library: the widgets the game's scripts use, with the members
// they call. No drawing; the host sends the pointer events (OnClick, OnPress) by name.
using System.Collections.Generic;
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = string.Empty;

    /// <summary>The text's size in font heights: its longest line's length and its line count.</summary>
    public Vector2 relativeSize
    {
        get
        {
            string[] lines = (text ?? string.Empty).Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
            return new Vector2(longest * 0.5f, lines.Length);
        }
    }
}

public class UISprite : MonoBehaviour
{
    public float fillAmount = 1f;
}

public class UISlider : MonoBehaviour
{
    public GameObject eventReceiver;
    public string functionName = "OnSliderChange";
    [SerializeField] float rawValue = 1f;

    /// <summary>0..1; a change is sent as functionName(value) to eventReceiver.</summary>
    public float sliderValue
    {
        get { return rawValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == rawValue) return;
            rawValue = v;
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                eventReceiver.SendMessage(functionName, rawValue, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public class UICheckbox : MonoBehaviour
{
    public delegate void OnStateChange(bool state);

    /// <summary>Boxes that share a radioButtonRoot clear each other: one of them is checked.</summary>
    public Transform radioButtonRoot;
    public OnStateChange onStateChange;
    [SerializeField] bool checkedState;

    public bool isChecked
    {
        get { return checkedState; }
        set
        {
            if (value == checkedState) return;
            if (value && radioButtonRoot != null)
                foreach (UICheckbox other in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
                    if (other != this && other.radioButtonRoot == radioButtonRoot) other.isChecked = false;
            checkedState = value;
            if (onStateChange != null) onStateChange(value);
        }
    }

    /// <summary>A click toggles the box; a checked radio box stays checked.</summary>
    void OnClick()
    {
        if (!enabled || (checkedState && radioButtonRoot != null)) return;
        isChecked = !checkedState;
    }
}

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren;

    void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }

    void OnPress(bool isPressed)
    {
        if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
    }

    /// <summary>Sends functionName, with this object as its argument, to target (this object when none).</summary>
    void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        GameObject to = target != null ? target : gameObject;
        if (includeChildren)
            foreach (Transform t in to.GetComponentsInChildren<Transform>())
                t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        else
            to.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 30f;
    /// <summary>Cells in a row; 0 puts each child on a row of its own.</summary>
    public int maxPerLine;
    public bool repositionNow;

    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        int index = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf || child.gameObject.pendingDestroy) continue;
            int column = maxPerLine > 0 ? index % maxPerLine : 0, row = maxPerLine > 0 ? index / maxPerLine : index;
            child.localPosition = new Vector3(column * cellWidth, -row * cellHeight, child.localPosition.z);
            index++;
        }
    }
}

/// <summary>The scenes' panel switch: a click activates or deactivates the target.</summary>
public class UIButtonActivate : MonoBehaviour
{
    public GameObject target;
    public bool state = true;

    void OnClick() { if (enabled && target != null) target.SetActive(state); }
}
