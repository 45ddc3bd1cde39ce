/*
 * Puts the message and story editors under the quest union, naming each one from the local names
 * array.
 */
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Engine.Localization;

namespace Quavetro.Game.GameEditor
{
    public class GEQuestUnion : GEUnion
    {
        public GEQuestUnion(string name) : base(name)
        {
        }

        protected override void InitializeEditors()
        {
            string[] theEditorNames =
            {
                "Messages",
                "Stories",
                "Tasks"
            };

            // Each editor's name comes from its index in theEditorNames, so reordering that array
            // renames these editors.
            editors.Add(new GEMessages(theEditorNames[0]));
            editors.Add(new GEStories(theEditorNames[1]));
        }
    }
}
