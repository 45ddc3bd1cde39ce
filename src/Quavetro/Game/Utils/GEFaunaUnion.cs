/*
 * Gathers the fauna-related editors under one union: creatures, troops, generators and other
 * fauna.
 */
namespace Quavetro.Game.Utils
{
    public class GEFaunaUnion : GEUnion
    {
        public GEFaunaUnion(string name)
            : base(name)
        {
        }
        
        protected override void InitializeEditors()
        {
            // Names are matched to editors by position, so "Generators" becomes the name of the
            // GEFauna editor.
            string[] editors = {"Creatures", "Troops", "Generators", "Other", "Animations"};

            this.editors.Add(new GECreatures(editors[0]));
            this.editors.Add(new GETroops(editors[1]));
            this.editors.Add(new GEFauna(editors[2]));
            this.editors.Add(new GEFaunaOther(editors[3]));
        }
    }
}
