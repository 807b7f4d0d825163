/*
 * Plays a looping walk sound for an enemy while this sprite is in camera view, using one shared
 * audio source per lane chosen by the parent enemy's occupiedSpace. Unity calls OnBecameVisible
 * and OnBecameInvisible when the renderer enters or leaves view, and a hit on the enemy stops the
 * lane's sound separately.
 */
using UnityEngine;

public class JOT_EnemySprite : MonoBehaviour
{

    JOT_Enemy parent;
    JOT_GameController game;
    SpriteRenderer mySprite;

    // Use this for initialization
    void Start()
    {
        parent = transform.parent.GetComponent<JOT_Enemy>();
        game = GameObject.Find("game_root").GetComponent<JOT_GameController>();
        mySprite = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Lanes outside 0 to 2, such as the -1 given to an escaped enemy, match no branch and play
    /// nothing.
    /// </summary>
    public void OnBecameVisible()
    {
        if (parent.occupiedSpace == 0)
        {
            if (parent.transform.localScale.y >= 0.6f)
            {
                game.enemySound1.volume = parent.transform.localScale.y;
            }
            else
            {
                game.enemySound1.volume = 0.6f;
            }
            game.enemySound1.clip = game.walkClip;
            game.enemySound1.volume = 1;
            game.enemySound1.loop = true;
            // Pitch follows walking speed: speed 6 plays at 0.5 and speed 12 at normal pitch,
            // while the absolute value covers enemies moving left.
            game.enemySound1.pitch = Mathf.Abs(parent.speed / 12);
            game.enemySound1.Play();
        }
        else if (parent.occupiedSpace == 1)
        {
            if (parent.transform.localScale.y >= 0.6f)
            {
                game.enemySound2.volume = parent.transform.localScale.y;
            }
            else
            {
                game.enemySound2.volume = 0.6f;
            }
            game.enemySound2.clip = game.walkClip;
            game.enemySound2.volume = 1;
            game.enemySound2.loop = true;
            game.enemySound2.pitch = Mathf.Abs(parent.speed / 12);
            game.enemySound2.Play();
        }
        else if (parent.occupiedSpace == 2)
        {
            if (parent.transform.localScale.y >= 0.6f)
            {
                game.enemySound3.volume = parent.transform.localScale.y;
            }
            else
            {
                game.enemySound3.volume = 0.6f;
            }
            game.enemySound3.clip = game.walkClip;
            game.enemySound3.volume = 1;
            game.enemySound3.loop = true;
            game.enemySound3.pitch = Mathf.Abs(parent.speed / 12);
            game.enemySound3.Play();
        }
    }

    public void OnBecameInvisible()
    {
        // The clip check leaves the source alone if it now holds another clip, so only the walk
        // loop is stopped.
        if (parent.occupiedSpace == 0 && game.enemySound1.clip == game.walkClip)
        {
            game.enemySound1.Stop();
        }
        else if (parent.occupiedSpace == 1 && game.enemySound2.clip == game.walkClip)
        {
            game.enemySound2.Stop();
        }
        else if (parent.occupiedSpace == 2 && game.enemySound3.clip == game.walkClip)
        {
            game.enemySound3.Stop();
        }
    }
}
