/*
 * Holds per-arrow data: a super flag and a hit count.
 */
using UnityEngine;
using DG.Tweening;

public class JOT_Arrow : MonoBehaviour
{
	public bool isSuper;
	public int hitCounter;
}
