/*
 * Retires a bubble once its scale reaches 1: after another 0.25 s of unpaused time, it leaves the
 * background's list and deactivates.
 */
using UnityEngine;
using static Minigame;

public class SPL_Bubble : MonoBehaviour
{
    private SPL_Background bg;
    private Animator _animator;
    private SpriteRenderer _renderer;

    private float timer = 0.25f;

	// Use this for initialization
	void Start ()
    {
        // The bubble must already sit under an SPL_Background when Start runs; SpawnBubble parents
        // it there first.
        bg = this.transform.parent.GetComponent<SPL_Background>();
        _animator = this.GetComponent<Animator>();
        _renderer = this.GetComponent<SpriteRenderer>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (!IslandsManager.Instance.currentGameObject.isGamePaused)
        {
            Destroy();
        }
    }

    void Destroy()
    {
        if (this.gameObject.activeSelf)
        {
            if (this.transform.localScale.x >= 1)
            {
                if (timer > 0)
                    timer -= Time.deltaTime;
                else
                {
                    // Reset so a pooled bubble that is reused gets its full 0.25 s again.
                    timer = 0.25f;
                    bg.currentBubbles.Remove(this.gameObject);
                    this.gameObject.SetActive(false);
                }
            }
        }
    }
}
