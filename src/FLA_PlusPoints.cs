using UnityEngine;

public class FLA_PlusPoints : MonoBehaviour
{
    // Start positin X.
    public float startX;

    // Object with "points" image.
    private GameObject plusPoints;

    // Timer of jump points.
    public float timer = 0.6f;

    /// <summary>
    /// Init game.
    /// </summary>
    private void Start()
    {
        // Catching the "points" image.
        plusPoints = transform.FindChild("plusPoints").gameObject;
    }

    /// <summary>
    /// Animation of points.
    /// </summary>
    private void FixedUpdate()
    {
        // Counts down only while the game runs, so the points hang in place during pause.
        if (IslandsManager.Instance.currentGameObject.isRunning && gameObject.activeSelf)
        {
            if (timer > 0.0F)
            {
                timer -= Time.deltaTime;

                // Moves up 7.5 units per fixed step while X stays locked to startX.
                plusPoints.transform.position = new Vector3(startX, plusPoints.transform.position.y + 7.5F);
            }
            else
            {
                // Resets the timer before hiding, so the object can be reused.
                timer = 0.6F;

                gameObject.SetActive(false);
            }
        }
    }
}
