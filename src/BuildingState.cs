/*
 * Enums for display rules (locked, visible, in camera) and a submenu's hidden or shown state.
 */
using System;

public enum ShownBehaviour
{
	Locked,
	Visible,
	InCamera
}

[Flags]
public enum SubmenuState
{
	Hidden,
	Shown
}
