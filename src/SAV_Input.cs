/*
 * Each frame before the current game has started, watches for a new tap that is not over the pause
 * button and not during the tutorial, then starts the game and sets the elephant running. Starting
 * sets speed, movement flags, dust, a looping run sound and a tilt tween, after which Update stops
 * checking for taps.
 */
using UnityEngine;
using System.Linq;
using DG.Tweening;

public class SAV_Input : MonoBehaviour
{

    public SAV_GameController game;
    private float startSpeed = 7;



    void Start()
    {

    }

    void Update()
    {
        if (!IslandsManager.Instance.currentGameObject.isGameStarted)
        {
            TapToStart();
        }
    }

    void TapToStart()
    {
        Touch[] touches = TouchCreator.GetMultiplatformTouches().ToArray();

        if (touches.Length > 0)
        {
            if (!IslandsManager.Instance.currentGameObject.IsOverPauseButton() && !IslandsManager.Instance.currentGameObject.isPlayingTutorial)
            {
                // Runs once per touch that began this frame, so two simultaneous taps repeat the
                // whole start sequence.
                foreach (Touch t in touches.Where(t => t.phase == TouchPhase.Began))
                {
                    IslandsManager.Instance.currentGameObject.StartGame();
                    game.speed = startSpeed;
                    game.elephant.sideMoving = true;
                    game.elephant.moving = true;
                    game.elephant.movingLeft = true;

                    game.elephant.transform.FindChild("dust").GetComponent<ParticleSystem>().SetEmission(true);

                    game.elephantSound.pitch = 1.1f;
                    game.elephantSound.loop = true;
                    game.elephantSound.clip = game.runClip;
                    game.elephantSound.Play();


                    // Stops any running rotation tween before replacing it so two tweens do not
                    // drive the rotation at once.
                    game.elephant.RotationTween.Kill();
                    // Tilts the elephant to 5 degrees on z over one second.
                    game.elephant.RotationTween = game.elephant.transform.DORotate(new Vector3(0, 0, 5), 1);
                }
            }
        }
    }

}
