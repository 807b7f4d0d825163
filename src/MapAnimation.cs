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
