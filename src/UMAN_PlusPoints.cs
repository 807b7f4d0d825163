/*
 * Floats a score popup upward for 0.6 seconds of running play, then hides its own object and
 * resets the timer so it can run again when reactivated.
 */
using UnityEngine;

public class UMAN_PlusPoints : MonoBehaviour
{
    public float startY;
    public float timer = 0.6f;
    private GameObject points;
    private UMAN_Jellyfish jellyfish;
	// Use this for initialization
	void Start ()
    {
        points = transform.FindChild("points").gameObject;
        jellyfish = GameObject.Find("jellyfish").GetComponent<UMAN_Jellyfish>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning && gameObject.activeSelf)
        {

            if (timer > 0)
            {
                timer -= Time.deltaTime;
                // The popup rises 150 units per second (5 × 30); building a two-argument Vector3
                // sets z to 0.
                points.transform.position = new Vector3(points.transform.position.x, points.transform.position.y + 5f * Time.deltaTime*30f);
            }
            else
            {
                timer = 0.6f;
                gameObject.SetActive(false);
            }
        }
	}
}
