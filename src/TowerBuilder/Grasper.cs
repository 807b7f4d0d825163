/*
 * Runs the crane that brings each block for the tower game. The spawn sequence moves the crane
 * along a 1.5 s path and creates a random block on the bar at its last waypoint. On completion,
 * Delivered enables the block's collider and the input collider so a tap can catch it.
 * ReleaseBlock opens the hooks and unparents the block. SpawnBlock either starts the next spawn
 * cycle or, when given a block, reattaches that block to the bar. The hook-opening sequence is
 * built in CreateBlock and killed when a new cycle starts.
 */
using UnityEngine;
using DG.Tweening;

namespace TowerBuilder {
	public class Grasper : MonoBehaviour {
	
		public Block[] Blocks;
		public GameManager Manager;
		public SpriteArray Signal;
		public BoxCollider2D InputCollider;
		public GameObject wheel;
	
		private GameObject mLhook;
		private GameObject mRhook;
		private GameObject mMetalBar;
	
		private GameObject mCurrentBlock;
	
		private Sequence mSpawnAnim;
		private Sequence mReleaseAnim;
		private AudioSource mAudioSource;
		private Tween mSignalAnim;
	
		// Use this for initialization
		void Start () {
	
			mMetalBar = transform.FindChild("metal_bar").gameObject;
			mLhook = mMetalBar.transform.FindChild("L_hook").gameObject;
			mRhook = mMetalBar.transform.FindChild("R_hook").gameObject;
	
			mAudioSource = GetComponent<AudioSource>();
	
			var time = 1.5f;
	
			mSpawnAnim = DOTween.Sequence();
	
			var firtsTween = transform.DOLocalPath(new Vector3[] {new Vector3(650.0f, 105.0f), Vector3.zero}, time, PathType.CatmullRom).SetEase(Ease.OutQuad);
			firtsTween.OnWaypointChange(
				(i) => {
					// Waypoint 1 is the path's end; the direction check keeps a rewind from
					// creating an extra block.
					if(i == 1 && !firtsTween.isBackwards) CreateBlock();
				}
			);
	
			mSpawnAnim.Append(firtsTween);
			// The holes spin two full turns, and the bar swings back and forth, over the same 1.5
			// s as the path.
			mSpawnAnim.Join(transform.FindChild("holes").transform.DORotate(Vector3.back * 720.0f, time, RotateMode.FastBeyond360).SetEase(Ease.OutQuad));
			mSpawnAnim.Join(mMetalBar.transform.DOPunchRotation(Vector3.forward * 25.0f, time, 2, 20.0f).SetEase(Ease.InOutCirc));
			mSpawnAnim.OnComplete(() => {
				Delivered();
			});
			mSpawnAnim.OnStart(() => {
				mAudioSource.Play();
			});
			// Restart rewinds the sequence, so the crane sound is replayed here as well as on
			// first start.
			mSpawnAnim.OnRewind(() => {
				mAudioSource.Play();
			});
			// Paused and not auto-killed so Restart can reuse it each cycle; it is also registered
			// with the minigame below.
			mSpawnAnim.Pause().SetAutoKill(false);
	
			mSignalAnim = Signal.GetComponent<SpriteRenderer>().DOFade(0.8f, 1.0f).SetLoops(-1);
	
			GetComponent<AudioSource>().Play();
	
			IslandsManager.Instance.currentGameObject.RegisterManagedItem(mSpawnAnim);
	
			SpawnBlock();
		}
	
		private void RestartGame() {
	
			// Finishes and restarts the spawn path, discards the hook sequence, and destroys the
			// held block only while it still hangs on the bar; released blocks are left alone
			// here.
			mSpawnAnim.Complete();
			mSpawnAnim.Restart(true);
			if(mReleaseAnim != null) {
				mReleaseAnim.Complete();
				mReleaseAnim.Kill();
				mReleaseAnim = null;
			}
			if(mCurrentBlock != null && mCurrentBlock.transform.parent == mMetalBar.transform) {
				Destroy(mCurrentBlock);
			}
			InputCollider.enabled = false;
			SpawnBlock();
		}
	
		private void CreateBlock(Block block = null) {
	
			if(block == null) {
				// A new block comes from a random prefab, and its collider and the input collider
				// stay off until Delivered.
				mCurrentBlock = Instantiate(Blocks[Random.Range(0, Blocks.Length)].gameObject);
				block = mCurrentBlock.GetComponent<Block>();
				block.Grasper = this;
				block.Manager = Manager;
	
				var col = mCurrentBlock.GetComponent<Collider2D>();
				col.enabled = false;
				InputCollider.enabled = false;
			}
			mCurrentBlock = block.gameObject;
			var size = mCurrentBlock.GetComponent<BoxCollider2D>().size;
	
			mCurrentBlock.transform.SetParent(mMetalBar.transform);
			// Puts the block's top edge 220 units below the bar; a block 100 tall is centred at
			// -270.
			mCurrentBlock.transform.localPosition = new Vector3(0.0f, -220.0f - size.y * 0.5f);
			mCurrentBlock.transform.localRotation = Quaternion.identity;
	
			// The hooks tilt by (width - 100) / 4 in opposite directions, so width 180 gives 20°
			// each and width 100 leaves them straight.
			mLhook.transform.localRotation = Quaternion.AngleAxis((size.x - 100.0f) / 4.0f, Vector3.back);
			mRhook.transform.localRotation = Quaternion.AngleAxis((size.x - 100.0f) / -4.0f, Vector3.back);
			// Each axis is mirrored independently with even chance.
			mCurrentBlock.transform.localScale = new Vector3(Random.Range(0, 2) % 2 == 0 ? -1 : 1, Random.Range(0, 2) % 2 == 0 ? -1 : 1, 1.0f);
	
			// Built once per spawn cycle: the hooks swing 35° apart over 0.5 s when replayed by
			// ReleaseBlock.
			if(mReleaseAnim == null) {
				mReleaseAnim = DOTween.Sequence();
				mReleaseAnim.Append(mLhook.transform.DORotate(Vector3.back * 35.0f, 0.5f));
				mReleaseAnim.Join(mRhook.transform.DORotate(Vector3.forward * 35.0f, 0.5f));
				mReleaseAnim.Pause().SetAutoKill(false);
			}
		}
	
		private void Delivered() {
	
			var col = mCurrentBlock.GetComponent<Collider2D>();
			col.enabled = true;
			InputCollider.enabled = true;
	
			Signal.SetSprite(1);
			mSignalAnim.Play();
	
			mAudioSource.Stop();
	
			// If the pointer is already held over the input area when delivery ends, the block is
			// caught at once.
			if(Input.GetMouseButton(0) && InputCollider.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition))) SignalBlockCatch();
			mRhook.GetComponent<AudioSource>().Play();
		}
	
		public void SignalBlockCatch() {
			mCurrentBlock.GetComponent<Block>().PointerDown();
		}
	
		public void SpawnBlock(Block block = null) {
	
			// Finishes the hook sequence first so the hooks are at their opened end before the
			// next step.
			mReleaseAnim.Complete(false);
	
			if(block == null) {
				// With no block, a fresh cycle starts: the signal shows sprite 0 and the crane
				// returns to its origin before the spawn path replays. A given block is instead
				// put back on the bar and the signal resumes.
				mReleaseAnim.Kill(false);
				mReleaseAnim = null;
				Signal.SetSprite(0);
				transform.localPosition = Vector3.zero;
				mSpawnAnim.Restart(false);
				mSpawnAnim.Play();
			}
			else {
				CreateBlock(block);
				mSignalAnim.Play();
			}
		}
	
		public void ReleaseBlock() {
	
			// Replays the hook opening from its start, including any delay.
			mReleaseAnim.Restart(true);
	
			mSignalAnim.Pause();
	
			mCurrentBlock.transform.parent = null;
			mCurrentBlock.transform.localRotation = Quaternion.identity;
		}
	
		public void RotateCurrentBlock() {
			if(mCurrentBlock != null) {
				// Toggles the held block between upright and a 90° turn, with a wheel click.
				if(mCurrentBlock.transform.localRotation == Quaternion.identity) mCurrentBlock.transform.localRotation = Quaternion.AngleAxis(90.0f, Vector3.back);
				else mCurrentBlock.transform.localRotation = Quaternion.identity;
	
				wheel.GetComponent<AudioSource>().Play();
			}
		}
	}
}
