/*
 * Recolors the fish: SetColor(1..3) puts a value into one channel of the current tint, adjusts it
 * by the shared lightColor and starts a fade. Update runs the fade until the body reaches the new
 * color, then calls SetColor(4) to snap every sprite. ResizeButtons enlarges the matching red,
 * green or blue button meanwhile. ResetColor restores the white starting look and must run first,
 * because it finds the buttons object. The fade and ResizeButtons share t, so t advances faster
 * when both run in one frame.
 */
using UnityEngine;

public class CF_SetColor : MonoBehaviour 
{
	public float r;
	public float g;
	public float b;
	public bool colorFish;

	public Sprite cialo;
	public Sprite ogon;
	public Sprite pletwa1;
	public Sprite pletwa2;
	public Sprite pletwa3;
	public Sprite szczeka;
	public Sprite szczeka_srodek;
	
	public Sprite cialoColor;
	public Sprite ogonColor;
	public Sprite pletwa1Color;
	public Sprite pletwa2Color;
	public Sprite pletwa3Color;
	public Sprite szczekaColor;
	public Sprite szczeka_srodekColor;

	/// <summary>
	/// Last id given to SetColor; ResizeButtons uses it to choose which button to enlarge.
	/// </summary>
	private int idCol;
	private Color newColor;
	private GameObject variables;

	private float color;
	private float lightColor;

	/// <summary>
	/// The fade adds deltaTime/2 per frame and ResizeButtons adds deltaTime/0.1; each resets t to 0
	/// when it finishes.
	/// </summary>
	private float t;
	private bool resizeButtons;
	/// <summary>
	/// True until the first SetColor after a reset, so a white fish counts as black and the first
	/// change gives a pure channel.
	/// </summary>
	private bool start;

	private Vector3 startScaleR;
	private Vector3 startScaleG;
	private Vector3 startScaleB;

	void Start () 
	{
		start = true;
		ResetColor();
	}

	void Update () 
	{
		if(colorFish == true)
		{
			// Lerps from the current color rather than the original, so with t reaching 1 after
			// two seconds the tint closes in faster than linear.
			Color startColor = gameObject.GetComponent<SpriteRenderer>().color;

			if(t > 1)
			{
				t = 1;
			}
			
			gameObject.GetComponent<SpriteRenderer>().color = Color.Lerp(startColor, newColor, t);
			
			foreach (var item in GetComponentsInChildren<SpriteRenderer>())
			{
				item.color = Color.Lerp(item.color, newColor, t);
			}
			
			t += Time.deltaTime/2;
			
			// Eyes and droplet go back to white after the child loop tinted them.
			transform.Find("oczy1").GetComponent<SpriteRenderer>().color = Color.white;
			transform.Find("oczy2").GetComponent<SpriteRenderer>().color = Color.white;
			transform.Find("droplet").GetComponent<SpriteRenderer>().color = Color.white;
			
			// SetColor(4) with colorFish true takes the final branch, which snaps all sprites and
			// ends the fade.
			if(gameObject.GetComponent<SpriteRenderer>().color == newColor)
			{
				t = 0;
				SetColor(4);
			}

			if(colorFish == true && variables.GetComponent<AudioSource>().isPlaying == false)
			{
				variables.GetComponent<AudioSource>().Play();
			}
		}

		if(resizeButtons == true)
		{
			ResizeButtons();
		}
	}

	public void SetColor(int idColor)
	{
		idCol = idColor;
		
		if(colorFish == false)
		{
			// A new color is taken only while the shot child's x scale is zero or less.
			if(transform.Find("shot").localScale.x <= 0)
			{
				if(start == true && gameObject.GetComponent<SpriteRenderer>().color == Color.white)
				{
					r = 0;
					g = 0;
					b = 0;
					start = false;
				}
				else
				{
					r = GetComponent<SpriteRenderer>().color.r;
					g = GetComponent<SpriteRenderer>().color.g;
					b = GetComponent<SpriteRenderer>().color.b;
				}
				
				color = variables.GetComponent<CF_Variables>().color;
				lightColor = variables.GetComponent<CF_Variables>().lightColor;

				// Example: current (0.5,0,0), id 2, color 1 and lightColor -1 give (0.5,1,0) with
				// no shade step; other ids change no channel.
				switch (idColor)
				{
				case 1:
					r = color;
					
					resizeButtons = true;
					
					if(lightColor != -1)
					{
						r += lightColor;
					}
					break;
				case 2:
					g = color;
					
					resizeButtons = true;
					
					if(lightColor != -1)
					{
						g += lightColor;
					}
					break;
					
				case 3:
					b = color;
					
					resizeButtons = true;
					
					if(lightColor != -1)
					{
						b += lightColor;
					}
					break;
				}
				
				startScaleR = variables.transform.Find("red").transform.localScale;
				startScaleG = variables.transform.Find("green").transform.localScale;
				startScaleB = variables.transform.Find("blue").transform.localScale;

				// lightColor 0 lifts channels at 0.5 to full; any other value except -1 drops full
				// channels to 0.5, and negatives clamp to 0.
				if(lightColor != -1)
				{
					if(lightColor == 0)
					{
						if(r == 0.5f)
						{
							r += 0.5f;
						}
						if(g == 0.5f)
						{
							g += 0.5f;
						}
						if(b == 0.5f)
						{
							b += 0.5f;
						}
					}
					else
					{
						if(r == 1)
						{
							r -= 0.5f;
						}
						if(g == 1)
						{
							g -= 0.5f;
						}
						if(b == 1)
						{
							b -= 0.5f;
						}
					}
				
					if(r < 0)
					{
						r = 0;
					}
					if(g < 0)
					{
						g = 0;
					}
					if(b < 0)
					{
						b = 0;
					}
				}

				newColor = new Vector4(r, g, b, 1);
				
				// A black result starts no fade.
				if(newColor == Color.black)
				{
					colorFish = false;
				}
				else
				{
					// Swaps in the plain sprite set before fading; ResetColor puts the *Color set
					// back.
					if(gameObject.GetComponent<SpriteRenderer>().color != newColor)
					{
						gameObject.GetComponent<SpriteRenderer>().sprite = cialo;

						transform.Find("ogon").GetComponent<SpriteRenderer>().sprite = ogon;

						transform.Find("pletwa1").GetComponent<SpriteRenderer>().sprite = pletwa1;
						transform.Find("pletwa2").GetComponent<SpriteRenderer>().sprite = pletwa2;
						transform.Find("pletwa3").GetComponent<SpriteRenderer>().sprite = pletwa3;

						transform.Find("szczeka").GetComponent<SpriteRenderer>().sprite = szczeka;
						transform.Find("szczeka").transform.Find("szczeka_srodek").GetComponent<SpriteRenderer>().sprite = szczeka_srodek;

						colorFish = true;
						
						GameObject.Find("buttons").GetComponent<AudioSource>().Play();
					}
				}
			}
			else if(colorFish == true)
			{
				gameObject.GetComponent<SpriteRenderer>().color = newColor;
				
				foreach (var item in GetComponentsInChildren<SpriteRenderer>())
				{
					item.color = newColor;
				}
				
				transform.Find("oczy1").GetComponent<SpriteRenderer>().color = Color.white;
				transform.Find("oczy2").GetComponent<SpriteRenderer>().color = Color.white;
				transform.Find("droplet").GetComponent<SpriteRenderer>().color = Color.white;
				
				colorFish = false;
			}
		}
		else
		{
			// Mid-fade calls, including SetColor(4) from Update, jump straight to newColor and end
			// the fade.
			gameObject.GetComponent<SpriteRenderer>().color = newColor;
			
			foreach (var item in GetComponentsInChildren<SpriteRenderer>())
			{
				item.color = newColor;
			}
			
			transform.Find("oczy1").GetComponent<SpriteRenderer>().color = Color.white;
			transform.Find("oczy2").GetComponent<SpriteRenderer>().color = Color.white;
			transform.Find("droplet").GetComponent<SpriteRenderer>().color = Color.white;
			
			colorFish = false;
		}
	}

	/// <summary>
	/// Enables every fish sprite except powieki and droplet, tints all except oczy white, and
	/// clears the shared lightColor.
	/// </summary>
	public void ResetColor()
	{
		gameObject.GetComponent<SpriteRenderer>().sprite = cialoColor;

		transform.Find("ogon").GetComponent<SpriteRenderer>().sprite = ogonColor;
		
		transform.Find("pletwa1").GetComponent<SpriteRenderer>().sprite = pletwa1Color;
		transform.Find("pletwa2").GetComponent<SpriteRenderer>().sprite = pletwa2Color;
		transform.Find("pletwa3").GetComponent<SpriteRenderer>().sprite = pletwa3Color;
		
		transform.Find("szczeka").GetComponent<SpriteRenderer>().sprite = szczekaColor;
		transform.Find("szczeka").transform.Find("szczeka_srodek").GetComponent<SpriteRenderer>().sprite = szczeka_srodekColor;

		variables = GameObject.Find("buttons");

		colorFish = false;
		resizeButtons = false;
		start = true;
		lightColor = 0;
		t = 0;

		foreach (var item in GameObject.Find("fish").GetComponentsInChildren<SpriteRenderer>())
		{
			if(item.gameObject.name.Contains("powieki") == false && item.gameObject.name.Contains("droplet") == false)
			{
				item.enabled = true;
			}

			if(item.gameObject.name.Contains("oczy") == false)
			{
				item.color = Color.white;
			}
		}

		GameObject.Find("fish").GetComponent<SpriteRenderer>().color = Color.white;

		GameObject.Find("buttons").GetComponent<CF_Variables>().lightColor = 0;

		r = 1;
		g = 1;
		b = 1;
	}

	/// <summary>
	/// Scales the buttons from the scales saved in SetColor, the chosen one to 0.83 and the others
	/// to 0.8, over about 0.1 s, then clears the flag.
	/// </summary>
	private void ResizeButtons()
	{
		if(t > 1)
		{
			t = 1;
		}

		if (idCol == 1)
		{
			variables.transform.Find("red").transform.localScale = Vector3.Lerp(startScaleR, new Vector3(.83f, .83f, .83f), t);
			variables.transform.Find("green").transform.localScale = Vector3.Lerp(startScaleG, new Vector3(.8f, .8f, .8f), t);
			variables.transform.Find("blue").transform.localScale = Vector3.Lerp(startScaleB, new Vector3(.8f, .8f, .8f), t);
		}
		else if (idCol == 2)
		{
			variables.transform.Find("red").transform.localScale = Vector3.Lerp(startScaleR, new Vector3(.8f, .8f, .8f), t);
			variables.transform.Find("green").transform.localScale = Vector3.Lerp(startScaleG, new Vector3(.83f, .83f, .83f), t);
			variables.transform.Find("blue").transform.localScale = Vector3.Lerp(startScaleB, new Vector3(.8f, .8f, .8f), t);
		}
		else if (idCol == 3)
		{
			variables.transform.Find("red").transform.localScale = Vector3.Lerp(startScaleR, new Vector3(.8f, .8f, .8f), t);
			variables.transform.Find("green").transform.localScale = Vector3.Lerp(startScaleG, new Vector3(.8f, .8f, .8f), t);
			variables.transform.Find("blue").transform.localScale = Vector3.Lerp(startScaleB, new Vector3(.83f, .83f, .83f), t);
		}

		t += Time.deltaTime/.1f;
		
		if(t >= 1)
		{
			t = 0;
			resizeButtons = false;
		}
	}
}
