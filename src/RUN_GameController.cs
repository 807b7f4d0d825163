/*
 * Holds the minigame's spawner, input, viking and rune, and resets them in two ways: RestartGame
 * and ContinueGame. Start registers two audio sources with the current minigame under the Stop
 * behaviour and fills tiles with a 3 by 3 grid of positions. Update resumes the ravens' animators
 * while the game runs, and SpawnPoints shows pooled score labels at a clamped screen position.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RUN_GameController : MonoBehaviour
{
    public RUN_RavenSpawner spawner;
    public RUN_Input input;
    public RUN_Viking viking;
    public RUN_Rune rune;

    public AudioSource ravensSound;
    public AudioSource vikingSound;
    public AudioSource runeSound;

    public AudioClip hitClip;
    public AudioClip moveClip;

    public List<Vector3> tiles;

    public ObjectsPool pointsPool;
    public RectTransform pointsParent;

    // Use this for initialization
    void Start()
    {
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(ravensSound, Minigame.ManagedItemBehaviour.Stop, true);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(vikingSound, Minigame.ManagedItemBehaviour.Stop, true);

        // Rows from top to bottom at y 35, -90 and -215, columns at x -120, 5 and 130, all 125
        // apart; index = row * 3 + column, so index 4 is (5, -90).
        tiles.Add(new Vector3(-120, 35, 0));
        tiles.Add(new Vector3(5, 35, 0));
        tiles.Add(new Vector3(130, 35, 0));

        tiles.Add(new Vector3(-120, -90, 0));
        tiles.Add(new Vector3(5, -90, 0));
        tiles.Add(new Vector3(130, -90, 0));

        tiles.Add(new Vector3(-120, -215, 0));
        tiles.Add(new Vector3(5, -215, 0));
        tiles.Add(new Vector3(130, -215, 0));

    }

    // Update is called once per frame
    void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {         
            if (spawner.currentRavens.Count > 0)
            {
                // Only the first raven's animator speed is inspected; if it is not 1, every raven
                // is set back to 1.
                if (spawner.currentRavens[0].GetComponent<Animator>().speed != 1)
                {
                    ResumeGame();
                }
            }
        }
    }

    void PauseGame()
    {
        foreach (GameObject raven in spawner.currentRavens)
        {
            raven.GetComponent<Animator>().speed = 0;
        }
    }

    void ResumeGame()
    {
        foreach (GameObject raven in spawner.currentRavens)
        {
        	raven.GetComponent<Animator>().speed = 1;
        }
    }

    void RestartGame()
    {
        // Restart also resets input, so a new tap is needed; ContinueGame leaves input running and
        // passes true to the spawner and viking.
        pointsPool.KillAll();
        input.Reset();
        viking.Reset(false);
        spawner.Reset(false);
        rune.Reset();
    }

    void ContinueGame()
    {
        pointsPool.KillAll();
        spawner.Reset(true);
        viking.Reset(true);
        rune.Reset();       
    }

    public void SpawnPoints(int value, Color color, Vector3 pos)
    {
        GameObject pointsObj = pointsPool.Spawn();
        pointsObj.transform.SetParent(pointsParent);

        // Clamps world x to the range -450 to 450 before converting to screen space; for example,
        // 600 becomes 450.
        if (pos.x >= 450)
        {
             pos = new Vector3(450, pos.y, pos.z);
        }
        else if (pos.x <= -450)
        {
             pos = new Vector3(-450, pos.y, pos.z);
        }

        pointsObj.transform.position = Camera.main.WorldToScreenPoint(pos);
        
        pointsObj.GetComponent<Text>().color = color;
        pointsObj.GetComponent<Text>().text = "+"+value;
        pointsObj.GetComponent<RUN_Points>().startPos = Camera.main.WorldToScreenPoint(pos);
    }
}
