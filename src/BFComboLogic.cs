/*
 * Scores points with a combo multiplier that decays over time. Each AddPoints call that raises the
 * multiplier increments comboCount and refills a timer. Update drains that timer faster as the
 * multiplier grows, resets the count once the timer is empty, and mirrors the timer and multiplier
 * in the UI. Instance is set in Awake for other scripts.
 */
using UnityEngine;
using UnityEngine.UI;

public class BFComboLogic : MonoBehaviour
{
	public static BFComboLogic Instance { get; private set; }

	public float comboTimeLimit = 5.0f;
	float comboTimeLeft=0;
	int comboCount=0;

	public Image comboDisplay;

	public Text multiplierDisplay;

	public bool sayCombo;

	public float currentMultiplier
	{
		get
		{
			// A count of 0 gives 1.0, 1 gives 2.0, and 4 gives 3.0.
			return 1.0f + Mathf.Sqrt(comboCount);
		}
	}
	// Use this for initialization
	void Start ()
	{
		comboCount = 0;
		comboTimeLeft = 0;
		comboDisplay.fillAmount = comboTimeLeft / comboTimeLimit;
		comboDisplay.transform.parent.gameObject.SetActive (comboTimeLeft > 0);
	}

	void Awake()
	{
		Instance = this;
	}

	// Update is called once per frame
	void Update ()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning)
		{
			if (comboTimeLeft > 0)
			{
				// At multiplier 3, the 5 second limit runs out in about 1.7 seconds.
				comboTimeLeft -= Time.deltaTime * currentMultiplier;
			}
			else
			{
				comboCount = 0;
			}

			multiplierDisplay.text = "x" + currentMultiplier.ToString("F1");
			
			comboDisplay.fillAmount = comboTimeLeft / comboTimeLimit;
			comboDisplay.transform.parent.gameObject.SetActive (comboTimeLeft > 0);
		}
	}

	public void AddPoints(int points, Vector3 pos, bool increaseMultiplier = true)
	{
		// The multiplier from before this hit applies. For example, 10 points at count 1 give 20,
		// and then the count becomes 2.
		points = Mathf.FloorToInt(currentMultiplier * points);
		if (increaseMultiplier)
		{
			comboCount++;
			comboTimeLeft = comboTimeLimit;
		}

		IslandsManager.Instance.currentGameObject.ChangeScore(points);

		if (sayCombo && comboCount > 1)
		{
			string comboTranslation = TranslationManager.Instance.GetTranslation("zuma", "combo");
			IslandsManager.Instance.currentGameObject.ShowText(comboTranslation + "\n" + points, pos, 1f, Color.white, new Vector3(0.5f, 0.5f, 1f), Minigame.TextAnimType.Scale, Minigame.TextAnimType.Fade, null);
		}
		else
			IslandsManager.Instance.currentGameObject.ShowText(points + "", pos, 1f, Color.white, new Vector3(0.5f, 0.5f, 1f), Minigame.TextAnimType.Scale, Minigame.TextAnimType.Fade, null);
	}

	public void ResetCombo()
	{
		Start ();
	}
};
