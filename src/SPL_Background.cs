/*
 * Spawns pooled bubbles at random intervals in two vertical strips beside the centre while the
 * game is unpaused. Each bubble is parented here and tracked in currentBubbles; SPL_Bubble removes
 * itself from that list when done, and Reset clears all and restarts the timer.
 */
using System.Collections.Generic;
using UnityEngine;
using static Minigame;
using UnityEngine.SceneManagement;

public class SPL_Background : MonoBehaviour
{
    public ObjectsPool bubblesPool;
    public SpriteRenderer onWaterLeft;
    public SpriteRenderer onWaterRight;

    /// <summary>
    /// The first bubble comes after 3 s; later gaps are 2–5 s.
    /// </summary>
    private float spawnTimer = 3;
    private float fadeTimer = 2;

    private bool fading = true;

    public List<GameObject> currentBubbles;

    // Update is called once per frame
    void Update()
    {
        if (!IslandsManager.Instance.currentGameObject.isGamePaused)
        {
            HandleBubbles();
        }
    }

    private void SpawnBubble ()
    {
        // The integer Random.Range(0, 2) gives 0 or 1 with equal odds.
        var rnd = UnityEngine.Random.Range(0, 2); //0 - left, 1 - right
        float rndX = 0;
        if (rnd == 0)
            rndX = UnityEngine.Random.Range(-335f, -200f);
        else
            rndX = UnityEngine.Random.Range(200f, 325f);
        var posY = UnityEngine.Random.Range(-445f, 375f);

        var bblPos = new Vector3(rndX, posY, 0);
        var bblPart = bubblesPool.Spawn();

        bblPart.transform.position = bblPos;

        // Starts at zero scale and plays growing from its first frame; SPL_Bubble waits for the
        // scale to reach 1.
        bblPart.transform.localScale = Vector3.zero;

        bblPart.transform.parent = transform;

        bblPart.GetComponent<Animator>().Play("growing", 0, 0);

        currentBubbles.Add(bblPart);
    }

    private void HandleBubbles()
    {
        if (spawnTimer > 0)
            spawnTimer -= Time.deltaTime;
        else
        {
            SpawnBubble();
            spawnTimer = UnityEngine.Random.Range(2f, 5f);
        }
    }

    private void FadeWater()
    {
        if (fadeTimer > 0.5f && fading)
        {
            fadeTimer -= Time.deltaTime;
            onWaterLeft.color = new Color(1f, 1f, 1f, fadeTimer / 2);
            onWaterRight.color = new Color(1f, 1f, 1f, fadeTimer / 2);
        }
        else if (fadeTimer <= 0.5f && fading)            
            fading = false;
        else if (fadeTimer < 2f && !fading)
        {
            fadeTimer += Time.deltaTime;
            onWaterLeft.color = new Color(1f, 1f, 1f, fadeTimer / 2);
            onWaterRight.color = new Color(1f, 1f, 1f, fadeTimer / 2);
        }
        else if (fadeTimer >= 2f && !fading)
            fading = true;        
    }
    /// <summary>
    /// Returns all pooled bubbles, forgets them and picks a fresh 2–5 s delay.
    /// </summary>
    public void Reset()
    {
        bubblesPool.KillAll(null);
        currentBubbles.Clear();
        spawnTimer = UnityEngine.Random.Range(2f, 5f);
    }

}
