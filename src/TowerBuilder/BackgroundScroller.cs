using UnityEngine;

namespace TowerBuilder
{
	public class BackgroundScroller : MonoBehaviour
	{
		public float Speed = 0.2f;

		/// <summary>
		/// The horizontal limit. If the background hits this limit, it gets stopped
		/// </summary>
		public float HorizontalLimit = -3830;

		/// <summary>
		/// The previous camera position. Needed for taking the delta to know, how far it is moved
		/// </summary>
		private Vector3 mPrevCameraPosition;

		// Use this for initialization
		void Start ()
		{
			mPrevCameraPosition = Camera.main.transform.position;
			if ((bool)GetComponent<AudioSource> ())
				GetComponent<AudioSource> ().Play ();
		}

		// Update is called once per frame
		void Update ()
		{
			// The background moves against the camera delta. A Speed of 0.2 gives parallax, so a
			// 10-unit camera move shifts it 2 units back.
			transform.localPosition += Speed * (mPrevCameraPosition - Camera.main.transform.position);
			// Despite its name, the limit clamps y from below, so the background never sinks under
			// HorizontalLimit.
			transform.localPosition = transform.localPosition.SetY (Mathf.Max (transform.localPosition.y, HorizontalLimit));
			mPrevCameraPosition = Camera.main.transform.position;
		}
	}
}
