/*
 * Serializable pair of a child sprite and its Vector3 offset from the parent.
 */
using System;
using UnityEngine;

[Serializable]
public struct SpriteArrayChildData
{
	public Sprite ChildSprite;
	public Vector3 ParentOffset;
}
