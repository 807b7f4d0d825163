/*
 * Keeps a set of tree animators frozen and, while the minigame runs, every four to seven seconds
 * restarts one tree chosen at random from its first frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class FIST_Background : MonoBehaviour
{
    public List<Animator> trees;
    private float timer = 2f;

    // Use this for initialization
    private void Start()
    {
        foreach (Animator tree in trees)
        {
            tree.speed = 0f;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            HandleAnimations();
        }
    }

    private void HandleAnimations()
    {
        if (timer > 0f)
        {
            timer -= Time.deltaTime;
        }
        else
        {
            PlayRandomAnimation();
            // The float Range includes both ends, so the next pause can be anywhere from 4 to 7
            // seconds.
            timer = UnityEngine.Random.Range(4f, 7f);
        }
    }

    private void PlayRandomAnimation()
    {
        int anim = UnityEngine.Random.Range(0, trees.Count);
        trees[anim].speed = 1f;
        trees[anim].Play(0, 0, 0f);
    }
}
