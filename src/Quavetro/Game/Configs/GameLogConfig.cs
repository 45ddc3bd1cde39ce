/*
 * Asset of game-log message entries, each pairing a message id string with a CanRepeated flag. The
 * field initializers are only the defaults for a new asset; values saved in the asset override
 * them.
 */
using UnityEngine;
using System;

namespace Quavetro.Game.Configs
{
    [CreateAssetMenu(fileName = "GameLogConfig", menuName = "Configs/GameLogConfig")]
    public class GameLogConfig : ScriptableObject
    {
        // Gamelog
        public GameLogMessage PlayerMustUseCleaver = new GameLogMessage("USE_AXE", false);
        public GameLogMessage PlayerMustUsePick = new GameLogMessage("USE_PICK", false);
        public GameLogMessage PlayerMustUseShield = new GameLogMessage("USE_SHIELD", false);
        public GameLogMessage PlayerMustUseArrow = new GameLogMessage("USE_ARROW", false);
        public GameLogMessage PlayerMustUseCore = new GameLogMessage("USE_CORE", false);
        public GameLogMessage PlayerMustChangePlaceToUse = new GameLogMessage("TRY_PLACE", false);
        public GameLogMessage PlaceBusyByPlayer = new GameLogMessage("BUSY_BY_PLAYER", false);
        public GameLogMessage NpcHaveNotAvailableTask = new GameLogMessage("NO_TASKS_AVAILABLE", false);
        public GameLogMessage NpcTasksIsFinished = new GameLogMessage("TASKS_FINISHED", false);
        public GameLogMessage ChestIsFull = new GameLogMessage("CHEST_FULL", false);
        public GameLogMessage DragonIsNotAvailable = new GameLogMessage("DRAGON_NOT_AVAILABLE", false);
        public GameLogMessage DragonIsCharging = new GameLogMessage("WAIT_CHARGE", false);
        public GameLogMessage ItemAdded = new GameLogMessage("GAMELOG_ADDITEM", false);
    }

    [Serializable]
    public class GameLogMessage
    {
        /// <summary>
        /// Serializable pair editable in the inspector; the field defaults and the constructor's
        /// optional argument both make CanRepeated true unless stated.
        /// </summary>
        public string MessageId = string.Empty;
        public bool CanRepeated = true;
        /// <summary>
        /// Declaring the two-argument constructor removes C#'s implicit parameterless one, so an
        /// explicit empty one keeps it available.
        /// </summary>
        public GameLogMessage() { }
        public GameLogMessage(string theMessageId, bool theCanRepeated = true)
        {
            this.MessageId = theMessageId;
            this.CanRepeated = theCanRepeated;
        }
    }
}
