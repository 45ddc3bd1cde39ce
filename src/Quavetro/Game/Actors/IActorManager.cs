/*
 * Declares the contract for the object that owns a session's actors. It can be enumerated as
 * Actor, exposes the human players, the bots and the local Player, and creates, looks up and
 * removes actors by ushort id. State can be persisted in two forms: text, through StreamReader and
 * StreamWriter, and blocks, through BlockReader and BlockWriter. Session lifecycle arrives through
 * the OnStartSession, OnSessionLoaded and OnStopSession callbacks.
 */
using Quavetro.Game.Base;
using Quavetro.Game.Bot;
using Quavetro.Game.Fauna;
using Quavetro.Game.Flora;
using Quavetro.Game.Players;
using Quavetro.Game.Profiles;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Engine.Storage;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Quavetro.Game.Actors
{
    /// <summary>
    /// Extending IEnumerable&lt;Actor&gt; lets callers use foreach over the actors directly,
    /// besides taking the GetActors list.
    /// </summary>
    public interface IActorManager : IEnumerable<Actor>, ISessionChild
    {
        Vector3 cameraTarget { get; }
        List<Player> Players { get; }
        List<BotPlayer> Bots { get; }
        GameBalance GameBalance { get; }

        MultiplayerManager Multiplayer { get; }
        bool Pause { get; set; }
        Player Player { get; }
        bool PlayerBusy { get; set; }
        ProfileManager Profiles { get; }
        ActorSettings Settings { get; }
        IGameSession GameSession { get; }

        Actor AddActor(ActorType theType);

        /// <summary>
        /// When theActorClass is omitted the bot is created as a Warrior; AddPlayer and CreateActor
        /// share that default.
        /// </summary>
        BotPlayer AddBot(string theName, Land theLand, ActorClass theActorClass = ActorClass.Warrior);

        Player AddPlayer(string theName, Land theLand, ActorClass theActorClass = ActorClass.Warrior);

        /// <summary>
        /// The non-generic IEnumerator return type is the form Unity runs as a coroutine, so
        /// generation from theActors can be stepped across frames.
        /// </summary>
        System.Collections.IEnumerator AsyncGenerator(List<ActorData> theActors);

        int AveragePlayerLevel();

        /// <summary>
        /// scene_id defaults to -1 when the caller gives no scene.
        /// </summary>
        void ChangeBotsOwner(int owner_id, int new_owner_id, int scene_id = -1);

        Actor CreateActor(string theName, ActorType theActorType, Land theLand, ActorClass theActorClass = ActorClass.Warrior);

        void Dispose();

        void Expose();

        /// <summary>
        /// Actor ids are ushort, so they range over 0..65535.
        /// </summary>
        Actor GetActor(ushort theActorId);

        List<Actor> GetActors();

        string GetFileName();

        uint GetFileVersion();

        List<Actor> GetHumanActors();

        ushort GetInvalidItemId();

        Actor GetLandlord(Land theLand);

        int GetLandlordCount(int theLocation);

        int GetMaxPlayerLevel(Land theLand);

        Actor GetRandomHumanActor();

        ushort GetUniqueItemId();

        void HairdressingSalon();

        void HourUpdate(int theDelta);

        bool InstatiatePlayer(Actor thePlayer, string thePrefabName);

        bool InstatiateSoul(Player thePlayer);

        bool IsAnyHumanPlayersOnLocation(Location theLocation);

        bool IsDragonAvailable(Banner.Color teamColor);

        bool IsHumanLandlord(Location theLocation);

        bool IsLandlord(Land theLand);

        bool IsLandOffline(Land theLand);

        bool IsPlayersSeeCreature(Fauna.Creature theCreature);

        bool IsPlayersSeePlant(Flora.Plant thePlant);

        void Load(StreamReader theReader);

        void OnSessionLoaded(IGameSession theGameSession);

        void OnStartSession(IGameSession theGameSession);

        void OnStopSession(IGameSession theGameSession);

        void PlaceActors();

        bool PlaceSoul(Player thePlayer);

        void ReadData(BlockReader reader);

        void ReloadPlayerScene();

        bool RemoveActor(ushort theActorId);

        void Save(StreamWriter theWriter);

        void Start();

        void StartActors();

        bool StartBots();

        void Stop();

        bool StopBots();

        /// <summary>
        /// GetData and SetData move data as a single string, a third form beside the streams and
        /// the blocks.
        /// </summary>
        string GetData();

        void Update(float theDelta);

        void UpdateBotInstances();

        void WriteData(BlockWriter writer);

        bool CheckSafeFlag();

        void SetData(string v);
    }

}
