/*
 * Union editor that, when asked for its editors, creates the food-building, castle and workshop
 * editors in that order, each named after its entry in the local name array.
 */
using Quavetro.Game.Utils;

namespace Quavetro.Game.Utils
{
    public class GEBuildingUnion : GEUnion
    {
        public GEBuildingUnion(string name) : base(name)
        {
        }

        protected override void InitializeEditors()
        {
            string[] editorNames = { "FoodBuilding", "Castle", "Workshop" };
            editors.Add(new GEBuilding(editorNames[0]));
            editors.Add(new GECastles(editorNames[1]));
            editors.Add(new GEWorkshops(editorNames[2]));
        }
    }
}
