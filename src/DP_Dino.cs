/*
 * Colours a dinosaur yellow, green or blue and keeps DP_GameManager's counters dinosYello,
 * dinosGreen and dinosBlue in step. InitData finds the manager on the "game" object, builds the
 * palette, randomises animation speed and calls ChangeColor(1). Colours go to every SpriteRenderer
 * below this object except those named with "oko", collected into childsOfGameobject by
 * GetAllChilds. Each ChangeColor plays a scale-and-fade splash. SetNewColor followed by
 * ChangeColor(2) applies a chosen colour, and HideOrShow toggles the collected renderers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class DP_Dino : MonoBehaviour {

    private DP_GameManager gameManager;

    internal Color chooseColor, oldColor;
    /// <summary>
    /// ChangeColor compares colours by equality, so chooseColor matches only when it was set from
    /// these three fields.
    /// </summary>
    internal Color green = new Color(0.45f, 0.9f, 0.35f, 1);
    internal Color yellow = new Color(0.99f, 0.8f, 0.45f, 1);
    internal Color blue = new Color(0.4f, 0.8f, 0.9f, 1);
    private List<GameObject> childsOfGameobject = new List<GameObject>();
    private List<Color> colors = new List<Color>();

	// Use this for initialization
	void Start () 
    {

	}
    
	// Update is called once per frame
	void Update () 
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            return;
        }
	}

    internal void InitData()
    {
        gameManager = GameObject.Find("game").GetComponent<DP_GameManager>();
        colors.Clear();
        colors.Add(yellow);
        colors.Add(green);
        // Blue joins the palette once round passes 5 or when addBlue is set.
        if ((gameManager.round > 5 && !gameManager.addBlue) || gameManager.addBlue)
        {
            if (colors.Count < 3)
            {
                colors.Add(blue);
            }
        }
        
        GetComponent<Animator>().speed = Random.Range(0.4f, 0.8f);
        ChangeColor(1);
    }

    private void OnEnable()
    {
        // The splash stays hidden on enable until ChangeColor shows it.
        transform.FindChild("splash").GetComponent<SpriteRenderer>().enabled = false;
    }

    internal void SetColor(int choose)
    {
        // Mapping here is 0 green, 1 yellow, anything else blue. The new colour's counter is
        // raised and no other counter is lowered.
        GetAllChilds(gameObject);
        if(choose == 0)
        {
            foreach (var item in childsOfGameobject)
            {
                if (item.GetComponent<SpriteRenderer>() && !item.name.Contains("oko"))
                {
                    item.GetComponent<SpriteRenderer>().color = green;
                }
            }
            gameManager.dinosGreen += 1;
            chooseColor = green;
        }
        else if(choose == 1)
        {
            foreach (var item in childsOfGameobject)
            {
                if (item.GetComponent<SpriteRenderer>() && !item.name.Contains("oko"))
                {
                    item.GetComponent<SpriteRenderer>().color = yellow;
                }
            }
            gameManager.dinosYello += 1;
            chooseColor = yellow;
        }
        else
        {
            foreach (var item in childsOfGameobject)
            {
                if (item.GetComponent<SpriteRenderer>() && !item.name.Contains("oko"))
                {
                    item.GetComponent<SpriteRenderer>().color = blue;
                }
            }
            gameManager.dinosBlue += 1;
            chooseColor = blue;
        }
    }

    /*
        0 - repeat
        1 - new
    */
    internal void ChangeColor(int choose)
    {
        // Cleared first because GetAllChilds only appends to this list.
        if (childsOfGameobject.Count > 0)
        {
            childsOfGameobject.Clear();
        }

        GetAllChilds(this.gameObject);
        if ((gameManager.round > 5 && !gameManager.addBlue) || gameManager.addBlue)
        {
            if (colors.Count < 3)
            {
                colors.Add(blue);
            }
        }

        // With 1, a random palette colour is picked and counted, then the step below moves it on.
        // Picking yellow, for example, gives yellow +1, then green +1 and yellow -1, a net of one
        // green.
        if (choose == 1)
        {
            colors.Shuffle();
            chooseColor = colors[0];
            SetColorsCounters();
        }

        if (choose < 2)
        {
            // Without blue, yellow becomes green and anything else becomes yellow. With blue the
            // cycle is yellow to green to blue to yellow. The new colour's counter rises and the
            // old one falls, never below zero.
            if (!gameManager.addBlue)
            {
                if (chooseColor == yellow)
                {
                    foreach (var item in childsOfGameobject)
                    {
                        if (item.GetComponent<SpriteRenderer>() && !item.name.Contains("oko"))
                        {
                            item.GetComponent<SpriteRenderer>().color = green;
                        }
                    }
                    chooseColor = green;
                    gameManager.dinosGreen += 1;
                    if (gameManager.dinosYello > 0)
                    {
                        gameManager.dinosYello -= 1;
                    }
                }
                else
                {
                    foreach (var item in childsOfGameobject)
                    {
                        if (item.GetComponent<SpriteRenderer>() && !item.name.Contains("oko"))
                        {
                            item.GetComponent<SpriteRenderer>().color = yellow;
                        }
                    }
                    if (chooseColor == blue)
                    {
                        if (gameManager.dinosBlue > 0)
                        {
                            gameManager.dinosBlue -= 1;
                        }
                    }
                    else if (gameManager.dinosGreen > 0)
                    {
                        gameManager.dinosGreen -= 1;
                    }
                    chooseColor = yellow;
                    gameManager.dinosYello += 1;
                }
            }
            else
            {
                if (chooseColor == yellow)
                {
                    foreach (var item in childsOfGameobject)
                    {
                        if (item.GetComponent<SpriteRenderer>() && !item.name.Contains("oko"))
                        {
                            item.GetComponent<SpriteRenderer>().color = green;
                        }
                    }
                    chooseColor = green;
                    gameManager.dinosGreen += 1;
                    if (gameManager.dinosYello > 0)
                    {
                        gameManager.dinosYello -= 1;
                    }
                }
                else if (chooseColor == green)
                {
                    foreach (var item in childsOfGameobject)
                    {
                        if (item.GetComponent<SpriteRenderer>() && !item.name.Contains("oko"))
                        {
                            item.GetComponent<SpriteRenderer>().color = blue;
                        }
                    }
                    chooseColor = blue;
                    gameManager.dinosBlue += 1;
                    if (gameManager.dinosGreen > 0)
                    {
                        gameManager.dinosGreen -= 1;
                    }
                }
                else
                {
                    foreach (var item in childsOfGameobject)
                    {
                        if (item.GetComponent<SpriteRenderer>() && !item.name.Contains("oko"))
                        {
                            item.GetComponent<SpriteRenderer>().color = yellow;
                        }
                    }
                    chooseColor = yellow;
                    gameManager.dinosYello += 1;
                    if (gameManager.dinosBlue > 0)
                    {
                        gameManager.dinosBlue -= 1;
                    }
                }
            }
        }
        else
        {
            // Codes 2 and up paint the colour already set by SetNewColor, which counted it. Only
            // the old colour's counter is lowered here, and any old colour that is neither yellow
            // nor green counts as blue.
            foreach (var item in childsOfGameobject)
            {
                if (item.GetComponent<SpriteRenderer>() && !item.name.Contains("oko"))
                {
                    item.GetComponent<SpriteRenderer>().color = chooseColor;
                }
            }
            if (oldColor == yellow)
            {
                if (gameManager.dinosYello > 0)
                {
                    gameManager.dinosYello -= 1;
                }
            }
            else if (oldColor == green)
            {
                if (gameManager.dinosGreen > 0)
                {
                    gameManager.dinosGreen -= 1;
                }
            }
            else
            {
                if (gameManager.dinosBlue > 0)
                {
                    gameManager.dinosBlue -= 1;
                }
            }
        }
        // The splash resets to 0.9 scale at full alpha, then grows to 1 and fades out over 0.5
        // seconds; Restart replays the tweens from the start.
        transform.FindChild("splash").GetComponent<SpriteRenderer>().enabled = true;
        transform.FindChild("splash").transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        transform.FindChild("splash").GetComponent<SpriteRenderer>().color = new Color(transform.FindChild("splash").GetComponent<SpriteRenderer>().color.r,
            transform.FindChild("splash").GetComponent<SpriteRenderer>().color.g, transform.FindChild("splash").GetComponent<SpriteRenderer>().color.b, 1);
        transform.FindChild("splash").transform.DOScale(new Vector3(1, 1, 1), 0.5f).Restart();
        transform.FindChild("splash").GetComponent<SpriteRenderer>().DOFade(0, 0.5f).Restart();
    }

    /// <summary>
    /// Depth-first: each child's descendants are added before the child, into childsOfGameobject.
    /// The returned list stays empty, so callers use the field.
    /// </summary>
    private List<GameObject> GetAllChilds(GameObject transformForSearch)
    {
        List<GameObject> transforms = new List<GameObject>();

        foreach (Transform child in transformForSearch.transform)
        {
            GetAllChilds(child.gameObject);
            childsOfGameobject.Add(child.gameObject);
        }
        return transforms;
    }

    /// <summary>
    /// Mapping here is 0 yellow, 1 green, anything else blue, unlike SetColor. Only the new counter
    /// is raised; repainting and lowering the old count happen in ChangeColor(2).
    /// </summary>
    internal void SetNewColor(int id)
    {
        oldColor = chooseColor;

        if (id == 0)
        {
            chooseColor = yellow;
            gameManager.dinosYello += 1;
        }
        else if (id == 1)
        {
            chooseColor = green;
            gameManager.dinosGreen += 1;
        }
        else
        {
            chooseColor = blue;
            gameManager.dinosBlue += 1;
        }
    }

    internal void SetColorsCounters()
    {
        // A colour matching none of the three leaves every counter unchanged.
        if (chooseColor == blue)
        {
            gameManager.dinosBlue += 1;
        }
        else if (chooseColor == green)
        {
            gameManager.dinosGreen += 1;
        }
        else if (chooseColor == yellow)
        {
            gameManager.dinosYello += 1;
        }
    }
    
    internal void HideOrShow(int id)
    {
        // 0 hides and any other id shows, including "oko" parts. It uses the list collected by the
        // last SetColor or ChangeColor call.
        if (id == 0)
        {
            foreach (var item in childsOfGameobject)
            {
                if (item.GetComponent<SpriteRenderer>())
                {
                    item.GetComponent<SpriteRenderer>().enabled = false;
                }
            }
        }
        else
        {
            foreach (var item in childsOfGameobject)
            {
                if (item.GetComponent<SpriteRenderer>())
                {
                    item.GetComponent<SpriteRenderer>().enabled = true;
                }
            }
        }
    }
}
