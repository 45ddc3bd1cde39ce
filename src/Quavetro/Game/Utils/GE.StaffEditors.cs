/*
 * Groups the actor, bot, team and skill editors under one GEUnion, adding them in that order when
 * the union initializes.
 */
using UnityEngine;
using Engine.Common;

using Quavetro.Game.Actors;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
    public class GEStaff : GEUnion
    {
        public GEStaff(string name) : base(name)
        { }
        
        protected override void InitializeEditors()
        {
            editors.Add(new GEActors("Actors"));
            editors.Add(new GEBots("Bots"));
            editors.Add(new GETeams("Teams"));
            editors.Add(new GESkills("Skills")); 
        }
    } //GEStaff
} //Quavetro.Game.Utils
