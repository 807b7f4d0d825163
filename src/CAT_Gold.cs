/*
 * Removes uncollected gold after it has been on screen for 3.5 seconds. Update counts down only
 * while the game runs and the sprite is visible, fading it over the last second. At zero the gold
 * is hidden, its timer refilled, and it is removed from the spawner's list. The frog reads the
 * remaining timer to score a pickup.
 */
using UnityEngine;

public class CAT_Gold : MonoBehaviour
{
    public bool moving;
    public float timer = 3.5f;

    private SpriteRenderer _renderer;
    private CAT_GoldSpawner spawner;

    void Start()
    {
        _renderer = GetComponent<SpriteRenderer>();
        spawner = GameObject.Find("gold").GetComponent<CAT_GoldSpawner>();
    }

    void Update()
    {
		if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            Destroy();
        }
    }

    void Destroy()
    {
        if (gameObject.activeSelf && _renderer.isVisible)
        {
            if (timer > 0)
            {
                timer -= Time.deltaTime;

                if (timer <= 1 && timer >= 0.2f)
                {
                    // Alpha tracks the timer from 1 down to 0.2. For example, 0.6 seconds left
                    // gives alpha 0.6. Below 0.2 the last value stays.
                    _renderer.color = new Color(1, 1, 1, timer);
                }
            }
            else
            {
                gameObject.SetActive(false);
                timer = 3.5f;
                spawner.currentGold.Remove(gameObject);
            }
        }
    }
}
