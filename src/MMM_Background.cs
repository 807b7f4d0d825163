/*
 * Scrolls pooled sand pieces downward at the speed the controller sets, keeping them in a list
 * with the oldest first. A new piece appears at y 2000 whenever the newest one passes below 0, and
 * the oldest returns to the pool once it is below -1500. Start and Reset each spawn one piece,
 * which HandleSand needs because it indexes the list's first and last entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class MMM_Background : MonoBehaviour
{
    public ObjectsPool bigSandPool;
    public ObjectsPool smallSandPool;
    public List<GameObject> currentSand;
    public float speed;
    private float speedFactor = 60f;

    // Use this for initialization
    private void Start()
    {
        SpawnSand();
    }

    // Update is called once per frame
    private void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            MoveSand();
            HandleSand();
        }
    }

    private void MoveSand()
    {
        foreach (GameObject sand in currentSand)
        {
            // Speed is scaled by 60, so a speed of 10 moves the sand 600 units per second.
            sand.transform.position = new Vector3(sand.transform.position.x, sand.transform.position.y - speed * speedFactor * Time.deltaTime, 0f);
        }
    }

    private void SpawnSand()
    {
        int sandType = Random.Range(0, 2);
        float x = 0f;
        float scale = 0f;
        GameObject newSand;

        if (sandType == 0)
        {
            newSand = bigSandPool.Spawn();
        }
        else
        {
            newSand = smallSandPool.Spawn();
        }

        // The two sides mirror each other: big pieces sit at x ±370 and small ones at ±443, and
        // each combination sets its own scale sign.
        int side = Random.Range(0, 2);
        if (side == 0)
        {
            if (sandType == 0)
            {
                x = 370;
                scale = 1;
            }
            else
            {
                x = 443;
                scale = -1;
            }
        }
        else
        {
            if (sandType == 0)
            {
                x = -370;
                scale = -1;
            }
            else
            {
                x = -443;
                scale = 1;
            }
        }

        newSand.transform.parent = gameObject.transform;
        newSand.transform.position = new Vector3(x, 2000, 0);
        newSand.transform.localScale = new Vector3(scale, 1, 1);

        currentSand.Add(newSand);
    }

    private void HandleSand()
    {
        if (currentSand[currentSand.Count - 1].transform.position.y < 0)
        {
            SpawnSand();
        }

        if (currentSand[0].transform.position.y < -1500)
        {
            currentSand[0].SetActive(false);
            currentSand.RemoveAt(0);
        }
    }

    public void Reset()
    {
        bigSandPool.KillAll();
        smallSandPool.KillAll();
        currentSand.Clear();
        SpawnSand();
    }
}
