using System;
using Managers;
using Managers.Serialization;
using UnityEngine;

namespace IslandsManagerTypes
{
    /// <summary>
    /// A game of the additional island, tied to a special date: it opens at freeFrom, is free to
    /// play until freeUntil, and after that needs its purchase (purchaseId in the shop's game
    /// products) or an ad a play once the demo plays are used up.
    /// </summary>
    [Serializable]
    [GenManagerSerialization]
    public class AdditionalGameData : IslandsManager.GameData
    {
        /// <summary>
        /// How far the game has got, as last seen on trusted (online) time. It only moves forward,
        /// so turning the device clock back or forward cannot lock or open a game.
        /// </summary>
        public enum State
        {
            Locked = 0,
            Free = 1,
            FreeEnded = 2
        }

        /// <summary>
        /// The day the game celebrates (the title shows its month and day).
        /// </summary>
        [ManagerSerializableField]
        public DateTime specialDate;

        /// <summary>
        /// UTC time the game opens, and the start of its free window.
        /// </summary>
        [ManagerSerializableField]
        public DateTime freeFrom;

        /// <summary>
        /// UTC end of the free window (exclusive).
        /// </summary>
        [ManagerSerializableField]
        public DateTime freeUntil;

        /// <summary>
        /// Id of the shop's game product that buys the game for good; empty when it cannot be
        /// bought.
        /// </summary>
        [ManagerSerializableField]
        public string purchaseId = string.Empty;

        [ManagerLoadableField, CloudField, HideInInspector]
        public uint timesFreePlayed = 0;

        private State lastState = State.Locked;

        public State LastState
        {
            get { return lastState; }
        }

        public override IslandsManager.GameType Type
        {
            get { return IslandsManager.GameType.Additional; }
        }

        /// <summary>
        /// The shop's product for this game, or null when it has none.
        /// </summary>
        public ShopManager.GameProduct Purchase
        {
            get
            {
                if (string.IsNullOrEmpty(purchaseId))
                {
                    return null;
                }
                return ShopManager.Instance.GetGameProduct(purchaseId);
            }
        }

        public bool IsBought
        {
            get
            {
                ShopManager.GameProduct purchase = Purchase;
                return purchase != null && purchase.IsBought();
            }
        }

        /// <summary>
        /// A game that is not bought costs an ad a play once its free plays are gone (outside the
        /// free window; the caller checks that).
        /// </summary>
        public override bool HaveToWatchAd
        {
            get { return !IsBought; }
        }

        /// <summary>
        /// The game has opened on trusted time.
        /// </summary>
        public bool CanPlay
        {
            get { return lastState != State.Locked; }
        }

        /// <summary>
        /// Whether the game is open at the given UTC time.
        /// </summary>
        public bool IsActive(DateTime time)
        {
            return time >= freeFrom;
        }

        /// <summary>
        /// Whether the given UTC time is inside the free window.
        /// </summary>
        public bool IsFree(DateTime time)
        {
            return time >= freeFrom && time < freeUntil;
        }

        /// <summary>
        /// Time left in the free window at the given UTC time; zero outside it.
        /// </summary>
        public TimeSpan RemainingFreeTime(DateTime time)
        {
            if (!IsFree(time))
            {
                return TimeSpan.Zero;
            }
            return freeUntil - time;
        }

        public State StateAt(DateTime time)
        {
            if (time < freeFrom)
            {
                return State.Locked;
            }
            if (time < freeUntil)
            {
                return State.Free;
            }
            return State.FreeEnded;
        }

        /// <summary>
        /// Moves LastState forward to the state at the given (trusted) UTC time, never back, and
        /// saves the islands when it changed.
        /// </summary>
        public void UpdateLastState(DateTime time)
        {
            State state = StateAt(time);
            if (state > lastState)
            {
                lastState = state;
                IslandsManager.Instance.SaveData();
            }
        }

        /// <summary>
        /// Written first in the game's Data object, before the progress fields.
        /// </summary>
        public void OnSerializeData(Serializer serializer)
        {
            serializer.WriteStartField("lastState");
            serializer.Write((int)lastState);
            serializer.WriteEndField();
        }

        public void OnDeserializeData(Deserializer deserializer)
        {
            if (deserializer.EnterField("lastState"))
            {
                int value;
                deserializer.Read(out value);
                // An unknown value from a newer save counts as the furthest state known.
                if (value < (int)State.Locked)
                {
                    value = (int)State.Locked;
                }
                else if (value > (int)State.FreeEnded)
                {
                    value = (int)State.FreeEnded;
                }
                lastState = (State)value;
                deserializer.ExitField();
            }
        }
    }
}
