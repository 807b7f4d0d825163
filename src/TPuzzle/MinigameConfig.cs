using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TPuzzle
{
	/// <summary>
	/// The puzzle's settings and round state, on the scene's "Game" object: the four pieces, the
	/// grid and the speeds of the input, the round (1 to 4, each a harder pool of shapes), the
	/// round's text and the game's sounds.
	/// </summary>
	public class MinigameConfig : MonoBehaviour {

		public static MinigameConfig Instance { get; private set; }

		public MovableElement[] Elements;
		public float GridSize = 0.5f;
		public float ShapesMoveSpeed = 1f;
		public float ShapesRotateSpeed = 1f;
		/// <summary>How fast a cleared set's pieces fly to their final places (1: in one second).</summary>
		public float FinishSetSpeed = 1f;

		public Text RoundText;
		public float RoundTextTime = 1.5f;

		public AudioClip GetSound;
		public AudioClip RotateSound;
		public AudioClip FlipSound;
		public AudioClip MoveShapeSound;
		public AudioClip OnPlaceSound;

		public const int Rounds = 4;

		/// <summary>Heard when a shape is cleared.</summary>
		public event Action OnShapeClear;

		/// <summary>The round being played; each cleared shape ends one.</summary>
		public int Round { get; private set; }

		/// <summary>Shapes may be drawn and pieces moved once the first round's text has shown.</summary>
		public bool CanRandomNextShape { get; private set; }

		/// <summary>False while the text of a new round shows.</summary>
		public bool CanShowNextShape { get; private set; }

		bool shapeCleared;

		/// <summary>True from the clear of a shape until the next one is drawn.</summary>
		public bool ShapeCleared
		{
			get { return shapeCleared; }
			set
			{
				shapeCleared = value;
				if (value && OnShapeClear != null)
					OnShapeClear();
			}
		}

		/// <summary>Rounds 1 and 2 draw easy shapes, round 3 medium ones, round 4 hard ones.</summary>
		public MinigameDifficultyEnum Difficulty
		{
			get { return Round <= 2 ? MinigameDifficultyEnum.EASY : Round == 3 ? MinigameDifficultyEnum.MEDIUM : MinigameDifficultyEnum.HARD; }
		}

		void Awake()
		{
			Instance = this;
		}

		IEnumerator Start()
		{
			yield return StartCoroutine(ShowRoundText());
			CanRandomNextShape = true;
		}

		void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}

		/// <summary>
		/// Starts the next round and shows its number for RoundTextTime; after the last round
		/// nothing shows.
		/// </summary>
		public IEnumerator ShowRoundText()
		{
			if (Round < Rounds)
			{
				CanShowNextShape = false;
				Round++;
				RoundText.text = Round.ToString();
				RoundText.gameObject.SetActive(true);
				yield return new WaitForSeconds(RoundTextTime);
				RoundText.gameObject.SetActive(false);
			}
			CanShowNextShape = true;
		}

		public void PlayGetSound() { Play(GetSound); }
		public void PlayRotateSound() { Play(RotateSound); }
		public void PlayFlipSound() { Play(FlipSound); }
		public void PlayMoveShapeSound() { Play(MoveShapeSound); }
		public void PlayOnPlaceSound() { Play(OnPlaceSound); }

		void Play(AudioClip clip)
		{
			GetComponent<AudioSource>().PlayOneShot(clip);
		}
	}
}
