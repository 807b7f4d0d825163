using UnityEngine;

/// <summary>
/// Moves the plus points label for a short time and then hides it
/// </summary>
public class EAS_PlusPoints : MonoBehaviour
{
    private GameObject plusPoints;
    private EAS_Bunny bunny;
    public float timer = 0.6f;
    public float startY;

    // Use this for initialization
    void Start()
    {
        plusPoints = transform.FindChild("plusPoints").gameObject;

        bunny = GameObject.Find("bunny").GetComponent<EAS_Bunny>();

    }

    // Update is called once per frame
    void Update()
    {
        // The label only moves while the game runs, so a paused game freezes it along with its
        // timer.
        if (IslandsManager.Instance.currentGameObject.isRunning && gameObject.activeSelf)
        {
            if (timer > 0)
            {
                timer -= Time.deltaTime;

                // The label drifts against the bunny's speed so it stays near the spot where it
                // appeared. It rises half as fast while the bunny moves upward. The factor 30
                // scales per-second motion to the old per-frame step.
                if (bunny.Rigid.velocity.y > 0)
                    plusPoints.transform.position = new Vector3(plusPoints.transform.position.x - bunny.speed * Time.deltaTime * 30.0f, plusPoints.transform.position.y + 5f * Time.deltaTime * 30.0f);
                else
                    plusPoints.transform.position = new Vector3(plusPoints.transform.position.x - bunny.speed * Time.deltaTime * 30.0f, plusPoints.transform.position.y + 10f * Time.deltaTime * 30.0f);
            }
            else
            {
                // The timer is restored before hiding, so the pooled label runs its full 0.6 s
                // again the next time it is shown.
                timer = 0.6f;
                gameObject.SetActive(false);
            }
        }
    }
}
