/*
 * Fades a newly spawned block in and, on skull blocks, pulses the eye sprite while the game runs.
 * A block that still has id 100 and no posFromCenter is moved to x 1200 and hidden.
 */
using UnityEngine;

public class EGG_Block : MonoBehaviour {

	public int id=100;
	public string posFromCenter;
	public bool justSpawned;
	public bool isSkull;
	private float fadeTimer=0;
	private float eyesTimer=1; 
	private bool fading=true;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(IslandsManager.Instance.currentGameObject.isRunning){
			Fade();
			ShowEyes();
			if(id==100 && posFromCenter==null) {
				transform.position=new Vector3(1200,0,0);
				gameObject.SetActive(false);
			}
		}
	}

	void Fade(){
		if(justSpawned){
			if(fadeTimer<=0.5f){
				fadeTimer+=Time.deltaTime;
				// Alpha is twice the elapsed time, so the fade takes about half a second: at 0.25
				// seconds, alpha is 0.5.
				GetComponent<SpriteRenderer>().color= new Color(1,1,1,fadeTimer*2);
			} else {
				justSpawned=false;
				fadeTimer=0;
				GetComponent<SpriteRenderer>().color= Color.white;
			}
		}
	}

	void ShowEyes(){
		if(isSkull){
			if(transform.FindChild("skull_eyes").gameObject.activeSelf){
				// Eye alpha counts down from 1 to zero, spends one frame switching direction, then
				// counts back up to 1, so one full pulse takes about two seconds.
				if(eyesTimer>0 && fading){
					eyesTimer-=Time.deltaTime;
				} else {
					if(fading) fading=false;
					else {
						if(eyesTimer<1 && !fading){
							eyesTimer+=Time.deltaTime;
						} else {
							fading=true;
						}
					}
				}
				transform.FindChild("skull_eyes").GetComponent<SpriteRenderer>().color= new Color(1,1,1,eyesTimer);
			}
		}
	}
}
