/*
 * Retires a pooled hit effect after 0.4 seconds of running time. It removes itself from the
 * spawner's hit list and restores its timer, so its next spawn from the pool lasts just as long.
 */
using System.Collections.Generic;
using UnityEngine;

public class FIST_Hit : MonoBehaviour
{
    private FIST_EnemySpawner spawner;
    public float timer = 0.4f;

    // Use this for initialization
    private void Start()
    {
        spawner = transform.parent.GetComponent<FIST_EnemySpawner>();
    }

    // Update is called once per frame
    private void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            HandleHit();
        }
    }

    private void HandleHit()
    {
        if (timer > 0f)
        {
            timer -= Time.deltaTime;
        }
        else
        {
            timer = 0.4f;
            spawner.currentHits.Remove(gameObject);
            gameObject.SetActive(false);
        }
    }
}
