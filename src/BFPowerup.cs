/*
 * Base powerup: it stays hidden for appearDelay seconds and fades out over the last second of its
 * lifetime. Touching the player's collider plays powerupSound, runs PickPowerup and destroys it.
 * Subclasses override PickPowerup to supply the effect. Timers only advance while the game is
 * running and a player exists.
 */
using UnityEngine;

public class BFPowerup : MonoBehaviour {

  public float lifetime = 10;

  public float appearDelay = 0.5f;

  private float timeLeft;
  private Collider2D collider;
  public SpriteRenderer thisSprite;
  public SpriteRenderer bubbleSprite;

  public AudioClip powerupSound;
  private float delay;

  // Use this for initialization
  public void Awake () {
    collider = GetComponent<Collider2D>();
    timeLeft = lifetime;
    thisSprite = GetComponent<SpriteRenderer> ();
    thisSprite.enabled = false;
    delay = appearDelay;
	}
	
	// Update is called once per frame
	public void Update () {
    if (IslandsManager.Instance.currentGameObject.isRunning && BFPlayer.Player)
    {
      if (delay > 0)
      {
        delay -= Time.deltaTime;

        if (delay <= 0)
        {
          thisSprite.enabled = true;
        }
      }

      // The pickup check runs even while the sprite is still hidden by the delay.
      if (collider.IsTouching(BFPlayer.Player.Collider))
      {
        BFGameLogic.Instance.PlaySoundEffect(powerupSound);
        PickPowerup();
        Destroy(gameObject);
      }
			
      timeLeft -= Time.deltaTime;

      
      Color spriteColor = thisSprite.color;
      // Alpha is the remaining time clamped to 0..1. With lifetime 10, the sprite stays opaque
      // until 1 second remains and then fades linearly, and the bubble gets the same color.
      spriteColor.a = Mathf.Clamp01(timeLeft);
      Color newColor = spriteColor;
      bubbleSprite.color = newColor;
      thisSprite.color = newColor;

      if (timeLeft < 0)
      {
        Destroy(gameObject);
      }
    }
	}

  public virtual void PickPowerup()
  {
  }
}
