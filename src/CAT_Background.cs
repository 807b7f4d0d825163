/*
 * Scrolls three reused cloud objects. Init parks all three at y 2000, places one at a random spot,
 * and then places the next one 900 to 1599 units to its right. Each running frame, Move drifts
 * every cloud left, and HandleClouds places another cloud ahead once the most recently placed one
 * passes the camera's centre. Init must run before Update, because previousCloud is first assigned
 * on that path.
 */
using UnityEngine;

public class CAT_Background : MonoBehaviour
{
	public GameObject cloud1;
	public GameObject cloud2;
	public GameObject cloud3;

	public CAT_CameraFollow camera;

	private GameObject previousCloud;

	float speed = 0.1f;
	float speedFactor = 60f;

	// Update is called once per frame
	void Update ()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning)
		{
			Move();
			HandleClouds();
		}
	}

	void Move()
	{
		if (!camera.moving)
		{
			// A constant drift of 0.1 × 60 = 6 units per second.
			cloud1.transform.position=new Vector3(cloud1.transform.position.x-speed*speedFactor*Time.deltaTime,cloud1.transform.position.y,0);
			cloud2.transform.position=new Vector3(cloud2.transform.position.x-speed*speedFactor*Time.deltaTime,cloud2.transform.position.y,0);
			cloud3.transform.position=new Vector3(cloud3.transform.position.x-speed*speedFactor*Time.deltaTime,cloud3.transform.position.y,0);
		}
		else
		{
			// While the camera moves, clouds also shift by a twentieth of its x velocity, so they
			// lag behind it as parallax. For example, a camera moving at 400 units/s adds 20
			// units/s.
			cloud1.transform.position=new Vector3(cloud1.transform.position.x-(camera.currentvelocity.x*Time.deltaTime/20)-speed*speedFactor*Time.deltaTime,cloud1.transform.position.y,0);
			cloud2.transform.position=new Vector3(cloud2.transform.position.x-(camera.currentvelocity.x*Time.deltaTime/20)-speed*speedFactor*Time.deltaTime,cloud2.transform.position.y,0);
			cloud3.transform.position=new Vector3(cloud3.transform.position.x-(camera.currentvelocity.x*Time.deltaTime/20)-speed*speedFactor*Time.deltaTime,cloud3.transform.position.y,0);
		}
	}	

	public void Init()
	{
		cloud1.transform.position=new Vector3(0,2000, 0);
		cloud2.transform.position=new Vector3(0,2000, 0);
		cloud3.transform.position=new Vector3(0,2000, 0);
		SpawnStartingCloud ();
	}

	void SpawnStartingCloud()
	{
		// Integer Random.Range excludes the max, so this picks 0, 1 or 2, with x in -350..349 and
		// y in 150..499.
		int currentcloud = UnityEngine.Random.Range (0, 3);
		
		float x = UnityEngine.Random.Range (-350, 350);
		float y = UnityEngine.Random.Range (150, 500);
		
		if (currentcloud == 0)
		{
			cloud1.transform.localPosition = new Vector3 (x, y, 0);
			previousCloud = cloud1;
		} else if (currentcloud == 1)
		{
			cloud2.transform.localPosition = new Vector3 (x, y, 0);
			previousCloud = cloud2;
		} else
		{
			cloud3.transform.localPosition = new Vector3 (x, y, 0);
			previousCloud = cloud3;
		}
		SpawnCloud();	
	}
	
	void SpawnCloud()
	{
		// 0 or 1 chooses between the two clouds other than previousCloud, so the same cloud is
		// never placed twice in a row.
		int currentcloud = UnityEngine.Random.Range (0, 2);
		
		// Measured from the previous cloud's local x, so the spacing is 900 to 1599 units.
		float x = UnityEngine.Random.Range (900, 1600)+previousCloud.transform.localPosition.x;
		float y = UnityEngine.Random.Range (150, 500);
		
		if (previousCloud == cloud1)
		{
			if (currentcloud == 0)
			{
				cloud2.transform.localPosition = new Vector3 (x, y, 0);
				previousCloud = cloud2;
			} else
			{
				cloud3.transform.localPosition = new Vector3 (x, y, 0);
				previousCloud = cloud3;
			}
		} else if (previousCloud == cloud2)
		{
			if (currentcloud == 0)
			{
				cloud1.transform.localPosition = new Vector3 (x, y, 0);
				previousCloud = cloud1;
			} else
			{
				cloud3.transform.localPosition = new Vector3 (x, y, 0);
				previousCloud = cloud3;
			}
		} else
		{
			if (currentcloud == 0)
			{
				cloud1.transform.localPosition = new Vector3 (x, y, 0);
				previousCloud = cloud1;
			} else
			{
				cloud2.transform.localPosition = new Vector3 (x, y, 0);
				previousCloud = cloud2;
			}
		}
	}

	void HandleClouds()
	{
	    if (previousCloud.transform.position.x < Camera.main.transform.position.x)
	        {
	            SpawnCloud();
	        }
	}


}
