/*
 * Puts the GEDifferent, chest and trophy editors under one union entry, adding them in that order.
 */
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;

namespace Quavetro.Game.GameEditor
{
    public class GEOther : GEUnion
    {
        public GEOther(string name) : base(name)
        {
        }

        protected override void InitializeEditors()
        {
            editors.Add(new GEDifferent());

            editors.Add(new GEChests());
            editors.Add(new GETrophies());
        }
    }
}
