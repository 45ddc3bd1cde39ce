/*
 * Extends the message panel for ultimatum messages. On each state refresh it fills the requested
 * ingredient slot for the current actor and writes the record's remaining time into a child text
 * named Timer. Between refreshes, a TimeQuant fed with the frame delta raises its quant event, and
 * the handler rewrites the timer text so the countdown keeps moving without invalidating the whole
 * panel.
 */
using Engine;
using Engine.Attributes;
using Engine.Common;
using Engine.Components;
using Engine.Components.Extenstions;
using Quavetro.Game.Actors;
using Quavetro.Game.Journals;
using Quavetro.Game.Settings;
using TMPro;
using UnityEngine;

namespace Quavetro.Game.UI.Message
{
    public class UltimatumPanel : MessagePanel
    {
        [FieldName("Request Ingredient")]
        [SerializeField]
        private IngredientComponent mRequestIngredient;

        private TextMeshProUGUI mTimerTextMesh;

        private readonly TimeQuant mTimeQuant;

        public UltimatumPanel()
        {
            // Created once here so that it already exists when OnExpose subscribes to it.
            mTimeQuant = new TimeQuant(1f, true);
        }

        protected override void OnExpose()
        {
            base.OnExpose();
            mTimerTextMesh = gameObject.FindRecursive<TextMeshProUGUI>("Timer");
            mTimeQuant.QuantEvent += OnQuant;
        }

        protected override void OnDispose()
        {
            mTimerTextMesh = null;
            mTimeQuant.Dispose();
            base.OnDispose();
        }

        protected override void Update()
        {
            // The quant receives the real frame delta each frame, which is what drives OnQuant.
            mTimeQuant.Update(Time.deltaTime);
            base.Update();
        }

        private void OnQuant(float theDelta)
        {
            if (mMessage == null)
            {
                return;
            }
            UpdateRecordTimer();
        }

        protected override void OnUpdateState()
        {
            base.OnUpdateState();
            // Any other message type gets only the base text update.
            var ultimatumMessage = mMessage as UltimatumMessage;
            if (ultimatumMessage == null)
            {
                return;
            }
            if (mRequestIngredient != null)
            {
                mRequestIngredient.SetItem(ultimatumMessage.Request.ItemId, ultimatumMessage.Request.ItemCount, mActor);
            }
            UpdateRecordTimer();
        }

        private void UpdateRecordTimer()
        {
            // If either is missing, the timer text stays as it is, for example before a record has
            // been assigned.
            if (mTimerTextMesh == null || mRecord == null)
            {
                return;
            }
            mTimerTextMesh.SetText(mRecord.RemainingTimeText);
        }
    }
}
