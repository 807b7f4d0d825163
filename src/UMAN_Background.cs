/*
 * Animates two decorative background fish, one swim per spawn. SpawnFish counts down a random
 * timer, then picks a fish and a side, places it at x ±1100 at a random height, fades it by height
 * and sets its moving flag. Move then slides that fish toward the opposite edge each frame until
 * it passes ±1100 and clears the flag. The two fish use opposite scale signs for the same
 * direction.
 */
using UnityEngine;

public class UMAN_Background : MonoBehaviour
{	                
	public GameObject bgFish1;
	public GameObject bgFish2;
	
	private float bgFishY;
	private bool bgFish1Moving;
	private bool bgFish2Moving;
	
	private float speed = 5;
	private float speedFactor = 60;
	
	/// <summary>
	/// The first fish appears after 5 seconds.
	/// </summary>
	private float spawnFishTimer = 5;
	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		Move();        
		SpawnFish();
		
		// Forces both fish animators back to normal speed every frame.
		if (bgFish1.GetComponent<Animator>().speed != 1)
		{
			bgFish1.GetComponent<Animator>().speed = 1;
		}
		
		if (bgFish2.GetComponent<Animator>().speed != 1)
		{
			bgFish2.GetComponent<Animator>().speed = 1;
		}
	}
	
	void Move()
	{ 
		if (bgFish1Moving)
		{						
			// For fish 1, scale x 1 swims left and -1 swims right. Exact comparison works because
			// SpawnFish assigns exactly these values.
			if (bgFish1.transform.localScale.x == 1)
			{
				if (bgFish1.transform.localPosition.x > -1100)
				{
					bgFish1.transform.position = new Vector3(bgFish1.transform.position.x - speed * Time.deltaTime * speedFactor, bgFish1.transform.position.y, 0);
				}
				else
				{
					bgFish1Moving = false; 
				}          
			}
			
			if (bgFish1.transform.localScale.x == -1)
			{
				if (bgFish1.transform.localPosition.x < 1100)
				{
					bgFish1.transform.position = new Vector3(bgFish1.transform.position.x + speed * Time.deltaTime * speedFactor, bgFish1.transform.position.y, 0);
				}
				else
				{
					bgFish1Moving = false;  
				} 
			} 			            
		}
		
		if (bgFish2Moving)
		{						
			// For fish 2 the signs are reversed: -1 swims left and 1 swims right, moved in local
			// space.
			if (bgFish2.transform.localScale.x == -1)
			{
				if (bgFish2.transform.localPosition.x > -1100)
				{
					bgFish2.transform.localPosition = new Vector3(bgFish2.transform.localPosition.x - speed * Time.deltaTime * speedFactor, bgFish2.transform.localPosition.y, 0);
				}
				else
				{
					bgFish2Moving = false; 
				}          
			}
			
			if (bgFish2.transform.localScale.x == 1)
			{
				if (bgFish2.transform.localPosition.x < 1100)
				{
					bgFish2.transform.localPosition = new Vector3(bgFish2.transform.localPosition.x + speed * Time.deltaTime * speedFactor, bgFish2.transform.localPosition.y, 0);
				}
				else
				{
					bgFish2Moving = false;   
				}
			}            
		}             
    	}
	
	void SpawnFish()
	{
		if(spawnFishTimer > 0)
		{
			spawnFishTimer -= Time.deltaTime;
		}
		else
		{			
			// The integer overload excludes the maximum, so the next spawn comes after 7 to 12
			// seconds.
			spawnFishTimer = Random.Range(7,13);
			
			// Each fish has an even chance, and a new spawn can reposition a fish still mid-swim.
			int whichFish = Random.Range(0,2);
			
			if (whichFish == 0)
			{			
				int whichSide1 = Random.Range(0,2);
				
				if (whichSide1 == 0)
				{
					bgFish1.transform.localPosition = new Vector3(1100, Random.Range(-300,500),0);
					bgFish1.transform.localScale = Vector3.one;
				}
				else
				{
					bgFish1.transform.localPosition = new Vector3(-1100, Random.Range(-300,500),0);
					bgFish1.transform.localScale = new Vector3(-1,1,1);
				}
				
				// Lower fish are more opaque. For example, y -300 gives 0, below 100, so alpha is
				// 1; y 100 gives 400, so alpha is 1 - 300/700, about 0.57.
				bgFishY = bgFish1.transform.localPosition.y + 300;						
				float bgAlpha = 1 - Mathf.InverseLerp(100,800,bgFishY);
				
				foreach(SpriteRenderer spr in bgFish1.GetComponentsInChildren<SpriteRenderer>())
				{
					spr.color = new Color(1,1,1,bgAlpha);
				}
				
				bgFish1Moving = true;
			}
			else
			{
				int whichSide2 = Random.Range(0,2);
				
				if (whichSide2 == 0)
				{
					bgFish2.transform.localPosition = new Vector3(1100, Random.Range(-300,500),0);
					bgFish2.transform.localScale = new Vector3(-1,1,1);
				}
				else
				{					
					bgFish2.transform.localPosition = new Vector3(-1100, Random.Range(-300,500),0);
					bgFish2.transform.localScale = Vector3.one;
				}
				
				bgFishY = bgFish2.transform.localPosition.y + 300;						
				float bgAlpha = 1 - Mathf.InverseLerp(100,800,bgFishY);
				
				foreach(SpriteRenderer spr in bgFish2.GetComponentsInChildren<SpriteRenderer>())
				{
					spr.color = new Color(1,1,1,bgAlpha);
				}
				
				bgFish2Moving = true;
			} 
		}
	}
}
