/*
 * Renders one journal record as a list row: a title text id, a rich-text description line with the
 * author and status, and an icon picked by the record's story id. Assigning Record raises the
 * invalid-state flag, and OnUpdateState redraws through UpdateRecord. A TimeQuant ticked from
 * Update with the frame delta also calls UpdateRecord through OnQuant, but only for Task and
 * Ultimatum messages, so their remaining-time text keeps moving while the record itself is
 * unchanged. Select and Deselect only toggle the highlight object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quavetro.Game.Journals;
using Quavetro.Game.Settings;
using Engine.Attributes;
using Engine.Common;
using Engine.Components.Extenstions;
using Engine.UI;
using UnityEngine;
using UnityEngine.UI;
using Message = Quavetro.Game.Settings.Message;

namespace Quavetro.Game.UI.Hero
{
    public class JournalRecord : Engine.Components.StateComponent
    {
        /// <summary>
        /// Pairs a story id with the sprite shown for it; entries are filled in the inspector
        /// through the serialized mIcons list.
        /// </summary>
        [Serializable]
        public class IconData
        {
            public string StoryId;
            public Sprite Sprite;
        }

        [Engine.Attributes.FieldName("Icon Image"), SerializeField]
        private Image mIconImage;

        [Engine.Attributes.FieldName("Title Label"), SerializeField]
        private TextLabel mTitleLabel;

        [Engine.Attributes.FieldName("Description Label"), SerializeField]
        private TextLabel mDescriptionLabel;

        [FieldName("Hilight Canvas Group"), SerializeField]
        private CanvasGroup mHilightGroup;
        private readonly TimeQuant mTimeQuant = new TimeQuant();
        private Record mRecord;
        
        [SerializeField]
        private List<IconData> mIcons = new List<IconData>();

        /// <summary>
        /// Reads and writes the title label's text id directly; with no title label it reads as an
        /// empty string and writes are ignored.
        /// </summary>
        public string TextId
        {
            get
            {
                return this.mTitleLabel != null ? this.mTitleLabel.TextId : string.Empty;
            }
            set
            {
                if (this.mTitleLabel != null)
                {
                    this.mTitleLabel.TextId = value;
                }
            }
        }

        public Record Record
        {
            get
            {
                return this.mRecord;
            }
            set
            {
                // Reassigning the same record returns early, so it does not mark the row for a
                // redraw.
                if (ReferenceEquals(this.mRecord, value))
                {
                    return;
                }

                this.mRecord = value;
                this.mInvalidState = true;
            }
        }

        protected override void OnExpose()
        {
            this.mTimeQuant.Expose();
            // Period is set to 1 before Start, in the same units as the Time.deltaTime the quant
            // receives in Update.
            this.mTimeQuant.Period = 1f;
            this.mTimeQuant.Start();
            this.mTimeQuant.QuantEvent += this.OnQuant;

            // Each reference not wired in the inspector is looked up by child name under this
            // object, and these lookups finish before base.OnExpose runs.
            if (this.mTitleLabel == null)
            {
                this.mTitleLabel = this.gameObject.FindRecursive<TextLabel>("Title");
            }

            if (this.mDescriptionLabel == null)
            {
                this.mDescriptionLabel = this.gameObject.FindRecursive<TextLabel>("Description");
            }

            if (this.mIconImage == null)
            {
                this.mIconImage = this.gameObject.FindRecursive<Image>("Image");
            }

            if (this.mHilightGroup == null)
            {
                this.mHilightGroup = this.gameObject.FindRecursive<CanvasGroup>("Highlight");
            }

            base.OnExpose();
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            this.mTimeQuant.Dispose();
            this.mRecord = null;
        }
        
        protected override void Update()
        {
            base.Update();
            this.mTimeQuant.Update(Time.deltaTime);
        }

        protected override void OnUpdateState()
        {
            Debug.LogFormat("OnUpdateState");
            this.UpdateRecord();
        }

        protected override void OnEnable()
        {
            // Raising the flag before base.OnEnable marks a row that was disabled and enabled
            // again for a redraw, even when its record did not change.
            this.mInvalidState = true;
            base.OnEnable();
        }

        private void OnQuant(float theDelta)
        {
            // Rows without a record or message are left as they are here; only OnUpdateState or an
            // explicit UpdateRecord call clears them.
            if (this.mRecord == null || this.mRecord.Message == null)
            {
                return;
            }

            switch (this.mRecord.Message.Type)
            {
                case MessageType.Task:
                case MessageType.Ultimatum:
                    this.UpdateRecord();
                    break;
            }
        }

        public void UpdateRecord()
        {
            if (this.mRecord != null && this.mRecord.Message != null)
            {
                if (this.mTitleLabel != null)
                {
                    this.mTitleLabel.TextId = this.mRecord.Message.TitleId;
                }

                if (this.mDescriptionLabel != null)
                {
                    var sb = new StringBuilder();
                    // For an Ultimatum record that is also complete, this yields the author name,
                    // then " | {Ultimatum} " with the remaining-time text, then " | {Complete} ",
                    // each part wrapped in its own color tags.
                    sb.Append("<i><#07a4e7>").Append(this.mRecord.GetAuthorName()).Append("</i></color>");
                    if (this.mRecord.Message.Type == MessageType.Ultimatum)
                    {
                        sb.Append(" | ").Append("<color=red>").Append("{Ultimatum} ").Append(this.mRecord.RemainingTimeText)
                            .Append("</color>");
                    }

                    if (this.mRecord.State == RequestState.Complete)
                    {
                        sb.Append(" | ").Append("<#d06b33>").Append("{Complete} ").Append("</color>");
                    }

                    this.mDescriptionLabel.Text = sb.ToString();
                }

                if (this.mIconImage != null)
                {
                    IconData iconData = null;
                    // Plain messages always use the entry whose StoryId is "STORY" and get no
                    // fallback, so without that entry the icon sprite is set to null.
                    if (this.mRecord.Message.Type == MessageType.Message)
                    {
                        iconData = mIcons.Find(v => v.StoryId == "STORY");
                    }
                    else
                    {
                        var storyId = this.mRecord.StoryId;
                        iconData = mIcons.Find(v => v.StoryId == storyId);
                        // Unknown story ids fall back to the first list entry: with entries "A"
                        // and "B" and a record story id "C", the "A" sprite is shown; an empty
                        // list yields a null sprite.
                        if (iconData == null)
                        {
                            iconData = mIcons.Count > 0 ? mIcons[0] : null;
                        }
                    }

                    this.mIconImage.sprite = iconData != null ? iconData.Sprite : null;
                }
            }
            else
            {
                if (this.mTitleLabel != null)
                {
                    // Both the text id and the text are cleared so no earlier title remains
                    // through either property.
                    this.mTitleLabel.TextId = string.Empty;
                    this.mTitleLabel.Text = string.Empty;
                }

                if (this.mDescriptionLabel != null)
                {
                    this.mDescriptionLabel.Text = string.Empty;
                }

                if (this.mIconImage != null)
                {
                    this.mIconImage.sprite = null;
                }
            }
        }

        public void Select()
        {
            if (this.mHilightGroup != null)
            {
                // Selection shows and hides the highlight group's GameObject rather than changing
                // the group's alpha.
                this.mHilightGroup.gameObject.SetActive(true);
            }
        }

        public void Deselect()
        {
            if (this.mHilightGroup != null)
            {
                this.mHilightGroup.gameObject.SetActive(false);
            }
        }
    }
}
