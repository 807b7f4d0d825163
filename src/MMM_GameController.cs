/*
 * Sets the pace of a scrolling minigame. While moving, speed grows every three seconds of physics
 * time by 0.1 times a difficulty between 0.75 and 1.25. Each physics step pushes the current speed
 * to the scrolling sprite, the sand background, the spawner and every live obstacle. The
 * controller also polls stars each frame for the spawner and adds to the score while moving.
 */
using UnityEngine;

public class MMM_GameController : MonoBehaviour
{
    public MMM_ObstacleSpawner spawner;
    public MMM_Finger finger;
    public MMM_Background bg;
    public SpriteScroller bgSprite;

    public float stars;
    private float difficulty;
    private float score;

    public float currentSpeed = 10;
    private float startSpeed = 10;
    private float speedTimer = 3f;

    // Use this for initialization
    private void Start()
    {
        difficulty = IslandsManager.Instance.currentGameObject.GetDifficultyLerp(0.75f, 1.25f);
        finger.transform.position = new Vector3(0f, -500f, 0f);
    }

    // Update is called once per frame
    private void Update()
    {
        stars = IslandsManager.Instance.currentGameObject.GetStars();
    }

    private void FixedUpdate()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            IncreaseSpeed();
            UpdateSpeed();
            UpdatePoints();
        }
    }

    private void ContinueGame()
    {
        spawner.Reset(false);
        // Continuing restores the starting speed but leaves the score and sand as they are; the
        // next running step pushes this speed out again.
        currentSpeed = startSpeed;
        bgSprite.Speed = Vector2.zero;
        bg.speed = 0;
    }

    private void RestartGame()
    {
        stars = 0;
        spawner.Reset(true);
        bg.Reset();
        finger.transform.position = new Vector3(0f, -500f, 0f);
        currentSpeed = startSpeed;
        bgSprite.Speed = Vector2.zero;
        bg.speed = 0;
        score = 0;
    }

    private void PauseGame()
    {
        bgSprite.Speed = Vector2.zero;
    }

    private void ResumeGame()
    {
        // This uses the same scroll ratio as UpdateSpeed: a speed of 10 scrolls the sprite at 10 /
        // 32 = 0.3125.
        bgSprite.Speed = new Vector2(0, currentSpeed / 32f);
    }

    private void UpdatePoints()
    {
        // A hit's loss (MMM_Finger) is taken in, so the next step does not write it over.
        score += IslandsManager.Instance.currentGameObject.GetScore() - (int)score;
        if (currentSpeed > 0)
        {
            // Each moving step adds 0.75, so the whole-number score rises by 3 every 4 steps.
            score += 0.75f;
        }
        IslandsManager.Instance.currentGameObject.SetScore((int)score);
    }

    private void UpdateSpeed()
    {
        bgSprite.Speed = new Vector2(0, currentSpeed / 32f);
        bg.speed = currentSpeed;
        spawner.currentSpeed = currentSpeed;
        foreach (GameObject obj in spawner.currentObstacles)
        {
            if (obj.GetComponent<MMM_Obstacle>().speed != currentSpeed)
            {
                obj.GetComponent<MMM_Obstacle>().speed = currentSpeed;
            }
        }
        spawner.stars = stars;
    }

    private void IncreaseSpeed()
    {
        if (currentSpeed > 0)
        {
            if (speedTimer > 0f)
            {
                speedTimer -= Time.fixedDeltaTime;
            }
            else
            {
                // For example, difficulty 1 raises 10 to 10.1 after three seconds, about 2 units
                // per minute.
                currentSpeed += 0.1f * difficulty;
                speedTimer = 3f;
            }
        }
    }
}
