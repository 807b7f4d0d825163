/*
 * Places pooled gold for other code. SpawnGold takes one of two pools at random, parents and
 * positions the piece, and resets its colour, countdown and moving flag, since a reused piece
 * keeps its last fade. Every piece goes into currentGold, which the frog and the gold remove from.
 * Reset returns both pools and empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class CAT_GoldSpawner : MonoBehaviour
{
    public CAT_GameController game;
    public CAT_Frog frog;

    public ObjectsPool gold1Pool;
    public ObjectsPool gold2Pool;

    public List<GameObject> currentGold;

    public void SpawnGold(Vector3 pos, Transform parent)
    {
        int rand = Random.Range(0, 2);
        GameObject go;
        if(rand == 0)
        {
            go = gold1Pool.Spawn();
        }
        else
        {
            go = gold2Pool.Spawn();
        }
        
        go.transform.parent = parent;
        go.transform.position = pos;
        go.GetComponent<SpriteRenderer>().color = Color.white;
        go.GetComponent<CAT_Gold>().timer = 3.5f;
        go.GetComponent<CAT_Gold>().moving = false;
        currentGold.Add(go);
    }

    public void Reset()
    {
        gold1Pool.KillAll();
        gold2Pool.KillAll();
        currentGold.Clear();
    }
}
