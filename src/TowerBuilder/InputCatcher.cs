using UnityEngine;

namespace TowerBuilder {
	/// <summary>
	/// Forwards taps on the input collider to the crane only while the game is running.
	/// </summary>
	public class InputCatcher : MonoBehaviour {
		public Grasper grasper;

		// Use this for initialization
		void Start() {

		}

		// Update is called once per frame
		void Update() {

		}

		void OnMouseDown() {

			if(IslandsManager.Instance.currentGameObject.isRunning) {
				grasper.SignalBlockCatch();
			}
		}
	}
}
