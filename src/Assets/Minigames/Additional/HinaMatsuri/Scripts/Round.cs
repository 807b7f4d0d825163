/*
 * Serializable settings for one round: portraits to click (1–15) and round time (1–100).
 */
using UnityEngine;

namespace Assets.Minigames.Additional.HinaMatsuri.Scripts {
    [System.Serializable]
    public struct Round {
        [Range(1,15)]
        public int PortraitsToClick;
        [Range(1,100)]
        public float RoundTime;
    }
}
