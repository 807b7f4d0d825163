using UnityEngine;

/// <summary>
/// Should be used with an orthographic camera only. Camera will follow along the X axis of the player object while staying
/// the same distance behind and on top of (same Y value). Switch the follow object to another game object to
/// make the camera track it from the same initial starting distance.
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(Camera))]
public class CameraHorizontalFollow : MonoBehaviour
{
    public Transform followObject;       // GameObject that is being followed by the camera
    private float lastPosition = 0;         // last known player X pos
    private Vector3 initialCameraPosition; // local position at start of game
    private float initialObjectPosition;   // X position of follow object

    /// <summary>
    /// Without a follow object the component disables itself, so LateUpdate never reads a null
    /// transform.
    /// </summary>
    public void Awake()
    {
        if (followObject == null)
        {
            enabled = false;
        } else
            initialObjectPosition = followObject.position.x;

        initialCameraPosition = transform.localPosition;
    }

    public void Start()
    {
        lastPosition = initialObjectPosition;
        transform.localPosition = initialCameraPosition;
    }

    /// <summary>
    /// Moves the camera by the change in the followed X only, so Y and Z keep their starting
    /// values.
    /// </summary>
    public void LateUpdate()
    {
            float currentX = followObject.position.x;

            transform.position += new Vector3(currentX - lastPosition, 0, 0);

            lastPosition = currentX;
    }
    /// <summary>
    /// Puts the camera back at its starting local position and resets the tracked X.
    /// </summary>
    public void RestartGame()
    {
        Start();
    }
}
