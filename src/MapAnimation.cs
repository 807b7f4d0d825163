using UnityEngine;
using DalveLia.Kits.EP;

public enum MapAnimationType
{
	Icon,
	Ambient,
	Gui,
	KingofIsland
}

/// <summary>
/// Receives the finished animation, so one handler can serve several animations.
/// </summary>
public delegate void OnManagedAnimationEnd(ManagedAnimation animation);

/// <summary>
/// An animated object of the map. While enabled, its Animator is registered with the scene's
/// MapAnimationManager, which picks it (when it may be shown) and plays one of its clips.
/// </summary>
[RequireComponent(typeof(Animator))]
public class MapAnimation : MonoBehaviour
{
	public MapAnimationType AnimationType;

	/// <summary>
	/// When the animation may play: always (Visible), only while in the camera's view (InCamera),
	/// or never (Locked). On an island that is still locked it never plays.
	/// </summary>
	public ShownBehaviour Visibility = ShownBehaviour.InCamera;

	/// <summary>
	/// The state the Animator goes back to when an animation is stopped, and which is never picked
	/// to play; empty leaves the Animator on the last frame it played.
	/// </summary>
	public string IdleState = string.Empty;

	private MapAnimationManager manager;
	private Animator animator;

	private Animator Animator
	{
		get
		{
			if (animator == null)
				animator = GetComponent<Animator>();
			return animator;
		}
	}

	/// <summary>
	/// Registered in Start too, for a manager that was made after this object was enabled; the
	/// manager ignores an Animator it already holds.
	/// </summary>
	public void Start()
	{
		Register();
	}

	public void OnEnable()
	{
		Register();
	}

	public void OnDisable()
	{
		if (manager != null)
		{
			manager.RemoveMapAnimation(this);
			manager = null;
		}
	}

	private void Register()
	{
		if (manager == null)
			manager = FindObjectOfType<MapAnimationManager>();
		if (manager != null)
			manager.AddMapAnimation(this);
	}

	/// <summary>
	/// A random clip of the Animator's controller to play on the layer: not the idle state's clip,
	/// nor the one the layer plays now. Null when there is none.
	/// </summary>
	public AnimationClip GetRandomClip(int layer)
	{
		var controller = Animator.runtimeAnimatorController;
		if (controller == null || controller.animationClips == null)
			return null;

		var current = Animator.GetCurrentAnimatorStateInfo(layer);
		var clips = new System.Collections.Generic.List<AnimationClip>();
		foreach (var clip in controller.animationClips)
		{
			if (clip == null || clip.name == IdleState || current.IsName(clip.name))
				continue;
			clips.Add(clip);
		}

		if (clips.Count == 0)
			return null;
		return clips[Random.Range(0, clips.Count)];
	}

	public ShownBehaviour GetShownBehaviour()
	{
		var island = GetComponentInParent<Island>();
		if (island != null && island.locked)
			return ShownBehaviour.Locked;
		return Visibility;
	}

	/// <summary>
	/// Plays the named state from its start on the first layer.
	/// </summary>
	public void Play(string animationName)
	{
		Animator.Play(animationName, 0, 0.0f);
	}

	/// <summary>
	/// Goes back to the idle state when the named animation is the one playing.
	/// </summary>
	public void Stop(string animationName)
	{
		if (string.IsNullOrEmpty(IdleState))
			return;
		if (Animator.GetCurrentAnimatorStateInfo(0).IsName(animationName))
			Animator.Play(IdleState, 0, 0.0f);
	}
}
