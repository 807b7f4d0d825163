using UnityEngine;

public class LJ_Eskimo : MonoBehaviour {

    //tutaj ponizsze rzeczy odnosnie animacji przeskakiwania w lewo, w prawo
    // i pokaziwania sie kolorowych narciarzy

  internal Vector2 posLeft, posRight;
    internal float colorTime;
    internal bool block;

    internal float timeClickLast;
    internal float clickTiming;

    // Update is called once per frame
    void Update ()
    {
        if (!IslandsManager.Instance.currentGameObject.isRunning)
        {
            return;
        }
        // pierwsze ify w zasadzie pilnuja zeby nie bylo tu dziadostwa
        //czyli okreslaja czy dotykles siebie, czy kolejny klocek na ciebie nie spadl itd 
        //no i okreslaja w ktora strone przeskoczyc
        if (Input.GetMouseButtonDown(0) && !GetComponent<Animation>().isPlaying)
        {
            // Only taps in roughly the lower two thirds of the view count: the limit is the camera
            // centre plus two thirds of orthographicSize.
            if (Camera.main.ScreenToWorldPoint(Input.mousePosition).y <= Camera.main.transform.position.y + (Camera.main.orthographicSize*2f)/3f
                && !block)
            {
                // While eskimos4 is shown, taps are ignored until the colour timer below restores
                // the normal sprites.
                if (!GameObject.Find("eskimos4").GetComponent<SpriteRenderer>().enabled)
                {
                    // to zbiera dane na temat kazdego kliknienia i je elegancko liczy
                    if (timeClickLast == 0)
                    {
                        timeClickLast = Time.time;
                    }
                    else
                    {
                        clickTiming = Time.time - timeClickLast;
                        timeClickLast = Time.time;
                    }
                    // tutaj jest e ogolem wybor stron w ktore gracz skoczyl
                    if (Camera.main.ScreenToWorldPoint(Input.mousePosition).x >= Camera.main.transform.position.x)
                    {
                        this.transform.position = posRight;
                        this.transform.localScale = new Vector2(-1, 1); //tu odzwierciedla sie obrot na odpowiednia strone
                        this.GetComponent<AudioSource>().Play(); // tu odpala sie dzwiek przeskoku
                    }
                    else
                    {
                        this.transform.position = posLeft;
                        this.transform.localScale = new Vector2(1, 1);
                        this.transform.FindChild("eskimos1").GetComponent<AudioSource>().Play();
                    }
                    // to odpalanie gry 
                    if (!GameObject.Find("game").GetComponent<LJ_GameMechanism>().startGame)
                    {
                        GameObject.Find("game").GetComponent<LJ_GameMechanism>().startGame = true;
                    }
                    this.GetComponent<Animation>().Play();
                    this.transform.parent.gameObject.GetComponent<LJ_GameMechanism>().ChangeTotems();
                }
            }
        }
        // A red channel below 1 marks a tinted state; once colorTime runs out every child sprite
        // goes back to white and the stars are hidden.
        if (this.transform.Find("eskimos1").GetComponent<SpriteRenderer>().color.r < 1)
        {
            colorTime -= Time.deltaTime;
            if (colorTime <= 0)
            {
                foreach (SpriteRenderer sprite in GameObject.Find("eskimos").GetComponentsInChildren<SpriteRenderer>())
                {
                    sprite.color = Color.white;
                }
                GameObject.Find("eskimos").GetComponent<Animation>().enabled = true;
                GameObject.Find("eskimos1").GetComponent<SpriteRenderer>().enabled = true;
                GameObject.Find("eskimos4").GetComponent<SpriteRenderer>().enabled = false;
                foreach (SpriteRenderer star in GameObject.Find("gwiazdy").GetComponentsInChildren<SpriteRenderer>())
                {
                    star.enabled = false;
                }
                GameObject.Find("gwiazdy").GetComponent<Animation>().Stop();
                block = false;
            }
        }
    }
    //odpowiednie inicjalizacje duperelli
    internal void InitData()
    {
        colorTime = 0;
        block = false;
        GetComponent<Animation>().Stop();
        // Both side positions sit at 1/1.75 of the half-width from the camera centre and 1/2.5 of
        // orthographicSize below it.
        posLeft = new Vector2(Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect / 1.75f,
                                Camera.main.transform.position.y -  Camera.main.orthographicSize / 2.5f);
        this.transform.position = posLeft;
        posRight = new Vector2(Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect / 1.75f,
                                Camera.main.transform.position.y -  Camera.main.orthographicSize / 2.5f);
        // The character ends on posLeft, so every round starts on the left side.
        this.transform.position = posRight;
        this.transform.position = posLeft;

        timeClickLast = 0;
        clickTiming = 0;

    }
}
