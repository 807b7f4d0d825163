/*
 * Forwards pointer clicks on this object to the player's OnTap, but only while the minigame has
 * started and is running.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SpaceJourney {
    public class SpaceJourneyPlayerInput : MonoBehaviour, IPointerClickHandler {
        public SpaceJourneyPlayer player;

        public void OnPointerClick(PointerEventData eventData) {
            Minigame game = IslandsManager.Instance.currentGameObject;
            if (game.isGameStarted && game.isRunning)
                player.OnTap();
        }
    }
}
