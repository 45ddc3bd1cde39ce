/*
 * A sorted editor for Kernel.GameBalance.Stories. Each story shows its id, type, loop and
 * auto-start flags and journal order, then its key events. A Story is itself a sorted list of
 * KeyEvent items with uint ids; Add, Remove and Sort buttons act on it, and Add and Remove re-sort
 * it. One selected index, mKeyEventIndex, is shared by all stories. Clicking an event header
 * selects it, tints it yellow and makes it the target of Remove.
 */
using System;

using UnityEngine;
using Engine;
using Engine.Common;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
    public class GEStories : GESortedList<string, Story>
    {
        /// <summary>
        /// A value of -1 means no key event is selected. The index is shared across stories, so it
        /// may not fit the story being drawn.
        /// </summary>
        protected int mKeyEventIndex = -1;

        public GEStories(string name) : base(name)
        {
			mList = Kernel.GameBalance.Stories;
			mTitle = "Stories";
        } //GEStories

        /// <summary>
        ///  GetItemName.
        /// </summary>
        protected override string GetItemName(Story theItem)
        {
            return string.Format("{0}", theItem.Id);
        } //GetItemName

        /// <summary>
        ///  DrawItem.
        /// </summary>
        public override void DrawItem(Story theStory, int theIndex)
        {
            ((IOwnerId<string>)theStory).Id = Field<string>("Story Id", theStory.Id);
            theStory.StoryType = FieldEnum<StoryType>("Story Type", theStory.StoryType);
            theStory.Loop = Field<bool>("Story Loop", theStory.Loop);
            theStory.AutoStart = Field<bool>("Story Auto Start", theStory.AutoStart);
            theStory.OrderIndex = Field<int>("Order Index in journal", theStory.OrderIndex);

            DrawEventKeys(theStory, theIndex);
        } //DrawItem

        private void DrawEventKeys(Story theStory, int theIndex)
        {
            GEBeginIndent();
            if (GUILayout.Button("Add", GEMain.buttonsSkin.button))
            {
                KeyEvent aKeyEvent = new KeyEvent();
                ((IOwnerId<uint>)aKeyEvent).Id = theStory.GetUniqueItemId();
                theStory.Add(aKeyEvent);
                theStory.Sort();
                mKeyEventIndex = theStory.IndexOf(aKeyEvent);
            } //if
            // The range check keeps an index left over from another story, or from a shorter list,
            // away from RemoveAt. The label shows the event's id rather than its index.
            if (mKeyEventIndex >= 0 && mKeyEventIndex < theStory.Count && GUILayout.Button(string.Format("Remove '{0}'", theStory[mKeyEventIndex].Id), GEMain.buttonsSkin.button))
            {
                theStory.RemoveAt(mKeyEventIndex);
                theStory.Sort();
            } //if
            if (GUILayout.Button("Sort", GEMain.buttonsSkin.button))
            {
                // A manual sort is available because editing an event's id in DrawStoryKey does
                // not reorder the list.
                theStory.Sort();
            } //if
            GEEndIndent();

            //Draw KeyEvents.
            for (int i = 0; i < theStory.Count; ++i)
            {
                KeyEvent aKeyEvent = theStory[i];
                ++IndentLevel;
                bool aFoldout;
                // The GUI color is restored after the header so the yellow tint marks only the
                // selected event.
                Color aColor = GUI.color;
                bool isSelected = mKeyEventIndex == i;
                GUI.color = isSelected ? Color.yellow : aColor;
                // The key joins the story index and the event index, for example "1 3", so each
                // event folds separately per story.
                if (Foldout(GetKeyEventName(aKeyEvent), theIndex + " " + i, out aFoldout))
                    mKeyEventIndex = i;
                GUI.color = aColor;

                if (aFoldout)
                {
                    ++IndentLevel;
                    DrawStoryKey(aKeyEvent, i);
                    --IndentLevel;
                } //if
                --IndentLevel;
            } //for
        } //DrawEventKeys

        public string GetKeyEventName(KeyEvent theKeyEvent)
        {
            // The header reads id, message id and delay in hours, for example "5 intro 2".
            return string.Format("{0} {1} {2}", theKeyEvent.Id, theKeyEvent.MessageId, theKeyEvent.Delay);
        } //GetKeyEventName

        private void DrawStoryKey(KeyEvent theKeyEvent, int anIndex)
        {
            ((IOwnerId<uint>)theKeyEvent).Id = Field<uint>("Id", theKeyEvent.Id);
            theKeyEvent.MessageId = Field<string>("Message Id", theKeyEvent.MessageId);
            theKeyEvent.Delay = Field<int>("Delay (Hours)", theKeyEvent.Delay);
            theKeyEvent.Urgent = Field<bool>("Urgent", theKeyEvent.Urgent);
            theKeyEvent.Storable = Field<bool>("Storable", theKeyEvent.Storable);
        } //DrawStoryKey
    } //GEStories
} //Quavetro.Game.Utils
