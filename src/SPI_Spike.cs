/*
 * Records the spike's start position as visible and a point 90 units down its local up axis as
 * hidden, and keeps a DOTween tween reference. Each frame it enables the PolygonCollider2D only
 * while visible is true.
 */
using DG.Tweening;
using UnityEngine;
using DG.Tweening;
using DG;
public class SPI_Spike : MonoBehaviour {
	public bool show, hide;
	public Vector3 visiblePos;
	public Vector3 hiddenPos;
	public bool visible=true;
	DG.Tweening.Tween _myTween;
	public DG.Tweening.Tween MyTween {
		get {
			return _myTween;
		}
		set {
			_myTween = value;
		}
	}
	// Use this for initialization
	void Awake () {
		visiblePos = transform.position;
		// For example, an unrotated spike at (0,0,0) gets a hidden position of (0,-90,0).
		hiddenPos = transform.position - (transform.up * 90);
		
	}
	void Update(){
		// The collider is switched only when it disagrees with visible, so repeated frames leave
		// it unchanged.
		if (visible == false && GetComponent<PolygonCollider2D> ().enabled==true) {
			GetComponent<PolygonCollider2D> ().enabled = false;
		}
		if (visible == true && GetComponent<PolygonCollider2D> ().enabled==false) {
			GetComponent<PolygonCollider2D>().enabled=true;
		}
	}
}
