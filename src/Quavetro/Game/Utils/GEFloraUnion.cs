/*
 * Combines GEPlants, titled "Plants", and GEFlora, titled "Generator", into one GEUnion, added in
 * that order.
 */
using Quavetro.Game.GameEditor;
namespace Quavetro.Game.Utils
{
    public class GEFloraUnion : GEUnion
    {
        public GEFloraUnion(string name)
            : base(name)
        {
        }
        
        protected override void InitializeEditors()
        {
            string[] editors = {"Plants", "Generator"};

            this.editors.Add(new GEPlants(editors[0]));
            this.editors.Add(new GEFlora(editors[1]));
        }
    }
}
