/*
 * Contract for tracking creatures: registering and unregistering each report success as a bool,
 * and an int id is handed out on request.
 */
using UnityEngine;

namespace Quavetro.Game.Fauna
{
    public interface ICreatureRegistrator
    {
        bool RegisterCreature(Creature theCreature);
        bool UnregisterCreature(Creature theCreature);
        int GetUniqueCreatureId();
    }

}
