/*
 * Rotates the background slowly and endlessly with a looping DOTween rotation, starting each
 * instance at a random point in its cycle. The tween is paused whenever the current game is not
 * running. Each completed loop shows or hides every child at random, with even odds.
 */
using UnityEngine;
using DG.Tweening;

public class kf_backgroung : MonoBehaviour {

    private Vector3 start_position;
    private Tween moveTween;

    // Use this for initialization
    void Start () {
        start_position = transform.position;
        Animate();
        moveTween.Goto(Random.Range(0, moveTween.Duration(false)));
    }

    private void Animate()
    {
        moveTween = transform.DORotate(new Vector3(0, 0, Random.Range(322f, 300f)), Random.Range(40f, 60f), RotateMode.Fast).SetEase(Ease.Linear).SetDelay(Random.Range(0f, 10f));
        moveTween.SetLoops(-1);
        moveTween.OnStepComplete(()=> { for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(Random.value<0.5f);
            } });
    }

    // Update is called once per frame
    void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            moveTween.Play();
        }
        else
        {
            moveTween.Pause();
        }
	}
}
