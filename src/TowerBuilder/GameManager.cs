/*
 * Keeps the tower game's list of placed blocks and scores them. Each added block gets a collision
 * callback that runs once, on its first contact while the game runs. That callback awards a
 * per-block score and, if the block's top is above the current highest block, a height bonus. This
 * object's position then tracks the highest top, the side lose colliders stretch with the camera,
 * and a TV animation plays once the height passes 500. PauseGame, ResumeGame and RestartGame act
 * on the same list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace TowerBuilder {
	public class GameManager : MonoBehaviour {
	
		public BoxCollider2D LeftLoseCollider;
		public BoxCollider2D RightLoseCollider;
		public GameObject TV;
		public Camera MiniCam;
		public AudioClip[] BlockSounds;
	
		/// <summary>
		/// The first added block becomes the initial highest, so its own check compares it with
		/// itself and gives no height bonus.
		/// </summary>
		private Block mCurrentHighestBlock;
		private Vector3 mStartPosition;
		private Vector3 mTVStartPosition;
		private Animator mTVAnimator;
		public AudioSource mAudioSource;
	
		public int PonitsPerBlock = 50;
		public float PonitsForHeightModifier = 1.0f;
	
		private List<GameObject> mBlocks = new List<GameObject>();
	
		// Use this for initialization
		void Start () {
	
			Utils.SetupCameraForHorizontallCliping(0.5625f);
			mStartPosition = transform.position;
			mTVStartPosition = TV.transform.position;
			mTVAnimator = TV.GetComponent<Animator>();
			mAudioSource = GetComponent<AudioSource>();
		}
	
		// Update is called once per frame
		void Update () {
	
		}
	
		private void RestartGame() {
	
			// Stops pending LoseDetector coroutines so a delayed EndGame from the old round
			// doesn't fire after the restart.
			foreach(var loseDector in FindObjectsOfType<LoseDetector>()) loseDector.StopAllCoroutines();
	
			transform.position = mStartPosition;
			TV.transform.position = mTVStartPosition;
			mTVAnimator.enabled = false;
	
			foreach(var block in mBlocks) Destroy(block);
			mBlocks.Clear();
			mCurrentHighestBlock = null;
		}
	
		public void PauseGame() {
			foreach(var block in mBlocks) block.GetComponent<Rigidbody2D>().isKinematic = true;
		}
	
		public void ResumeGame() {
			foreach(var block in mBlocks) block.GetComponent<Rigidbody2D>().isKinematic = false;
		}
	
		public void AddBlock(Block block) {
	
			mBlocks.Add(block.gameObject);
	
			if(mCurrentHighestBlock == null) mCurrentHighestBlock = block;
	
			// The collider argument is ignored; the closure captures the added block itself.
			block.OnCollisonEnter = (Block collider) => {
				CheckBlock(block);
			};
		}
	
		private void CheckBlock(Block block) {
	
			if(IslandsManager.Instance.currentGameObject.isRunning) {
				// The Contains check skips blocks already removed from the list by RestartGame.
				if(mCurrentHighestBlock != null && block != null && mBlocks.Contains(block.gameObject)) {
	
					var block1Top = block.GetComponent<Collider2D>().bounds.max;
					var block2Top = mCurrentHighestBlock.GetComponent<Collider2D>().bounds.max;
	
					if(block1Top.y > block2Top.y) {
	
						// The bonus is the floored height gain times PonitsForHeightModifier plus
						// a difficulty term requested between -0.2 and 0.2. A gain of 100 with
						// modifier 1 and term 0 gives 100.
						IslandsManager.Instance.currentGameObject.ChangeScore(Mathf.FloorToInt((block1Top.y - block2Top.y) * (PonitsForHeightModifier + IslandsManager.Instance.currentGameObject.GetDifficultyInversedLerp(-0.2f, 0.2f))));
	
						mCurrentHighestBlock = block;
						// Follows the new top but never drops below the start height.
						transform.position = transform.position.SetY(Mathf.Max(block1Top.y, mStartPosition.y));
	
						// The lose colliders reach up to camera y plus 1920, and an offset of half
						// that keeps their bottom edge fixed. For example, camera y 80 gives a
						// 2000-tall collider centred at 1000.
						var heighWorld = Camera.main.transform.position.y + 1920;
	
						LeftLoseCollider.size = new Vector2(100.0f, heighWorld);
						LeftLoseCollider.offset = LeftLoseCollider.offset.SetY(heighWorld * 0.5f);
						RightLoseCollider.size = new Vector2(100.0f, heighWorld);
						RightLoseCollider.offset = RightLoseCollider.offset.SetY(heighWorld * 0.5f);
	
						if(transform.position.y > 500.0f && !mTVAnimator.enabled) {
							mTVAnimator.enabled = true;
							mTVAnimator.Play("arrive", 0, 0.0f);
						}
					}
				}
	
				// Per-block points and a random block sound are given on the first contact;
				// clearing the callback keeps a block from scoring twice.
				mAudioSource.PlayOneShot(BlockSounds.RandomElement());
				IslandsManager.Instance.currentGameObject.ChangeScore(PonitsPerBlock + Mathf.FloorToInt(IslandsManager.Instance.currentGameObject.GetDifficultyInversedLerp(-15.0f, 15.0f)));
				block.OnCollisonEnter = null;
			}
		}
	
		internal void EndGame() {
	
			if(IslandsManager.Instance.currentGameObject.isRunning) IslandsManager.Instance.currentGameObject.EndGame();
		}
	}
}
