/*
 * Reads touches each frame while the current game is running. Hits on the coloured buttons become
 * calls on CF_Variables and CF_SetColor, and releasing a touch can fire the fish's shot. It
 * depends on scene objects named "buttons" and "fish".
 */
using UnityEngine;


public class CF_InputController : MonoBehaviour
{
		
	private GameObject variables;
	public bool touching = false;

    void Start()
    {
		variables = GameObject.Find("buttons");
		
    }

	void Update() {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			int count = Input.touchCount;
			// Touches are handled only while createSharkFlag is set. Otherwise SetVariables(2) is
			// called every running frame.
			if (count > 0 && variables.GetComponent<CF_Variables>().createSharkFlag) {
				for (int i = 0; i < count; i++) {
					Touch temp = Input.GetTouch(i);
					TouchPhase phase = temp.phase;
					Vector3 touch = Camera.main.ScreenToWorldPoint(temp.position);
					// A raycast with zero direction acts as a point test at the touch's world
					// position.
					RaycastHit2D hit = Physics2D.Raycast(touch, Vector2.zero);
					if(hit.collider != null){
						
						// Colour buttons are ignored while the fish's killing flag is set.
						if (!GameObject.Find("fish").GetComponent<CF_Shoot>().killing){
							
	            		if(hit.collider.name == "red"){
							callVariables(1);
							callColor(1);
	             			}				
	            		if(hit.collider.name == "green"){
							callVariables(1);
							callColor(2);
	            			}					
	            		if(hit.collider.name == "blue"){
							callVariables(1);
							callColor(3);
	            			}					
	            		if(hit.collider.name == "black"){
							callVariables(3);
							
						}
						}
					}
					switch (phase) {
						case TouchPhase.Stationary:
							touching = true;
							
						break;
						case TouchPhase.Ended:
							touching = false;
							// A release fires KillSharks only when a colour has been chosen, the
							// shot child's x scale is zero or less, and the fish's renderer is
							// enabled.
							if (variables.GetComponent<CF_Variables>().color != -1f) {
								if(GameObject.Find("fish").transform.Find("shot").localScale.x <= 0 && GameObject.Find("fish").GetComponent<SpriteRenderer>().enabled){
									GameObject.Find("fish").GetComponent<CF_Shoot>().KillSharks();
								}
							} 
						break;
					}
				}
			} else {
				callVariables(2);
			}
		}	
	}
	
	private Vector3 XYZ(Vector2 v) {
		return new Vector3(v.x,v.y,0);
	}
	
	
	void callVariables(int id){
	// This uses the CF_Variables on this object, while Update reads the flag and colour from the
	// "buttons" object.
	gameObject.GetComponent<CF_Variables>().SetVariables(id);
	}
	
		void callColor(int id){
	GameObject.Find("fish").GetComponent<CF_SetColor>().SetColor(id);
	}
}
