/*
 * Declares an empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;
using Managers;

public class ChinaSplash : MonoBehaviour {
}
