/*
 * Groups four RPG data editors under one GEUnion, for characteristics, variables, entity
 * descriptions and effects, and adds them in that order when the union initializes its editors.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.Settings;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Utils
{
    public class GERpgs : GEUnion
    {
        public GERpgs(string name) : base(name)
        { }

        protected override void InitializeEditors()
        {
            editors.Add(new GECharacteristics("Characteristics"));
            editors.Add(new GEVariables("Variables"));
            editors.Add(new GEEntityDescriptions("Entities"));
            editors.Add(new GEEffects("Effects"));
        }
    } //GERpgs
} //Quavetro.Game.Utils
