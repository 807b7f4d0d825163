/*
 * Holds settings only: define names, a match mode and disable options, with no behaviour.
 */
using UnityEngine;

public class DisableIfDefined : MonoBehaviour {
	public string[] defines;
	public bool matchAll;
	public bool applIfDefined = true;
	public bool disable = true;
}
