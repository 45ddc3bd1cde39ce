/*
 * Links a team to one actor by a persisted actor id and resolves the Actor object lazily from the
 * game session, which it reaches through its parent Team.
 */
using System;

using Engine.Common;
using Engine.Storage;

using UnityEngine;

using Quavetro.Game.Actors;
using Quavetro.Game.Items;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Quavetro.Game.Session;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.Teams
{
    /// <summary>
    /// Only the actor id is saved, while the Actor reference is a cache rebuilt by UpdateActor.
    /// </summary>
    public class TeamMember : DataBlock, IChild, IDisposable
    {
        //Variables(16)---------------------------------------------------------
        private Team mParent;
        //ports
        private ushort mActorId = Team.InvalidId;
        //instances
        private Actor mActor;
        //Constructors and Destructor-------------------------------------------
        public TeamMember() { }

        object IChild.Parent
        {
            get
            {
                return mParent;
            }
            set
            {
                // A parent that is not a Team becomes null, which leaves GameSession null and
                // stops actor resolution.
                mParent = value as Team;
            }
        }

        //Properties------------------------------------------------------------
        #region Public properties
        public ushort ActorId
        {
            get
            {
                return mActorId;
            }

            set
            {
                mActorId = value;
            }
        }

        /// <summary>
        /// Resolves on every read; this is null while no session is reachable or when the id
        /// matches no actor.
        /// </summary>
        public Actor Actor
        {
            get
            {
                UpdateActor();
                return mActor;
            }
        }

        public Team Parent
        {
            get
            {
                return mParent;
            }
        }

        public IGameSession GameSession
        {
            get
            {
                return mParent != null ? mParent.GameSession : null;
            }
        }
        #endregion//Public properties
        //Public methods--------------------------------------------------------
        public override void ReadData(BlockReader reader)
        {
            // Reads the single field in the same order that WriteData writes it.
            base.ReadData(reader);
            reader.TryRead(out mActorId);
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);
            writer.Write(mActorId);
        }

        /// <summary>
        /// Drops only the cached actor; ActorId is kept, so the link can be resolved again later.
        /// </summary>
        public void Dispose()
        {
            mActor = null;
        }

        /// <summary>
        /// Without a session the current cache is kept. A cached actor whose Id still matches is
        /// reused; otherwise the session is queried, and the result may be null.
        /// </summary>
        public void UpdateActor()
        {
            var aGameSession = GameSession;
            if (aGameSession == null)
            {
                return;
            }

            if (mActor != null && mActor.Id == mActorId)
            {
                return;
            }

            mActor = aGameSession.Actors.GetActor(mActorId);
        }
        //Private methods-------------------------------------------------------
    }
}//namespace Quavetro
