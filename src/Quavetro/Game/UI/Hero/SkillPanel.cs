/*
 * Shows a hero actor's skills: experience bars with one highlighted selection, skill buttons whose
 * state depends on the actor's levels, and labels describing the selected skill. DecoratorSkill
 * wraps one bar: Setup finds its child images and builds a paused highlight tween, and a
 * SkillLevel change marks it dirty so Update resizes the bar. SkillPanel sets up every decorator
 * in Awake. OnUpdateState refreshes the buttons, the bars and the description, in that order.
 * Selection changes reach SelectBar from SkillComponent, from arrow input, or from
 * EventSelectExperienceBar.
 */
using System;
using System.Linq;
using DG.Tweening;
using Engine;
using Engine.Common;
using Engine.Components;
using Engine.Components.Extenstions;
using Engine.Localization;
using Engine.UI.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Quavetro.Game.Actors;
using Quavetro.Game.Input;
using Quavetro.Game.Settings;
using Engine.UI;
using Quavetro.Game.Utils;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.UI.Hero
{
    /// <summary>
    /// SkillGO needs the children Progress (whose first child is the bar ending), Selector with a
    /// CanvasGroup, and Label with a TextLabel.
    /// </summary>
    [Serializable]
    class DecoratorSkill
    {
        public GameObject SkillGO;
        public SkillType skillType;

        Image mBarProgress;
        Image mBarEnding;
        Image mBarSelector;
        Tween mAnimationHighlight;

        /// <summary>
        /// What level is active here?
        /// </summary>
        int mSkillLevel = 0;
        public int SkillLevel
        {
            get { return mSkillLevel; }
            set
            {
                if (mSkillLevel == value)
                {
                    return;
                }


                // Save the state
                this.mSkillLevel = value;
                this.mInvalidState = true;
            }
        }

        bool mInvalidState = true;

        /// <summary>
        /// Width in UI units of a full bar; OnUpdateState scales it by level/10.
        /// </summary>
        float mLengthTotal = 826f;

        public string nameID;

        public void Setup()
        {
            mBarProgress = SkillGO.transform.Find("Progress")
                .GetComponent<UnityEngine.UI.Image>();

            // Endings
            mBarEnding = mBarProgress.transform.GetChild(0)
                .GetComponent<UnityEngine.UI.Image>();

            // Selector
            mBarSelector = SkillGO.transform.Find("Selector")
                .GetComponent<UnityEngine.UI.Image>();

            TextMeshProUGUI skillNameLabel = SkillGO.transform
                .Find("Label")
                .GetComponent<TextMeshProUGUI>();

            // Highlight: the selector fades in and grows to 358 x 64.4 over 0.25 s while the label
            // turns white over 0.2 s. The tween is kept alive and paused so DoHighlight can replay
            // and reverse it, and it runs on unscaled time.
            mAnimationHighlight = DOTween.Sequence()
                .Append(mBarSelector.GetComponent<CanvasGroup>().DOFade(1, 0.25f))
                .Join(mBarSelector.rectTransform.DOSizeDelta(new Vector2(358f, 64.400005f), 0.25f))
                .Join(skillNameLabel.DOColor(Color.white, 0.2f))
                .SetAutoKill(false)
                .SetUpdate(true)
                .OnKill(() =>
                {
                    mAnimationHighlight = null;
                })
                .Pause();

            nameID = skillNameLabel.GetComponent<TextLabel>().TextId;
        }

        public void Update()
        {
            if (!mInvalidState)
            {
                return;
            }

            mInvalidState = false;
            OnUpdateState();
        }

        /// <summary>
        /// Restart replays the highlight from its start; PlayBackwards runs it in reverse to
        /// unhighlight from wherever it is.
        /// </summary>
        public void DoHighlight(bool toggle)
        {
            if (toggle)
            {
                mAnimationHighlight.Restart(true, -1);
            }
            else
            {
                mAnimationHighlight.PlayBackwards();
            }
        }

        void OnUpdateState()
        {
            this.mBarEnding.gameObject.SetActive(mSkillLevel > 0);

            // Level maps linearly onto the bar. Level 5 gives 5/10 × 826 = 413, level 10 fills all
            // 826, and level 0 gives zero width with the ending hidden. The ending is moved to x =
            // width so it sits at the bar's tip.
            float new_width = (mSkillLevel / 10f) * mLengthTotal;
            // Set size
            this.mBarProgress.rectTransform
                .sizeDelta = new Vector2(new_width, 12);

            // Set Position
            this.mBarEnding.rectTransform
                .anchoredPosition = new Vector3(new_width, 0f, 0f);
        }

        private void bez()
        {
            mAnimationHighlight = null;
        }
    }

    public class SkillPanel : StatePanel
    {
        [SerializeField]
        TextMeshProUGUI labelExperience;

        [SerializeField]
        TextMeshProUGUI labelName;

        [SerializeField]
        TextMeshProUGUI labelDescJob;

        [SerializeField]
        DecoratorSkill[] mDecoratorSkills;

        [SerializeField]
        ComponentDecorateSkill[] mDecoratorSkillsComponents;

        InputManager mInput;

        Actor mActor;

        /// <summary>
        /// Changing the actor marks the state invalid so the panel redraws for the new actor;
        /// assigning the same actor again does nothing.
        /// </summary>
        public Actor Actor
        {
            get { return mActor; }
            set
            {
                if (this.mActor != value)
                {
                    this.mActor = value;
                    this.mInvalidState = true;
                }
            }
        }

        ILocalization localization;

        DecoratorSkill mDecoratorSkillSelected;

        protected override void Awake()
        {
            base.Awake();
            mInput = DContainer.Resolve<InputManager>();
            localization = DContainer.Resolve<ILocalization>();
            for (int i = 0; i < mDecoratorSkills.Length; i++)
            {
                mDecoratorSkills[i].Setup();
            }

            // Bar 5 is the default selection, so mDecoratorSkills needs at least six entries.
            mDecoratorSkillSelected = mDecoratorSkills[5];
        }

        private void Start()
        {
            UpdateSkills();
        }


        protected override void OnEnable()
        {
            base.OnEnable();
            this.InvalidateState();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Reverses the selected bar's highlight so it is not left lit while the panel is
            // disabled.
            mDecoratorSkillSelected.DoHighlight(false);
        }

        protected override void OnExpose()
        {
            base.OnExpose();
            // Skill buttons are gathered on expose and dropped on dispose; UpdateSkills does
            // nothing while this array is null.
            this.mDecoratorSkillsComponents = this.GetComponentsInChildren<ComponentDecorateSkill>();
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            this.mDecoratorSkillsComponents = null;
        }

        protected override void Update()
        {
            base.Update();
            UpdateInput();
        }

        private void UpdateInput()
        {
            // Only frames with arrow input continue. If the selected object is a skill button, its
            // row selects the matching bar and its Hover is called, keeping the bar in step with
            // keyboard or gamepad navigation.
            if (mInput.GetAxis(InputMap.HorizontalArrow) == 0 &&
                mInput.GetAxis(InputMap.VerticalArrow) == 0)
            {
                return;
            }

            GameObject go = EventSystem.current.currentSelectedGameObject;
            if(!go)
            {
                return;
            }

            ComponentDecorateSkill skill = go.GetComponent<ComponentDecorateSkill>();
            if (!skill)
            {
                return;
            }

            EventSelectSkillButton(skill.row);
            skill.Hover();
        }

        /// <summary>
        /// Bar levels and the selected bar are refreshed before SetDescription reads them.
        /// </summary>
        protected override void OnUpdateState()
        {
            UpdateSkills();
            UpdateSkillDecorators();
            SetDescription();
        }

        void UpdateSkills()
        {
            if (this.mDecoratorSkillsComponents == null || this.mActor == null)
            {
                return;
            }

            foreach (ComponentDecorateSkill c in this.mDecoratorSkillsComponents)
            {
                // The GameObject name is the skill id. A slot named "SKILL" stands for the actor's
                // class: it is renamed to the upper-cased class name, so later passes look up that
                // id directly.
                string skill_id = c.name;

                // Check if we are interested in this slot
                if (skill_id == "SKILL")
                {
                    skill_id = this.mActor.ActorClass.ToString().ToUpper();
                    c.name = skill_id;
                }

                // Look for the component
                TipOwner t = c.GetComponent<TipOwner>();
                GameBalance gameBalance = Actor.GameBalance;
                Skill skill_data = gameBalance.Skills.Get(skill_id);

                if (t != null)
                {
                    string text = skill_data != null ?skill_data.GetDescription() : string.Empty; 

                    if(mActor != null)
                    {
                        text = TagProccessor.ProccessText(text, mActor.EvalTag);
                    }

                    t.Text = text;
                }


                int level = skill_data != null ? this.mActor.Experience.GetSkillLevel(skill_data.Type) : 0;
                // A button is Active when the skill has data, a type other than None, and an actor
                // level of at least its cost. For example, with cost 3, level 3 is Active and
                // level 2 is Inactive. Missing data counts as level 0 and Inactive.
                if (skill_data != null && skill_data.Type != SkillType.None && level >= skill_data.Cost)
                {
                    c.state = ComponentDecorateSkill.States.Active;
                }
                else
                {
                    c.state = ComponentDecorateSkill.States.Inactive;
                }

                c.UpdateState();
            }
        }

        void UpdateSkillDecorators()
        {
            for (int i = 0; i < mDecoratorSkills.Length; i++)
            {
                DecoratorSkill decorator = mDecoratorSkills[i];

                // Index i is cast to SkillType, so the decorators must be ordered to match the
                // enum's values; without an actor every level is 0.
                decorator.SkillLevel = mActor != null ? mActor.Experience.GetSkillLevel((SkillType)i) : 0;
                decorator.skillType = (SkillType)i;
                decorator.Update();

                // Look for some components

                TipOwner t = decorator.SkillGO.transform.parent.gameObject.FindRecursive<TipOwner>();
                if (t != null && mActor != null)
                {
                    t.TagHandler = mActor.EvalTag;
                    t.Refresh();
                    // While an actor is set and the bar has a TipOwner, each refresh highlights
                    // bar 5 and makes it the selection again.
                    if (i == 5)
                    {
                        decorator.DoHighlight(true);
                        mDecoratorSkillSelected = decorator;
                    }
                }
            }
        }

        public void OnActivateSkill(SkillComponent theSkillComponent)
        {
            ComponentDecorateSkill skill = theSkillComponent.GetComponent<ComponentDecorateSkill>();
            // Only Inactive buttons are promoted to Active; Disabled and Active ones are left as
            // they are.
            if (skill.state != ComponentDecorateSkill.States.Inactive)
            {
                return;
            }

            skill.state = ComponentDecorateSkill.States.Active;
        }

        GameObject ReturnBar(int index)
        {
            return mDecoratorSkills[index].SkillGO;
        }

        void SelectBar(GameObject go)
        {
            // Bars are matched by instance id, and go must be one of the decorators' SkillGO.
            // Picking the already selected bar returns early, so its highlight is not replayed.
            DecoratorSkill decorator
                = Array.Find(mDecoratorSkills, b => b.SkillGO.GetInstanceID() == go.GetInstanceID());

            // If we are already in the bar, return
            if (mDecoratorSkillSelected.SkillGO.GetInstanceID() == decorator.SkillGO.GetInstanceID())
            {
                return;
            }

            mDecoratorSkillSelected.DoHighlight(false);
            decorator.DoHighlight(true);
            mDecoratorSkillSelected = decorator;
            SetDescription();
        }

        void SetDescription()
        {
            if (mActor == null)
            {
                return;
            }

            // The pooled handler is freed right after the experience line is built. val1 is the
            // current experience in the selected skill and val2 the amount for the next level,
            // both substituted into the SKILL_NEXTLEVEL text.
            CustomTagHandler tagHandler = CustomTagHandler.Pool.Allocate();;
            tagHandler.Set("val1", mActor.Experience.GetSkillExperience(mDecoratorSkillSelected.skillType).ToString());
            tagHandler.Set("val2", mActor.Experience.GetSkillNextLevelExperience(mDecoratorSkillSelected.skillType).ToString());

            string key = localization.Get("SKILL_NEXTLEVEL");
            this.labelExperience.text = TagProccessor.ProccessText(key, tagHandler.EvalTag);


            CustomTagHandler.Pool.Free(tagHandler);


            int level = mDecoratorSkillSelected.SkillLevel;
            // At level 3 the label reads the localized name, " - ", the localized SKILL_LEVEL text
            // and " 3"; at level 0 only the name is shown.
            string s = level > 0
                ? localization.Get(mDecoratorSkillSelected.nameID) + " - " + localization.Get("SKILL_LEVEL") + " " + level
                : localization.Get(mDecoratorSkillSelected.nameID);
            this.labelName.text = s;

            // The key is SKILL_DESC plus the upper-cased SkillType name. It is followed on a new
            // line by an opening italic tag and the SKILL_DESCJOBEND text.
            key = "SKILL_DESC" + mDecoratorSkillSelected.skillType.ToString().ToUpper();
            s = localization.Get(key);
            s = s + "\n<i>" + localization.Get("SKILL_DESCJOBEND");

            this.labelDescJob.text = s;
        }

        public void EventSelectSkillButton(int row)
        {
            SelectBar(mDecoratorSkills[row].SkillGO);
        }

        public void EventSelectExperienceBar(GameObject go)
        {
            SelectBar(go);
        }
    }
}
