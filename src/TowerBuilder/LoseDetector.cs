using System.Collections;
using UnityEngine;

namespace TowerBuilder {
	public class LoseDetector : MonoBehaviour {
	
		public GameManager Manager;
		
		// Use this for initialization
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
			
		}
		
		/// <summary>
		/// Each trigger entry starts its own delayed end; EndGame itself ignores calls once the
		/// game is no longer running.
		/// </summary>
		void OnTriggerEnter2D(Collider2D other) {
	
			if(!GetComponent<AudioSource>().isPlaying) GetComponent<AudioSource>().Play();
			StartCoroutine(ManageEnd());
		}
	
		private IEnumerator ManageEnd() {
			// The half-second delay lets the fall sound play before the game ends.
			yield return new WaitForSeconds(0.5f);
			Manager.EndGame();
		}
	}
}
