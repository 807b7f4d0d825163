/*
 * Declares an empty MonoBehaviour that adds no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Facebook.Unity;

public class MsdkProxy : MonoBehaviour {
}
