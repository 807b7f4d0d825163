/*
 * Scrolls a background sprite left at speed units per second while the game runs, and wraps it
 * from past the left view edge to beyond the right.
 */
using UnityEngine;



public class LJ_Environment : MonoBehaviour
{
    public float speed = 0;
    // Use this for initialization
    void Start () {}
    // Update is called once per frame
    void Update ()
    {
        if (!IslandsManager.Instance.currentGameObject.isRunning)
        {
            return;
        }
        transform.Translate(Vector3.left * speed * Time.deltaTime);
        // With orthographicSize 5, aspect 2 and a sprite 4 wide, the left edge is camera x - 10.
        // The sprite wraps at camera x - 12 and reappears at camera x + 14, with y between camera
        // y + 2.5 and + 5.
        if (this.transform.position.x <= Camera.main.transform.position.x- Camera.main.orthographicSize *Camera.main.aspect- this.GetComponent<SpriteRenderer>().bounds.size.x / 2)
        {
            this.transform.position = new Vector2(Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect + this.GetComponent<SpriteRenderer>().bounds.size.x, 
            Random.Range(Camera.main.transform.position.y + Camera.main.orthographicSize/2, Camera.main.transform.position.y +Camera.main.orthographicSize ));
        }
    }
}
