/*
 * Picks a starting game from the child buttons and keeps one button marked selected, in step with
 * a popup that can refuse a choice.
 */
using System;
using UnityEngine;

public class AdditionalIsland : MonoBehaviour
{
    public AdditionalGamePopup gameInfo;
    private AdditionalGameButton selectedGame;

    public void Start() {
        var now = DateTime.UtcNow;
        var games = GetComponentsInChildren<AdditionalGameButton>();
        var firstGame = games[0];
        foreach(var game in games) {
            var data = game.GameData;
            // Takes an active game with a later specialDate; games[0] stays the pick otherwise.
            if(firstGame.GameData.specialDate < data.specialDate && data.IsActive(now)) firstGame = game;
        }

        SelectGame(firstGame);
    }

    public void SelectGame(AdditionalGameButton newGame) {
        if(selectedGame != newGame) {
            // Highlight moves only if the popup accepts the game; the same game just re-sends it.
            if(gameInfo.SelectGame(newGame)) {
                if(selectedGame != null) selectedGame.Deselect();
                selectedGame = newGame;
                selectedGame.Select();
            }
        } else
            gameInfo.SelectGame(selectedGame);
    }
}
