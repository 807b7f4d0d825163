using UnityEngine;

public class HC_ClickArea : MonoBehaviour
{
    public HC_Chameleon Chameleon;
    public Collider2D PausePlace;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnMouseDown()
    {
        var game = IslandsManager.Instance.currentGameObject;
        // OverlapPoint is given world coordinates converted from screen pixels.
        if (game.isRunning && !PausePlace.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)) && Chameleon != null)
        {
            Chameleon.Shot();
        }
    }
}
