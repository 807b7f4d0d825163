/*
 * Pulses the local scale on each axis as a sine wave around the scale captured in Awake.
 */
using UnityEngine;

public class WaveScale : MonoBehaviour {

  public Vector3 amplitude;
  public Vector3 frequency;
  public Vector3 offset;

  Vector3 baseScale;
  float t;

  void Awake() {
    baseScale = transform.localScale;
    t = 0;
  }

  void Update() {
    var islandsmanager = IslandsManager.Instance;
    if (islandsmanager.currentGameObject.isRunning) {
      // Time only advances while the current game is running, so the pulse freezes otherwise. A
      // frequency of 1 gives a 2-second period.
      t += Time.deltaTime;
    }

    var target = new Vector3();
    target.x = baseScale.x + amplitude.x * Mathf.Sin((offset.x + frequency.x * t) * Mathf.PI);
    target.y = baseScale.y + amplitude.y * Mathf.Sin((offset.y + frequency.y * t) * Mathf.PI);
    target.z = baseScale.z + amplitude.z * Mathf.Sin((offset.z + frequency.z * t) * Mathf.PI);
    transform.localScale = target;
  }
}
