/*
 * Scrolls the required UVScrolledBackground by speed times frame time each frame, but only while
 * IslandsManager's current game object is running. Move applies a one-off offset regardless of
 * that state.
 */
using UnityEngine;

[RequireComponent(typeof(UVScrolledBackground))]
public class AutoScroller : MonoBehaviour
{
    private UVScrolledBackground scroller;
    public Vector2 speed;

    private void Awake()
    {
        scroller = GetComponent<UVScrolledBackground>();
    }

    private void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
            scroller.Move(speed * Time.deltaTime);
    }

    public void SetScrollingSpeed(Vector2 speed)
    {
        this.speed = speed;
    }

    public void Move(Vector2 delta)
    {
        scroller.Move(delta);
    }
}
