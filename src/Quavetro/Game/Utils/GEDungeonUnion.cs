/*
 * Editor group whose InitializeEditors adds a caves editor, then a dungeons editor, to the
 * inherited editors list.
 */
namespace Quavetro.Game.Utils
{
    public class GEDungeonUnion : GEUnion
    {
        public GEDungeonUnion(string name)
            : base(name)
        {
        }

        protected override void InitializeEditors()
        {
            string[] nameEditors = { "Caves", "Dungeons" };

            editors.Add(new GECaves(nameEditors[0]));
            editors.Add(new GEDungeons(nameEditors[1]));
        }
    }
}
