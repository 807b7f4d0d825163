/*
 * Floating label that shows a signed time change and/or points through a child TextMesh and an
 * Animator. It hands itself back to HC_EnemyManager's pool when OnAnimationEnd is called.
 */
using UnityEngine;

public class HC_TimerAnimation : MonoBehaviour
{

    public HC_EnemyManager Manager;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnAnimationEnd()
    {
        Manager.TimerAnimEnd(this);
    }

    internal void SetTime(float time, int points = 0)
    {
        string timeSymbol = TranslationManager.Instance.GetTranslation("minigamecommon", "seconds");
        // The format "+#;-#" signs the time, so -3 shows as "-3" followed by the translated
        // seconds symbol, with "+points" on a second line when points are nonzero.
        gameObject.GetComponentInChildren<TextMesh>().text = string.Format("{0}" + (points != 0 ? timeSymbol + "\n+{1}" : timeSymbol), time.ToString("+#;-#"), points);
        if (time > 0)
        {
            gameObject.GetComponent<Animator>().Play("add_time");
        }
        else
        {
            gameObject.GetComponent<Animator>().Play("minus_time");
        }
    }

    internal void SetPoints(int points)
    {
        gameObject.GetComponentInChildren<TextMesh>().text = string.Format("+{0}", points);
        gameObject.GetComponent<Animator>().Play("points");
    }
}
