/*
 * Holds the hole and bush transforms of a scene and registers itself with the session's fauna as
 * its HolesContainer on Awake. Each lookup, by x value or by a transform's x, picks the refuge
 * nearest along the x axis on one side of that position. All four public lookups share
 * TryGetNearestRefuge and report through its bool result whether anything was found.
 */
using UnityEngine;
using Engine;
using Engine.Attributes;

using Quavetro.Game.Fauna;
using Quavetro.Game.Session;

namespace Quavetro.Game.Entities
{
    public class HavenContainer : MonoBehaviour
    {
        public Transform[] holes;
        public Transform[] bushes;

        private void Awake()
        {
            IGameSession gameSession = DContainer.Resolve<IGameSession>();
            // Registration is skipped when the session has no fauna.
            if(gameSession.Fauna != null)
            {
                gameSession.Fauna.HolesContainer = this;
            }
        }
        public bool GetNearestHole(float x, bool theDirection, out Transform theRefuge)
        {
            return TryGetNearestRefuge(this.holes, x, theDirection, out theRefuge);
        }

        public bool GetNearestBush(float x, bool theDirection, out Transform theRefuge)
        {
            return TryGetNearestRefuge(this.bushes, x, theDirection, out theRefuge);
        }

        public bool GetNearestHole(Transform obj, bool theDirection, out Transform theRefuge)
        {
            return TryGetNearestRefuge(this.holes, obj.position.x, theDirection, out theRefuge);
        }

        public bool GetNearestBush(Transform obj, bool theDirection, out Transform theRefuge)
        {
            return TryGetNearestRefuge(this.bushes, obj.position.x, theDirection, out theRefuge);
        }

        /// <summary>
        /// theDirection true keeps refuges at or right of x, false at or left of x; one exactly at
        /// x passes both. Example: refuges at 2, 5 and 9 with x = 4 give 5 for true and 2 for
        /// false. The strict less-than keeps the earlier array entry on equal distance.
        /// </summary>
        private bool TryGetNearestRefuge(Transform[] objs, float x, bool theDirection, out Transform theRefuge)
        {
            theRefuge = null;

            // An empty array leaves theRefuge null, so the method returns false.
            if(objs.Length > 0)
            {
                float closes = float.MaxValue;
                for (int i = 0; i < objs.Length; i++)
                {
                    var refugePosition = objs[i].position;
                    if (theDirection && refugePosition.x < x)
                    {
                        continue;
                    }
                    if (!theDirection && refugePosition.x > x)
                    {
                        continue;
                    }

                    if (Mathf.Abs(refugePosition.x - x) < closes)
                    {
                        theRefuge = objs[i];
                        closes = Mathf.Abs(refugePosition.x - x);
                    }
                }
            }

            // False also when every refuge lies on the other side of x.
            return theRefuge != null;
        }
    }
}
