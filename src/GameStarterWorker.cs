using System;
using UnityEngine;

public class GameStarterWorker : MonoBehaviour
{
    public delegate void OnStartEvent();

    public Func<bool> AdditionalStartCondition; /*Условие при котором возможно начало игры без учете состаяния игрока , проверяется дополнительно к базовому условию игры */

    /// <summary>
    /// A left click or tap that is not on the pause button.
    /// </summary>
    public Func<bool> BasicStartCondition = () => Input.GetMouseButtonDown(0) && !IslandsManager.Instance.currentGameObject.IsOverPauseButton();
    /*Базовое условие при котором возможно начало игры*/

    public OnStartEvent OnStart;

    void Update()
    {
        if (IslandsManager.Instance.currentGameObject.CanStartGame() && (BasicStartCondition()))
        {
            // A null extra condition counts as passed.
            if (AdditionalStartCondition == null || AdditionalStartCondition())
            {
                IslandsManager.Instance.currentGameObject.StartGame();
                if (OnStart != null)
                {
                    OnStart();
                }
                // Turned off so the game starts only once per arming.
                this.enabled = false;
            }
        }
    }
}
