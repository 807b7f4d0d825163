/*
 * Drives one shark. On spawn it picks a tint that differs from the previous shark's, slides in,
 * then swims left at a speed built from shared CF_Variables values. It opens its jaw while the
 * fish is visible and snaps it shut after touching the fish, which kills the fish. SetColor and
 * Choose weight the tint by the current star rating, and coeShark on the fish's CF_Shoot spaces
 * out two-channel tints. DestroyShark scores the shark by its tint, lowers speedCoe and leaves a
 * skeleton copy.
 */
using UnityEngine;

public class CF_MoveShark : MonoBehaviour 
{
	#region Variables

	public int sectorPosY;

	private float movespeed;

	//colors
	private float r;
	private float g;
	private float b;
	/// <summary>
	/// Rotation steps in degrees that accumulate every frame, so the jaw, body and whole shark turn
	/// faster the longer they move.
	/// </summary>
	private float rotateUp;
	private float rotateDown;
	private float rotateLook;
	private int lightColor;
	private int idLightProb;
	private int idColorProb;

	internal bool dead;
	/// <summary>
	/// Set by OnTriggerEnter2D on contact with the fish; it switches Update from opening the jaw to
	/// closing it.
	/// </summary>
	internal bool eatFish;
	internal bool start;
	private float xChangeSpeed;
	private float length;
	private float cameraDependence;
	private Vector3 startPos;

	private float[] probsLight;
	private float[] probsColor;


	private GameObject variables;
	private GameObject myBody;
	private CF_Variables variablesClass;

	#endregion


	#region Engine methods

	void Start () 
	{
		variables = GameObject.Find("buttons");
		variablesClass = variables.GetComponent<CF_Variables>();
		myBody = transform.FindChild("body").gameObject;

		// Destroy takes effect only after the current frame, so the rest of Start still runs for
		// this shark.
		if(!variablesClass.createSharkFlag)
		{
			Destroy(gameObject);
		}

		cameraDependence = GameObject.Find("buttons").GetComponent<CF_Variables>().cameraDependence;

		// Entry target: camera x plus cameraDependence, pulled back by one hundredth of the
		// collider width.
		xChangeSpeed = Camera.main.transform.position.x + cameraDependence - gameObject.GetComponent<Collider2D>().bounds.size.x/100;

		movespeed = cameraDependence / 74;
		rotateUp = 0;
		rotateDown = 0;
		rotateLook = 0;
		length = 0;
		startPos = transform.position;
		dead = false;
		eatFish = false;

		// Rerolls until the tint differs from choosenColor, the previous shark's tint, so two
		// sharks in a row never match; each roll may also raise coeShark inside SetColor.
		do
		{
			SetColor();
		}while(variablesClass.choosenColor == new Vector4(r, g, b, 1));

		foreach (var item in GetComponentsInChildren<SpriteRenderer>())
		{
			item.color = new Vector4(r, g, b, 1);
		}
		
		variablesClass.choosenColor = new Vector4(r, g, b, 1);

		transform.Find("body").transform.Find("oko").GetComponent<SpriteRenderer>().color = Color.white;

		transform.Find("body").transform.Find("zeby_gora").GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.75f);
		transform.Find("szczeka").transform.Find("zeby_dol").GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.75f);

		// Once SetColor has started the counter, it advances once per spawned shark and wraps to 0
		// at 4 below 1.5 stars, or at 3 otherwise. At 2 stars, a cyan shark makes it 1 and Start
		// lifts it to 2. The next shark is forced to one channel, and Start lifts the counter to
		// 3, which resets it.
		if(GameObject.Find("fish").GetComponent<CF_Shoot>().coeShark > 0)
		{
			GameObject.Find("fish").GetComponent<CF_Shoot>().coeShark++;

			if(IslandsManager.Instance.currentGameObject.GetStars() < 1f)
			{
				if(GameObject.Find("fish").GetComponent<CF_Shoot>().coeShark >= 4)
				{
					GameObject.Find("fish").GetComponent<CF_Shoot>().coeShark = 0;
				}
			}
			else if(IslandsManager.Instance.currentGameObject.GetStars() < 1.5f)
			{
				if(GameObject.Find("fish").GetComponent<CF_Shoot>().coeShark >= 4)
				{
					GameObject.Find("fish").GetComponent<CF_Shoot>().coeShark = 0;
				}
			}
			else
			{
				if(GameObject.Find("fish").GetComponent<CF_Shoot>().coeShark >= 3)
				{
					GameObject.Find("fish").GetComponent<CF_Shoot>().coeShark = 0;
				}
			}
		}
	}







	void Update () 
	{
		// Also keeps moving after the game stops, once the fish sprite is hidden, so sharks swim
		// on past an eaten fish.
		if((IslandsManager.Instance.currentGame.isRunning == false && GameObject.Find("fish").GetComponent<SpriteRenderer>().enabled == false) || IslandsManager.Instance.currentGame.isRunning == true)
		{
			// length grows by 2 per second, so the entry lerp lasts about half a second; it sets
			// the position outright, overriding the translate below.
			if(length < 1.0)
			{
				length += Time.deltaTime * 2;
				transform.position = Vector3.Lerp(startPos, new Vector3(xChangeSpeed, startPos.y, 0), length);
			}
			else
			{
				// Each DestroyShark lowers speedCoe, so speed rises with kills; e.g.
				// cameraDependence 10 and speedCoe 2 give 5 units per second.
				movespeed = cameraDependence / variablesClass.speedCoe;

				// Above 3 stars, sharksSpeed grows by 0.25 every frame and is stored in
				// CF_Variables, so the bonus keeps rising and carries over to later sharks.
				if(IslandsManager.Instance.currentGameObject.GetStars() > 3f)
				{
					movespeed += variablesClass.sharksSpeed;
					variablesClass.sharksSpeed += 0.25f;
				}
			}

			transform.Translate(Vector3.left * movespeed * Time.deltaTime);

			// The left screen edge is camera x minus orthographicSize * aspect; the shark is
			// removed once it is a further 1/1.2 of its width beyond that edge.
			if (transform.position.x <= Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect - gameObject.GetComponent<Collider2D>().bounds.size.x / 1.2f)
			{
				Destroy(gameObject);
			}
			else if (transform.position.x <= Camera.main.transform.position.x + Camera.main.orthographicSize / 4 * Camera.main.aspect)
			{
				if (eatFish == true)
				{
					if(GameObject.Find("fish").GetComponent<SpriteRenderer>().enabled == true)
					{
						// rotation.z is the quaternion component sin(angle/2), so 0.03 means the
						// jaw is within about 3.4 degrees of shut; the die flag lets the fish die
						// only once.
						if(transform.Find("szczeka").transform.rotation.z < 3 / 100f && variablesClass.die == false)
						{
							variablesClass.die = true;

							foreach (var item in GameObject.Find("fish").GetComponentsInChildren<SpriteRenderer>())
							{
								item.enabled = false;
							}

							GameObject.Find("fish").GetComponent<SpriteRenderer>().enabled = false;
							GameObject.Find("fish").transform.Find("droplet").GetComponent<SpriteRenderer>().enabled = false;
							GameObject.Find("fish").transform.Find("powieki1").GetComponent<SpriteRenderer>().enabled = false;
							GameObject.Find("fish").transform.Find("powieki2").GetComponent<SpriteRenderer>().enabled = false;

							GameObject.Find("fish").GetComponent<AudioSource>().clip = GameObject.Find("fish").GetComponent<CF_Shoot>().sDeadFish;
							GameObject.Find("fish").GetComponent<AudioSource>().Play();

							GameObject.Find("fish").GetComponent<CF_Shoot>().ResetData();

							variablesClass.timeToDie = 0.5f;
						}
					}

					// Closing: rotateUp turns negative and grows every frame, so the jaw shuts
					// faster and faster while its quaternion z stays positive; the body tilts back
					// the same way.
					if (transform.Find("szczeka").transform.rotation.z > 0)
					{
						rotateUp -= 0.7f * Time.deltaTime;
						transform.Find("szczeka").transform.Rotate(Vector3.forward * rotateUp);
					}

					if(transform.Find("body").transform.rotation.z < 0)
					{
						rotateDown += 0.7f * Time.deltaTime;
						transform.Find("body").transform.Rotate(Vector3.forward * rotateDown);
					}
				}
				else if (GameObject.Find("fish").GetComponent<SpriteRenderer>().isVisible)
				{
					// Opening stops at quaternion z 0.1, about 11.5 degrees; the body tilts down
					// to -0.1.
					if (transform.Find("szczeka").transform.rotation.z < 100 / 1000f )
					{
						// orthographicSize * 2 is the full screen height, so this line lies 8.5%
						// of it below the camera centre; sharks below it open at half the rate and
						// also turn as a whole.
						if(transform.position.y >= (Camera.main.transform.position.y - Camera.main.orthographicSize * 2 * 0.085f))
						{
							rotateUp += 0.8f * Time.deltaTime;
						}
						else
						{
							rotateUp += 0.4f * Time.deltaTime;
						}
						transform.Find("szczeka").transform.Rotate(Vector3.forward * rotateUp);
					}

					if(transform.Find("body").transform.rotation.z > -100 / 1000f)
					{
						if(transform.position.y >= (Camera.main.transform.position.y - Camera.main.orthographicSize * 2 * 0.085f))
						{
							rotateDown -= 0.8f * Time.deltaTime;
						}
						else
						{
							rotateDown -= 0.4f * Time.deltaTime;
						}
						transform.Find("body").transform.Rotate(Vector3.forward * rotateDown);
					}

					if(transform.position.y < (Camera.main.transform.position.y - Camera.main.orthographicSize * 2 * 0.085f))
					{
						rotateLook -= 0.05f * Time.deltaTime;
						transform.Rotate(Vector3.forward * rotateLook);
					}
				}
			}
		}
	}

	#endregion



	#region My methods

	/// <summary>
	/// Sets r, g and b to 0 or 1 and picks lightColor by star band. Up to 0.4 stars it picks a full
	/// primary; up to 1.5, a primary with a 0.8, 0.7 or 0.6 chance of full shade. Up to 2.65 it
	/// picks a weighted primary or two-channel tint, and above that any combination.
	/// </summary>
	private void SetColor()
	{
		if(IslandsManager.Instance.currentGameObject.GetStars() <= 0.4f)
		{
			int rand = Random.Range(0, 3);
			switch(rand)
			{
			case 0:
				r = 1;
				g = 0;
				b = 0;
				break;
				
			case 1:
				g = 1;
				r = 0;
				b = 0;
				break;
				
			case 2:
				b = 1;
				r = 0;
				g = 0;
				break;
			}

			lightColor = 1;
		}
		else if(IslandsManager.Instance.currentGameObject.GetStars() <= 1.5f)
		{
			r = Random.Range(0, 2);
			g = Random.Range(0, 2);
			b = Random.Range(0, 2);

			if(IslandsManager.Instance.currentGameObject.GetStars() <= 0.75f)
			{
				probsLight = new float[] {0.8f, 0.2f};
			}
			else if(IslandsManager.Instance.currentGameObject.GetStars() <= 1.15f)
			{
				probsLight = new float[] {0.7f, 0.3f};
			}
			else
			{
				probsLight = new float[] {0.6f, 0.4f};
			}

			probsColor = new float[] {0.7f, 0.3f, 0};

			idLightProb = Mathf.RoundToInt(Choose(probsLight));
			idColorProb = Mathf.RoundToInt(Choose(probsColor));

			lightColor = Random.Range(0,2);
			if (idLightProb == 0)
			{
				lightColor = 1;
			}
			else
			{
				lightColor = 0;
			}

			int color = Random.Range(0,3);
			switch(color)
			{
			case 0:
				r = 1;
				g = 0;
				b = 0;
				break;

			case 1:
				g = 1;
				r = 0;
				b = 0;
				break;
				
			case 2:
				b = 1;
				r = 0;
				g = 0;
				break;
			}

			if((r == 1 && g == 1 && b == 0) || (r == 1 && g == 0 && b == 1) || (r == 0 && g == 1 && b == 1))
			{
				GameObject.Find("fish").GetComponent<CF_Shoot>().coeShark += 1;
			}
		}
		else if(IslandsManager.Instance.currentGameObject.GetStars() <= 2.65f)
		{
			// A non-zero coeShark means a two-channel shark came recently, so only a primary is
			// rolled.
			if(GameObject.Find("fish").GetComponent<CF_Shoot>().coeShark == 0)
			{
				r = Random.Range(0, 2);
				g = Random.Range(0, 2);
				b = Random.Range(0, 2);

				lightColor = Random.Range(0, 2);

				probsLight = new float[] {0.55f, 0.45f};

				if(IslandsManager.Instance.currentGameObject.GetStars() <= 1.75f)
				{
					probsColor = new float[] {0.6f, 0.4f, 0};
				}
				else if(IslandsManager.Instance.currentGameObject.GetStars() <= 2.1f)
				{
					probsColor = new float[] {0.55f, 0.45f, 0};
				}
				else
				{
					probsColor = new float[] {0.51f, 0.49f, 0};
				}

				idLightProb = Mathf.RoundToInt(Choose(probsLight));
				idColorProb = Mathf.RoundToInt(Choose(probsColor));
				
				lightColor = Random.Range(0,2);
				if (idLightProb == 0)
				{
					lightColor = 1;
				}
				else
				{
					lightColor = 0;
				}

				// Index 0 gives a primary and index 1 a two-channel tint, with a two-channel
				// chance of 0.4, 0.45 or 0.49 as stars rise.
				if(idColorProb == 0)
				{
					int color = Random.Range(0,3);
					switch(color)
					{
					case 0:
						r = 1;
						g = 0;
						b = 0;
						break;
						
					case 1:
						g = 1;
						r = 0;
						b = 0;
						break;
						
					case 2:
						b = 1;
						r = 0;
						g = 0;
						break;
					}
				}
				else if(idColorProb == 1)
				{
					int color = Random.Range(0,3);
					switch(color)
					{
					case 0:
						r = 1;
						g = 1;
						b = 0;
						break;
						
					case 1:
						g = 1;
						r = 0;
						b = 1;
						break;
						
					case 2:
						b = 1;
						r = 1;
						g = 0;
						break;
					}
				}

				// White or black can survive only when Choose falls through to index 2. White then
				// loses one channel and black gains one.
				if (r == 1 && g == 1 && b == 1)
				{
					int value = Random.Range(0, 3);
					switch(value)
					{
					case 0:
						r = 0;
						break;

					case 1:
						g = 0;
						break;

					case 2:
						b = 0;
						break;
					}
				}
				else if (r == 0 && g == 0 && b == 0)

				{
					int value = Random.Range(0, 3);
					switch(value)
					{
					case 0:
						r = 1;
						break;
						
					case 1:
						g = 1;
						break;
						
					case 2:
						b = 1;
						break;
					}
				}
				
				if((r == 1 && g == 1 && b == 0) || (r == 1 && g == 0 && b == 1) || (r == 0 && g == 1 && b == 1))
				{
					GameObject.Find("fish").GetComponent<CF_Shoot>().coeShark += 1;
				}
			}
			else
			{
				int rand = Random.Range(0, 3);
				switch(rand)
				{
				case 0:
					r = 1;
					g = 0;
					b = 0;
					break;
					
				case 1:
					g = 1;
					r = 0;
					b = 0;
					break;
					
				case 2:
					b = 1;
					r = 0;
					g = 0;
					break;
				}

				lightColor = Random.Range(0, 2);
			}
		}
		else
		{
			r = Random.Range(0, 2);
			g = Random.Range(0, 2);
			b = Random.Range(0, 2);

			lightColor = Random.Range(0,2);
		}

		// Dark shade turns black into red, then halves every full channel, e.g. cyan (0,1,1)
		// becomes (0,0.5,0.5); full shade only turns black into white.
		if(lightColor == 0)
		{
			if(r == 0 && b == 0 && g == 0)
			{
				r = 1;
				g = 0;
				b = 0;
			}

			if(r == 1)
			{
				r = 0.5f;
			}

			if(g == 1)
			{
				g = 0.5f;
			}

			if(b == 1)
			{
				b = 0.5f;
			}
		}
		else
		{
			if(r == 0 && b == 0 && g == 0)
			{
				r = 1;
				g = 1;
				b = 1;
			}
		}
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if(col.gameObject == GameObject.Find("fish"))
		{
			eatFish = true;
		}
	}

	/// <summary>
	/// The object is destroyed on every call, but scoring, the speedCoe change and the skeleton
	/// happen only while dead is false.
	/// </summary>
	public void DestroyShark()
	{
		movespeed = 0;

		if (dead == false)
		{
			myBody = transform.FindChild("body").gameObject;

			if(myBody.GetComponent<SpriteRenderer>())
			{
				// White, and gray (white at half shade), score max; full primaries score min;
				// two-channel tints and half-shade primaries score mid.
				if (myBody.GetComponent<SpriteRenderer>().color == Color.white || myBody.GetComponent<SpriteRenderer>().color == Color.gray)
				{
					IslandsManager.Instance.currentGameObject.ChangeScore(variables.GetComponent<CF_Variables>().maxGetScore);
				}
				else if(myBody.GetComponent<SpriteRenderer>().color == Color.blue || myBody.GetComponent<SpriteRenderer>().color == Color.red || myBody.GetComponent<SpriteRenderer>().color == Color.green)
				{
					IslandsManager.Instance.currentGameObject.ChangeScore(variables.GetComponent<CF_Variables>().minGetScore);
				}
				else
				{
					IslandsManager.Instance.currentGameObject.ChangeScore(variables.GetComponent<CF_Variables>().midGetScore);
				}

				// A smaller speedCoe raises cameraDependence / speedCoe in Update; past 5500
				// points the step is thirty times larger.
				if(variablesClass.speedCoe > 0.01f)
				{
					if(IslandsManager.Instance.currentGameObject.GetScore() < 5500)
					{
						variablesClass.speedCoe -= 0.0025f;
					}
					else
					{
						variablesClass.speedCoe -= 0.075f;
					}
				}

				dead = true;

				GameObject skeleton = Instantiate(GameObject.Find("sharkDead"), gameObject.transform.position, Quaternion.identity);
				skeleton.name = gameObject.name + "_skeleton";
				skeleton.transform.localScale = new Vector3(1,1,1);

				skeleton.GetComponent<CF_Skeleton>().destroySkeleton();

				foreach (var item in skeleton.GetComponentsInChildren<SpriteRenderer>())
				{
					item.sortingOrder = transform.Find("szczeka").GetComponent<SpriteRenderer>().sortingOrder;
				}
			}
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// Roulette pick: scales Random.value by the weight sum and walks the weights, subtracting
	/// each. For {0.7, 0.3, 0} and value 0.85, 0.85 is not below 0.7, which leaves 0.15, and 0.15
	/// is below 0.3, so the result is 1. The last index is returned when the point reaches the end,
	/// as when Random.value is exactly 1.
	/// </summary>
	private float Choose (float[] probs) {
		
		float total = 0;
		
		foreach (float elem in probs) {
			total += elem;
		}
		
		float randomPoint = Random.value * total;
		
		for (int i= 0; i < probs.Length; i++) {
			if (randomPoint < probs[i]) {
				return i;
			}
			else {
				randomPoint -= probs[i];
			}
		}
		
		return probs.Length - 1;
	}

	#endregion
}
