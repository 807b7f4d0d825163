using UnityEngine;
using DG.Tweening;

/// <summary>
/// One star of the constellation being played. While the sequence is shown, each star lights up in
/// turn (spr2, its sound), closes the line from the star before and opens one to the next, then
/// sets the next star's time to show; the last one hands the taps to the player. The first star
/// starts the show once the manager's timeToShowStars has run out.
/// </summary>
public class RS_Star : MonoBehaviour
{
	public int id;
	public Sprite spr1, spr2;
	public bool showMe, showLine;
	/// <summary>
	/// Counts down to this star's turn in the show; -10000 means idle, as the manager's timers.
	/// </summary>
	public float timeToShowNextStar = -10000f;

	RS_GameManager game;

	void Awake()
	{
		game = GameObject.Find("game_root").GetComponent<RS_GameManager>();
	}

	internal void InitData()
	{
		showMe = false;
		showLine = false;
		timeToShowNextStar = -10000f;
		GetComponent<SpriteRenderer>().sprite = spr1;
		GetComponent<Collider2D>().enabled = true;
	}

	/// <summary>
	/// Queues this star to light up showNextStar seconds from now.
	/// </summary>
	internal void SetTimeToShow()
	{
		timeToShowNextStar = game.showNextStar;
	}

	void Update()
	{
		if (!IslandsManager.Instance.currentGameObject.isRunning)
		{
			return;
		}
		// The first star starts the show once the wait after SetConstellate is over, and parks the
		// manager's timer so the show starts only once.
		if (id == 1 && game.timeToShowStars <= 0f && game.timeToShowStars > -10000f)
		{
			game.timeToShowStars = -10000f;
			SetTimeToShow();
		}

		if (timeToShowNextStar > 0f)
		{
			timeToShowNextStar -= Time.deltaTime;
		}
		else if (timeToShowNextStar > -10000f)
		{
			timeToShowNextStar = -10000f;
			Show();
		}
	}

	void Show()
	{
		showMe = true;
		GetComponent<SpriteRenderer>().sprite = spr2;
		transform.DOScale(new Vector3(1.4f, 1.4f, 1.4f), game.showNextStar / 2f).SetLoops(2, LoopType.Yoyo);
		GetComponent<AudioSource>().clip = game.starClips[(id - 1) % game.starClips.Count];
		GetComponent<AudioSource>().Play();

		// The first star starts a new chain of lines; each later one closes the open line at itself.
		if (id == 1 || game.pointers.Count == 0)
		{
			foreach (GameObject p in game.pointers)
			{
				p.SetActive(false);
			}
			game.pointers.Clear();
		}
		else
		{
			LineRenderer last = game.pointers[game.pointers.Count - 1].GetComponent<LineRenderer>();
			last.SetVertexCount(2);
			last.SetPosition(1, transform.position);
			game.stars[id - 2].GetComponent<RS_Star>().showLine = false;
		}

		// Every star opens a line, the last one too, so a full show leaves one line a star.
		GameObject line = game.pointerPref.Spawn();
		LineRenderer lineRenderer = line.GetComponent<LineRenderer>();
		lineRenderer.SetVertexCount(2);
		lineRenderer.SetWidth(4f, 4f);
		lineRenderer.SetColors(Color.white, Color.white);
		lineRenderer.SetPosition(0, transform.position);
		lineRenderer.SetPosition(1, transform.position);
		line.transform.position = transform.position;
		game.pointers.Add(line);
		showLine = true;

		if (id < game.stars.Count)
		{
			game.stars[id].GetComponent<RS_Star>().SetTimeToShow();
		}
		else
		{
			// The whole sequence has been shown: the player repeats it.
			game.showStars = false;
			game.waitForTap = true;
		}
	}
}
