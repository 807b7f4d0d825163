/*
 * Schedules idle animations on map objects, grouped by animation type. Each MapAnimationData keeps
 * the animators of one type, a flag value per animator and a cap on simultaneous plays, and fills
 * PlayingInstance records drawn from a pooled array. Every frame Update counts down each live
 * record's delay and plays its clip when the delay runs out. When the clip reaches its end, Update
 * stops it and chains the next animation of that type into the same record, then fills free
 * records until every type declines. Visibility flags are refreshed every five seconds, and an
 * animator is picked only while it is neither playing nor flagged invisible.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Animation manager for the map.
/// </summary>
public class MapAnimationManager : MonoBehaviour
{

	/// <summary>
	/// Settings and bookkeeping for one animation type. Entries from AnimationConfig supply the
	/// settings; a type with no entry gets the field defaults, which allow one animation at a time
	/// with a 2 to 4 second delay.
	/// </summary>
	[Serializable]
	public class MapAnimationData
	{
		public MapAnimationType Type;
		public int MaxSimultaneousAnimation = 1;
		public float MaxDelayBetweenAnimations = 4;
		public float MinDelayBetweenAnimations = 2;

		internal float NextAnimationDelay;

		/// <summary>
		/// Cursor into mAnimations. It only moves forward until it runs off the end and Reset
		/// rewinds it, so each animator is offered at most once per pass over the list.
		/// </summary>
		private int mAnimationPlayed;
		private int mCurrentlyPlaying;

		/// <summary>
		/// An animator is picked only when its value is exactly ReadyToPlay (0), so Playing (1),
		/// Invisible (2) or both (3) all block it.
		/// </summary>
		private readonly Dictionary<Animator, AnimationState> mStates = new Dictionary<Animator, AnimationState>();
		private readonly List<Animator> mAnimations = new List<Animator>();

		[Flags]
		public enum AnimationState
		{
			ReadyToPlay = 0,
			Playing = 1 << 0,
			Invisible = 1 << 1
		}

		/// <summary>
		/// Ends the animation of given animator.
		/// </summary>
		internal void EndAnimation(PlayingInstance state)
		{
			// Clears only the Playing bit and leaves Invisible as the last visibility check set
			// it. Marking the record dead frees its slot for GetFreePlaingInstance.
			mStates[state.Animator] &= ~AnimationState.Playing;
			mCurrentlyPlaying -= 1;
			state.isDead = true;
		}

		/// <summary>
		/// Plays the animation.
		/// </summary>
		internal bool PlayAnimation(PlayingInstance state)
		{
			// The record is marked dead first, so every false return leaves its slot free for
			// reuse.
			state.isDead = true;
			if (IsReadyToPlay())
			{
				do
				{
					// Running off the end of the list ends this attempt with false after Reset
					// rewinds the cursor and calls Shuffle. The next call starts a new pass.
					if (mAnimationPlayed >= mAnimations.Count)
					{
						Reset();
						return false;
					}
					state.Animator = mAnimations[mAnimationPlayed];
					mAnimationPlayed += 1;
				} while (mStates[state.Animator] != AnimationState.ReadyToPlay);

				var anim = state.Animator.GetComponent<MapAnimation>();
				var clip = anim.GetRandomClip(0);

				if (clip == null)
				{
					Debug.LogWarning(string.Format("MapAnimationManager: Could not find valid state for play in {0}!", state.Animator.gameObject.name));
					return false;
				}

				state.Name = clip.name;

				mStates[state.Animator] |= AnimationState.Playing;
				mCurrentlyPlaying += 1;

				state.Type = Type;
				// Random.Range on floats includes both ends, so with the default settings the
				// delay falls between 2 and 4 seconds.
				state.DelayBeforeStart = Random.Range(MinDelayBetweenAnimations, MaxDelayBetweenAnimations);
				state.isDead = false;
				state.waitingForStart = true;

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Returns a value indicating whether this instance is ready this instance to play animation.
		/// </summary>
		/// <returns>
		///   <c>true</c> if new animation can be played at the moment; otherwise, <c>false</c>.
		/// </returns>
		public bool IsReadyToPlay()
		{
			// Returns false once the cap is reached or when the type has no animators.
			return mCurrentlyPlaying < MaxSimultaneousAnimation && mAnimations.Count > 0;
		}

		// Ready for shuffle
		private void Reset() { mAnimationPlayed = 0; mAnimations.Shuffle(); }

		internal bool AddAnimation(Animator animator)
		{
			if (!mStates.ContainsKey(animator))
			{
				mAnimations.Add(animator);
				// A new animator starts as Invisible. It becomes eligible only after a visibility
				// check clears the flag, which can take up to five seconds.
				mStates[animator] = AnimationState.Invisible;
				return true;
			}
			return false;
		}

		internal void RemoveAnimation(Animator animator)
		{
			AnimationState state;
			if (mStates.TryGetValue(animator, out state))
			{
				// A playing animator still counts toward the cap, so the count is lowered here.
				// RemoveMapAnimation ends such plays before calling this, so it does not reach
				// this branch.
				if ((state & AnimationState.Playing) != 0)
				{
					Debug.LogWarning("Removing currently playing animation! You should probably use RemoveMapAnimation from MapAnimationManager instead this function.");
					mCurrentlyPlaying -= 1;
				}
				mStates.Remove(animator);
			}
			mAnimations.RemoveAll(anim => anim == animator);
		}

		/// <summary>
		/// Checks visibility of animations in this type.
		/// </summary>
		internal void VisibiltyCheck()
		{
			// Bottom-left and top-right corners of the main camera's view in world space. They are
			// computed once and shared by all animators of this type.
			Vector3 p1 = Camera.main.ViewportToWorldPoint(Vector3.zero);
			Vector3 p2 = Camera.main.ViewportToWorldPoint(Vector3.one);

			foreach (var animator in mAnimations)
			{
				UpdateAnimationVisibilty(animator, ref p1, ref p2);
			}
		}

		private void UpdateAnimationVisibilty(Animator animator, ref Vector3 p1, ref Vector3 p2)
		{
			var anim = animator.gameObject.GetComponent<MapAnimation>();
			var behaviour = anim.GetShownBehaviour();

			switch (behaviour)
			{
				case ShownBehaviour.Visible:
					mStates[animator] &= ~AnimationState.Invisible;
					break;
				case ShownBehaviour.InCamera:
					// Only the vertical span is tested: the animator counts as in view when its y
					// lies strictly between the two corners.
					if (animator.transform.position.y > p1.y && animator.transform.position.y < p2.y)
						mStates[animator] &= ~AnimationState.Invisible;
					else
						mStates[animator] |= AnimationState.Invisible;
					break;
				// Any other ShownBehaviour keeps the animator flagged invisible, so it is never
				// picked.
				default:
					mStates[animator] |= AnimationState.Invisible;
					break;
			}
		}

		/// <summary>
		/// Updates the animation visibilty.
		/// </summary>
		private void UpdateAnimationVisibilty(Animator animator)
		{
			Vector3 p1 = Camera.main.ViewportToWorldPoint(Vector3.zero);
			Vector3 p2 = Camera.main.ViewportToWorldPoint(Vector3.one);
			UpdateAnimationVisibilty(animator, ref p1, ref p2);
		}
	}

	/// <summary>
	/// One pooled play. While waitingForStart it counts down DelayBeforeStart; after that it runs
	/// until its clip ends. isDead marks the slot as free.
	/// </summary>
	internal class PlayingInstance
	{
		public MapAnimationType Type;
		public string Name;
		public Animator Animator;
		public float DelayBeforeStart;
		public bool waitingForStart;
		public bool isDead = true;
	}

    /// <summary>
    /// Map animations config.
    /// </summary>
    public MapAnimationData[] AnimationConfig = new MapAnimationData[0];

    /// <summary>
    /// Active data keyed by type, filled as AddMapAnimation meets each new type.
    /// </summary>
    private readonly Dictionary<MapAnimationType, MapAnimationData> mAnimations = new Dictionary<MapAnimationType, MapAnimationData>();

	private PlayingInstance[] mPlayingList = new PlayingInstance[10];
	/// <summary>
	/// Returns the first null or dead slot without marking it live. When all slots are live the
	/// array doubles; for example, with 10 live slots it grows to 20 and slot 10 is returned.
	/// </summary>
	private PlayingInstance GetFreePlaingInstance()
	{
		int i = 0;
		for (; i < mPlayingList.Length; i++)
		{
			if (mPlayingList[i] == null)
			{
				mPlayingList[i] = new PlayingInstance();
				return mPlayingList[i];
			}
			else if (mPlayingList[i].isDead)
				return mPlayingList[i];
		}

		Array.Resize(ref mPlayingList, mPlayingList.Length * 2);
		mPlayingList[i] = new PlayingInstance();
		return mPlayingList[i];
	}

    /// <summary>
    /// Starts above the five-second threshold so the first Update runs a visibility check at once.
    /// </summary>
    private float mTime = 50;

	void Update()
	{
		mTime += Time.deltaTime;

		foreach (var state in mPlayingList)
		{
			if (state == null || state.isDead)
				continue;

			state.DelayBeforeStart -= Time.deltaTime;
			if (state.DelayBeforeStart <= 0)
			{
				// Once its delay runs out, a record plays its clip. On later frames the delay is
				// already negative, so the record is checked for completion instead.
				if (state.waitingForStart)
				{
					var mapAnimation = state.Animator.gameObject.GetComponent<MapAnimation>();
					mapAnimation.Play(state.Name);
					state.waitingForStart = false;
				}
				else if (!state.Animator.IsInTransition(0))
				{
					// Completion is checked only outside transitions on layer 0. A normalizedTime
					// of 1 or more means the current state has played through at least once.
					if (state.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
					{
						var mapAnimation = state.Animator.gameObject.GetComponent<MapAnimation>();
						mapAnimation.Stop(state.Name);

						// Reuses the same record: the next animation of this type is scheduled
						// into it, or it stays dead if none is ready.
						EndMapAnimation(state, forced: true, playNew: true);
					}
				}
			}
		}

		foreach (var pair in mAnimations)
		{
			// Each success occupies the slot it was given, so the next call gets another slot. The
			// loop ends at the first refusal, such as the cap being reached or a pass over the
			// list finishing.
			while (pair.Value.PlayAnimation(GetFreePlaingInstance())) { }
		}

		if (mTime >= 5)
		{
			mTime = 0;
			foreach (var pair in mAnimations)
			{
				pair.Value.VisibiltyCheck();
			}
		}
	}

	/// <summary>
	/// Ends the animation.
	/// </summary>
	/// <param name="playState">Play state.</param>
	/// <param name="forced">If set to <c>true</c> animation played is first sopped.</param>
	/// <param name="playNew">If set to <c>true</c> attempts to play new animation.</param>
	private void EndMapAnimation(PlayingInstance playState, bool forced, bool playNew)
	{
		if (forced)
		{
			playState.Animator.StopPlayback();
		}

		mAnimations[playState.Type].EndAnimation(playState);

		if (playNew)
		{
			mAnimations[playState.Type].PlayAnimation(playState);
		}
	}

    /// <summary>
    /// Adds the map animation to the animator manager.
    /// </summary>
    public void AddMapAnimation(MapAnimation mapAnimation)
    {
        MapAnimationData animation;
        if (!mAnimations.TryGetValue(mapAnimation.AnimationType, out animation))
        {
            // The entry from AnimationConfig is used directly, so its runtime counters live on
            // that inspector object.
            animation = FindConfigOfType(mapAnimation.AnimationType) ?? new MapAnimationData { Type = mapAnimation.AnimationType };

			mAnimations[mapAnimation.AnimationType] = animation;
        }

        var animator = mapAnimation.GetComponent<Animator>();
        // An animator that is already registered is ignored.
        animation.AddAnimation(animator);
    }

    /// <summary>
    /// Returns map animation data with specific type.
    /// </summary>
    private MapAnimationData FindConfigOfType(MapAnimationType type)
    {
        foreach (var val in AnimationConfig)
        {
            if (val.Type == type)
                return val;
        }

        return null;
    }

	/// <summary>
	/// Returns map animation state that is current playing.
	/// </summary>
	private PlayingInstance FindPlayingState(Animator animator)
    {
		foreach (var val in mPlayingList)
		{
			if (val != null && val.Animator == animator)
				return val;
		}

        return null;
    }

    /// <summary>
    /// Removes the map animation.
    /// </summary>
    public void RemoveMapAnimation(MapAnimation mapAnimation)
    {
        MapAnimationData animation;
        if (mAnimations.TryGetValue(mapAnimation.AnimationType, out animation))
        {
            var animator = mapAnimation.GetComponent<Animator>();
            if (animator)
            {
				// Ends every live record for this animator without chaining a new one. This lowers
				// the playing count before RemoveAnimation drops the animator.
				foreach(var state in mPlayingList.Where(state => state != null && !state.isDead && state.Animator == animator))
				{
					EndMapAnimation(state, forced: true, playNew: false);
				}

                animation.RemoveAnimation(animator);
            }
        }
    }
}
