/*
 * Shows the Drivetrain on the same GameObject as speed text, an RPM fill bar and a gear label,
 * refreshing each assigned widget every frame.
 */
using UnityEngine;

public class NGUIDashBoard : MonoBehaviour {
    public enum Unit {
        kmh = 0,
        mph = 1
    }

    public UILabel speedLabel;
    public Unit speedUnit = Unit.kmh;
    public UISprite RPM_Sprite;
    public UILabel gearLabel;
    
    private Drivetrain drivetrain;
    private float factor;
    private string unitText = "km/h";

    private void Start() {
        drivetrain = GetComponent<Drivetrain>();
        SetUnit();
    }

    /// <summary>
    /// Call again after changing speedUnit at runtime, because Update reads only the cached factor
    /// and text; 3.6 and 2.237 turn metres per second into km/h and mph.
    /// </summary>
    public void SetUnit() {
        if (speedUnit == Unit.kmh) {
            factor = 3.6f;
            unitText = "km/h";
        }
        else {
            factor = 2.237f;
            unitText = "MPH";
        }
    }

    private void Update() {
        if (speedLabel != null) {
            speedLabel.text = Mathf.Round(drivetrain.velo * factor) + "\n" + unitText;
        }
        if (RPM_Sprite != null) {
            // Dividing by 110% of maxRPM leaves the bar about 91% full at maxRPM.
            RPM_Sprite.fillAmount = drivetrain.rpm / (drivetrain.maxRPM * 1.1f);
        }
        if (gearLabel != null) {
            if (drivetrain.gear < drivetrain.neutral) {
                gearLabel.text = "R";
            } else if (drivetrain.gear == drivetrain.neutral) {
                gearLabel.text = "N";
            }
            else {
                // Forward gears count up from neutral, so with neutral at 1, gear 3 shows "2".
                gearLabel.text = (drivetrain.gear - drivetrain.neutral) + "";
            }
        }
    }
}
