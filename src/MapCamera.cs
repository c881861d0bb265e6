/*
 * Keeps a camera over its target by copying the target's horizontal position and yaw while keeping
 * its own height, pitch and roll.
 */
using UnityEngine;

public class MapCamera : MonoBehaviour {
    public Transform target;
    private Transform myTransform;

    private void Start() {
        myTransform = transform;
    }

    private void LateUpdate() {
        if (target != null) {
            myTransform.position = new Vector3(target.position.x, myTransform.position.y, target.position.z);
            myTransform.eulerAngles = new Vector3(myTransform.eulerAngles.x, target.eulerAngles.y, myTransform.eulerAngles.z);
        }
    }
}
