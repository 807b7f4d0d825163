/*
 * Moves this object toward x -900 at a random height between -900 and -650. On arrival it returns
 * to its start x and z at a new random height and flies again. The tween pauses whenever the
 * current game is not running.
 */
using UnityEngine;
using DG.Tweening;

public class kf_planemove : MonoBehaviour {

    private Vector3 start_position;
    private Tween moveTween;

    // Use this for initialization
    void Start () {
        start_position = transform.position;
		moveTween = CreateTween();
    }

	void OnComplete()
	{
		transform.position = start_position.SetY(Random.Range(-900f,-650f));
		moveTween = CreateTween();
	}

	private Tween CreateTween()
	{
		return transform.DOMove(new Vector3(-900,Random.Range(-900f,-650f), 0), Random.Range(15f, 10f)).OnComplete(()=>OnComplete()).SetDelay(Random.Range(0f, 2f));
	}

	// Update is called once per frame
	void Update () {
        if(IslandsManager.Instance.currentGameObject.isRunning)
        {
            moveTween.Play();
        }
        else
        {
            moveTween.Pause();
        }
	}
}
