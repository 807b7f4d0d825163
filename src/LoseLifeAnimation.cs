/*
 * Plays a two-part break-apart animation on UI objects each time this component is enabled. Awake
 * records the parts' starting anchored positions. OnEnable resets the parts, blend progress and
 * particles to that start, then builds one DOTween sequence whose moves, blends, rotations and
 * callbacks are each inserted at an absolute time after animationDelay. OnDisable kills the
 * sequence, so the next enable replays the animation from the reset state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LoseLifeAnimation : MonoBehaviour {
	public float animationDelay;

	[Header("Blend animation")]
	public float blendDelay;
	public float blendTime = 1.0f;

	[Header("Parts move")]
	public float moveDelay;
	public float moveTime = 1.0f;
	public float leftPartMoveDistance;
	public float rightPartMoveDistance;
	public Vector2 leftPartMoveVector = new Vector2(1.0f, 0.0f);
	public Vector2 rightPartMoveVector = new Vector2(1.0f, 0.0f);
	public Ease moveEase;
	public float moveOvershoot = 1.7f;

	[Header("Parts rotation")]
	public float rotationDelay;
	public float rotationTime;
	public float lefRotation;
	public float rightRotation;

	[Header("Particles")]
	public float particlesDelay;
	public float particlesEmissionTime;
	public float particleLifeTime;
	public ParticleSystem system;
	public GameObject particleObject;
	public GameObject particleImage;

	[Header("Sound")]
	public float soundDelay;
	public AudioSource soundToPlay;

	[Header("Heart parts")]
	public GridBlendObject leftPart;
	public GridBlendObject rightPart;

	/// <summary>
	/// Captured once in Awake, because the move tweens overwrite anchoredPosition and every replay
	/// must start from the same place.
	/// </summary>
	private Vector2 leftOriginalPos;
	private Vector2 rightOriginalPos;

	private Sequence tweenSequence;

	public void Awake() {
		leftOriginalPos = leftPart.transform.GetComponent<RectTransform>().anchoredPosition;
		rightOriginalPos = rightPart.transform.GetComponent<RectTransform>().anchoredPosition;
	}


	public void OnEnable() {
		var leftRect = leftPart.transform.GetComponent<RectTransform>();
		var rightRect = rightPart.transform.GetComponent<RectTransform>();
		leftRect.anchoredPosition = leftOriginalPos;
		rightRect.anchoredPosition = rightOriginalPos;
		leftRect.rotation = Quaternion.identity;
		rightRect.rotation = Quaternion.identity;
		// Emission stays off until the particle callback turns it on, so nothing is emitted before
		// particlesDelay.
		system.Stop(true);
		var emission = system.emission;
		emission.enabled = false;
		SetParticlesActive(false);
		leftPart.SetProgress(0.0f);
		rightPart.SetProgress(0.0f);

		tweenSequence = DOTween.Sequence();

		// Animate both parts
		AddPartAnimation(leftPart, leftOriginalPos + leftPartMoveDistance * leftPartMoveVector, lefRotation);
		AddPartAnimation(rightPart, rightOriginalPos + rightPartMoveDistance * rightPartMoveVector, rightRotation);


		// Particles
		tweenSequence.InsertCallback(animationDelay + particlesDelay, delegate {
			emission.enabled = true;
			SetParticlesActive(true);
		});

		tweenSequence.InsertCallback(animationDelay + particlesDelay + particlesEmissionTime, delegate {
			emission.enabled = false;
		});

		// Emission stops at particlesEmissionTime, but the objects stay visible until
		// particleLifeTime, so already-emitted particles can finish if the lifetime is longer.
		tweenSequence.InsertCallback(animationDelay + particlesDelay + particleLifeTime, delegate {
			SetParticlesActive(false);
		});


		// Checked only when the sequence is built, so changing the setting mid-animation has no
		// effect until the next enable.
		if (PlayerManager.Instance.ShouldPlaySounds) {
			tweenSequence.InsertCallback(animationDelay + soundDelay, soundToPlay.Play);
		}
	}

	private void SetParticlesActive(bool active) {
		particleObject.SetActive(active);
		particleImage.SetActive(active);
	}

	private void AddPartAnimation(GridBlendObject part, Vector2 targetPostion, float rotation) {
		tweenSequence.Insert(animationDelay + moveDelay, DOTween.To(
			() => part.transform.GetComponent<RectTransform>().anchoredPosition,
			value => part.transform.GetComponent<RectTransform>().anchoredPosition = value,
			targetPostion, moveTime).
			SetEase(moveEase, moveOvershoot));

		tweenSequence.Insert(animationDelay + blendDelay, DOTween.To(() => part.GetProgress(), progress =>
			part.SetProgress(progress), 1.0f, blendTime));

		// Z is an absolute angle in degrees; RotateMode.Fast turns by the shortest path.
		tweenSequence.Insert(animationDelay + rotationDelay, part.transform.DORotate(new Vector3(0.0f, 0.0f, rotation), rotationTime, RotateMode.Fast).SetEase(Ease.InQuart));
	}

	public void OnDisable() {
		if (tweenSequence != null) {
			// Killing the sequence also drops pending callbacks, so particles and sound never fire
			// after disable.
			tweenSequence.Kill();
			tweenSequence = null;
		}
	}
}
