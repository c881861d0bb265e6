/*
 * Makes a UISlider act as a throttle: values above 0.8 snap to full, and SliderRelease drops it to
 * zero.
 */
using UnityEngine;

public class ThrottleSliderController : MonoBehaviour 
{
    UISlider UIslider;

    void Start()
    {
        UIslider = GetComponent<UISlider>();
    }


    void SliderRelease()
    {
        UIslider.sliderValue = 0f;
    }


    void Update ()
    {
        if (UIslider.sliderValue > 0.8f)
        {
            UIslider.sliderValue = 1f;
        }
    }
}
