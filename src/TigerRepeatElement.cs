/*
 * Builds an endless horizontal strip from the child sprites. Start lines them up edge to edge from
 * cameraExtent left of the camera. LateUpdate treats the array as a ring through firstToDie and
 * lastElement. Once the leftmost child is fully out of view on the left, it moves to the right
 * edge of the rightmost. A moveSpeed other than 1 gives parallax by shifting every child by part
 * of the camera's motion.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class TigerRepeatElement : MonoBehaviour {
    public Camera camera;
    private SpriteRenderer[] repeatObjects;
    private int firstToDie;
    private int lastElement;
    private Vector3 oldCameraPosition;
    public float cameraExtent = 960;
    public float adjustmentScale = 0.5f;
    public float moveSpeed = 1f;
    

    public void Awake() {
        if (transform.childCount == 0) {
            Debug.LogError("No children to shift");
            this.enabled = false;
            return;
        }
        // Each child needs a SpriteRenderer, because its bounds set the spacing.
        repeatObjects = new SpriteRenderer[transform.childCount];
        for (int i = 0; i < transform.childCount; i++) {
            repeatObjects[i] = transform.GetChild(i).GetComponent<SpriteRenderer>();
        }
    }

    public void Start() {
        float x = camera.transform.position.x - cameraExtent;
        foreach (var obj in repeatObjects) {
            var pos = obj.transform.position;
            pos.x = x;
            obj.transform.position = pos;
            x += obj.bounds.size.x;
        }
        firstToDie = 0;
        lastElement = repeatObjects.Length - 1;
        oldCameraPosition = camera.transform.position;
    }

    public void LateUpdate() {
        Vector3 offset = (camera.transform.position - oldCameraPosition);

        if (moveSpeed != 1 && offset.x != 0) {
            // Children move by (1 - moveSpeed) of the camera's motion; e.g. with 0.5 they scroll
            // past at half the camera's speed.
            Vector3 moveOffset = new Vector3(offset.x * (1f - moveSpeed), 0, 0);
            foreach (var obj in repeatObjects) {
                obj.transform.position += moveOffset;
            }
        }

        oldCameraPosition = camera.transform.position;

        var toDie = repeatObjects[firstToDie];
        // At most one element is recycled per frame.
        if (toDie.transform.position.x + toDie.bounds.size.x < camera.transform.position.x - cameraExtent) {
            var lastElem = repeatObjects[lastElement];
            toDie.transform.position = lastElem.transform.position + new Vector3(lastElem.bounds.size.x, 0, 0);
            // Lets the moved child reset itself; a missing receiver is not an error.
            toDie.gameObject.BroadcastMessage("ReactivateObject", options: SendMessageOptions.DontRequireReceiver);
            lastElement = firstToDie;
            ++firstToDie;
            if (firstToDie >= repeatObjects.Length)
                firstToDie = 0;
        }
    }

    private void ResetPosition(float dx) {
        // Rebases the camera reference so camera motion before this call is not applied as
        // parallax.
        oldCameraPosition = camera.transform.position;
        var vto = new Vector3(dx, 0, 0);
        foreach (var obj in repeatObjects) {
            obj.transform.position -= vto;
        }
    }
    private void AdjustPosition(float dy) {
        // Moves the whole strip vertically by dy times adjustmentScale.
        transform.position += new Vector3(0, dy*adjustmentScale, 0);
    }

    private void RestartGame() {
        // Lays the strip out again from the camera's current position and resets the ring indices.
        Start();
    }
}
