/*
 * Turns the character toward the pointer while the game runs, blinks briefly now and then, and
 * sends Shoot on mouse release.
 */
using UnityEngine;

public class ZA_RotateMonkey : MonoBehaviour
{
    public Transform bazooka;

    public GameObject blink;

	private float minimumRadius;
	private float minimumRadiusSq;
	void Start () 
    {
		// The distance from the pivot to the bazooka is the muzzle's offset radius.
		minimumRadiusSq = (transform.position - bazooka.position).sqrMagnitude;
		minimumRadius = Mathf.Sqrt (minimumRadiusSq);
	}
	
	void Update () 
    {
        if (IslandsManager.Instance.currentGameObject.isRunning && 
            !ZumaLogic.Instance.finished && !Minigame.IsOverInterface())
        { 
		    Vector3 from = transform.position;
		    Vector3 to = Camera.main.ScreenPointToRay (Input.mousePosition).origin;
		    to.z = from.z;

		    float sqrDist = (to - from).sqrMagnitude;
            var dir = (to - from);

            if (sqrDist > minimumRadiusSq){
                var dist = Mathf.Sqrt(sqrDist);

                // Outside that radius the aim is rotated by asin(r / d) and shortened to the
                // tangent length sqrt(d² - r²), so the offset barrel lines up with the cursor;
                // e.g. r = 3 and d = 5 give about 36.87 degrees and a length of 4.
                var sinAlfa = minimumRadius / dist;
                var sideDist = Mathf.Sqrt(sqrDist - minimumRadiusSq);
                var pointAlfa = Quaternion.Euler(0, 0, Mathf.Asin(sinAlfa) * Mathf.Rad2Deg) * dir;
                dir = pointAlfa.normalized * sideDist;
            }


            // A negated Atan2(x, y) measures the angle from up, so the sprite's up axis faces dir.
            float angle = Mathf.Atan2(dir.x, dir.y) * -Mathf.Rad2Deg;
			transform.rotation = Quaternion.AngleAxis( angle, Vector3.forward );

            // The sine is above 0.98 for only a short part of each 2π-second cycle.
            blink.SetActive(Mathf.Sin(Time.timeSinceLevelLoad) > 0.98f);

		    if (Input.GetMouseButtonUp(0)){
			    // Shoot is handled by a component on this object through SendMessage.
			    SendMessage("Shoot", (Vector2)dir.normalized);
		    }
        }
	}
}
