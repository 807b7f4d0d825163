/*
 * Power-up that calls ChangeRemainingTime with -TimeToAdd when collected, then rises, grows and
 * fades over half a second before destroying itself.
 */
using DG.Tweening;
using UnityEngine;

public class TTH_BonusTime : TTH_PowerUp
{
    public float TimeToAdd = 2.0f;

    protected override bool OnGetInternal()
    {
        IslandsManager.Instance.currentGameObject.ChangeRemainingTime(-TimeToAdd, true, 1);

        {
            var seq = DOTween.Sequence();
            float spawnDelta = 0.5f;
            seq.Join(gameObject.transform.DOLocalMoveY(gameObject.transform.position.y + 100, spawnDelta));
            seq.Join(gameObject.transform.DOScale(1.2f, spawnDelta));
            seq.Join(GetComponent<SpriteRenderer>().DOFade(0.0f, spawnDelta));
            seq.OnComplete(() => Destroy(gameObject));
        }

        // Returning false makes ReachNode detach it instead of destroying it, so the tween can
        // finish.
        return false;
    }
}
