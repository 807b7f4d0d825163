using UnityEngine;
using UnityEngine.UI;

/* This class represents the floating points text of the Jötunn Hunter minigame, moving it upwards and fading it.
 */
public class JOT_Points : MonoBehaviour 
{
    /* Variable that acts as the start position of the points. */
    public Vector3 startPos = Vector3.zero;
    /* Variable that acts as the color of the points. */
    private Color currentColor;
    /* Variable that acts as the speed of the points. */
    private float speed = 7.5f;
    /* Variable that acts as the condition that the points animations are fading. */
    private bool fading = false;
    /* Variable that acts as the speed factor of the points. */
    private float speedFactor = 60f;

    /* This method is called once per frame and calls the Move and Fade methods of the points.
     */
    void Update () 
	{
		if(IslandsManager.Instance.currentGameObject.isRunning)
		{
	    	// The color is re-read every frame so each fade step lowers the alpha the text already
	    	// has.
	    	currentColor = GetComponent<Text>().color;
			Move();
			Fade();
		}
	}

    /* This method handles the point animation and movement.
     */
	void Move ()
	{
		// The text rises at 7.5 × 60 = 450 units per second, starts fading after 100 units and is
		// deactivated at 200 units above startPos.
		if(this.gameObject.activeSelf == true && transform.position.y < startPos.y + (100))
			transform.position = new Vector3(transform.position.x, transform.position.y + (speed * speedFactor) * Time.deltaTime, 0);
		else if (this.gameObject.activeSelf == true && transform.position.y < startPos.y + (200))
		{
			if (!fading)
				fading = true;
			transform.position = new Vector3(transform.position.x, transform.position.y + (speed * speedFactor) * Time.deltaTime, 0);
		}
		else if (this.gameObject.activeSelf == true && transform.position.y >= startPos.y + (200))
		{
			// fading is cleared before deactivation so a reused text starts without fading.
			fading = false;
			this.gameObject.SetActive(false);
		}
	}
    /* This method fades the points.
     */
	void Fade ()
	{
		if(fading)
       			GetComponent<Text>().color = new Color(currentColor.r, currentColor.g, currentColor.b, (currentColor.a - 0.1f));
	}
}
