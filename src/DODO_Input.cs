/*
 * Turns touches into dodo actions. While a round runs and the game controller has not flagged its
 * end, a touch that begins on the left half of the screen makes the upper big dodo jump, and one
 * on the right half makes the lower big dodo jump. Before the game has started, and while it is
 * not paused, any new touch starts the round: it sets the controller's speed and switches both
 * lanes to running with looping run audio. Touches over the pause button or during the tutorial
 * are ignored in both paths.
 */
using UnityEngine;
using System.Linq;

public class DODO_Input : MonoBehaviour {

	public DODO_GameController game;

	/// <summary>
	/// Speed handed to the game controller when a tap starts the round.
	/// </summary>
	private float startSpeed=10;

	/// <summary>
	/// Both halves are rebuilt from the current screen size before each touch check.
	/// </summary>
	private Rect leftRect = new Rect(0,0,Screen.width/2,Screen.height);
	private Rect rightRect = new Rect(Screen.width/2,0,Screen.width/2,Screen.height);
	
	// Update is called once per frame
	void Update () {
		if(IslandsManager.Instance.currentGameObject.isRunning && !game.endGame){
			TouchManager();
		}
		if(!IslandsManager.Instance.currentGameObject.isGameStarted && !IslandsManager.Instance.currentGameObject.isGamePaused){
			TapToStart();
		}
	}

	void TouchManager(){
		Touch[] touches = TouchCreator.GetMultiplatformTouches().ToArray();
		// Rect.Contains includes the left edge and excludes the right one, so a touch exactly at
		// Screen.width/2 counts as the right half; on a 1081-pixel-wide screen, integer division
		// puts the split at 540.
		leftRect = new Rect(0,0,Screen.width/2,Screen.height);
		rightRect = new Rect(Screen.width/2,0,Screen.width/2,Screen.height);

		if(touches.Length>0 && !IslandsManager.Instance.currentGameObject.IsOverPauseButton() && !IslandsManager.Instance.currentGameObject.isPlayingTutorial){
			
			// Only touches in their Began phase count, so holding a finger down never triggers
			// repeated jumps.
			foreach (Touch t in touches.Where(t=>t.phase == TouchPhase.Began)){
				if(leftRect.Contains(t.position)){
					// A new jump cannot start while the current one is still flagged.
					if(!game.bigDodoUp.jumping){
						game.bigDodoUp.jumping=true;
						game.bigDodoUp.transform.FindChild("dodo").GetComponent<Animator>().SetBool("jumping",game.bigDodoUp.jumping);
						game.bigDodoUp.DodoAudioSource.loop=false;
						game.bigDodoUp.DodoAudioSource.pitch=0.8f;
						game.bigDodoUp.DodoAudioSource.clip=game.bigDodoUp.jumpClip;
						game.bigDodoUp.DodoAudioSource.Play();
						foreach(DODO_Dodo d in game.dodosUp){
							if(d.small){
								// distanceToJump is taken relative to the big dodo's offset at the
								// moment of the tap.
								d.distanceToJump = d.offset-game.bigDodoUp.offset;
							}
						}
					}
				} else if(rightRect.Contains(t.position)){
					if(!game.bigDodoDown.jumping){
						game.bigDodoDown.jumping=true;
						game.bigDodoDown.transform.FindChild("dodo").GetComponent<Animator>().SetBool("jumping",game.bigDodoDown.jumping);
						game.bigDodoDown.DodoAudioSource.loop=false;
						game.bigDodoDown.DodoAudioSource.pitch=0.8f;
						game.bigDodoDown.DodoAudioSource.clip=game.bigDodoDown.jumpClip;
						game.bigDodoDown.DodoAudioSource.Play();
						foreach(DODO_Dodo d in game.dodosDown){
							if(d.small){
								d.distanceToJump = d.offset-game.bigDodoDown.offset;
							}
						}
					}
				}
			}
		}
	}

	void TapToStart(){
		Touch[] touches = TouchCreator.GetMultiplatformTouches().ToArray();
		
		if(touches.Length>0 && !IslandsManager.Instance.currentGameObject.IsOverPauseButton() && !IslandsManager.Instance.currentGameObject.isPlayingTutorial){
			foreach (Touch t in touches.Where(t=>t.phase == TouchPhase.Began)){
				// Every touch that began this frame repeats the whole start sequence with the same
				// values.
				IslandsManager.Instance.currentGameObject.StartGame();
				game.speed=startSpeed;
				foreach(DODO_BgElement e in game.bgUp.elements) e.moving=true;
				foreach(DODO_BgElement e in game.bgDown.elements) e.moving=true;

				game.bigDodoDown.moving=true;
				game.bigDodoDown.transform.FindChild("dodo").GetComponent<Animator>().SetBool("moving", game.bigDodoDown.moving);
				game.bigDodoDown.DodoAudioSource.loop=true;
				game.bigDodoDown.DodoAudioSource.pitch=1;
				game.bigDodoDown.DodoAudioSource.clip=game.bigDodoDown.runClip;
				game.bigDodoDown.DodoAudioSource.Play();
				foreach(DODO_Dodo d in game.dodosDown){
					d.moving=true;
					// Small dodos start their run state from its first frame, while the big dodo
					// switches through its moving bool.
					if(d.small) d.transform.FindChild("dodo_small").GetComponent<Animator>().Play("run",0,0.0f);
				}

				game.bigDodoUp.moving=true;
				game.bigDodoUp.transform.FindChild("dodo").GetComponent<Animator>().SetBool("moving", game.bigDodoUp.moving);
				game.bigDodoUp.DodoAudioSource.loop=true;
				game.bigDodoUp.DodoAudioSource.pitch=1;
				game.bigDodoUp.DodoAudioSource.clip=game.bigDodoUp.runClip;
				game.bigDodoUp.DodoAudioSource.Play();
				foreach(DODO_Dodo d in game.dodosUp){
					d.moving=true;
					if(d.small) d.transform.FindChild("dodo_small").GetComponent<Animator>().Play("run",0,0.0f);
				}
			}
		}
	}

}
