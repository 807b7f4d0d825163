/*
 * Keeps this object at a fixed world offset from its parent, taken from its starting local
 * position, and counters the parent's rotation on each frame.
 */
using UnityEngine;

public class ZumaFixedChild : MonoBehaviour {
    private Vector3 offset;

    void Start() {
        offset = this.transform.localPosition;
    }

    void Update() {
        transform.localRotation = Quaternion.Euler(- transform.parent.localRotation.eulerAngles);
        transform.position = transform.parent.position + offset;
    }
}
