/*
 * Shows a localized loading label whose trailing dots appear one at a time. The localization
 * service is resolved in the constructor. Awake writes the text and starts the Run coroutine, and
 * Run then changes only how many characters are visible.
 */
namespace Quavetro.Game.Gui
{
    using UnityEngine;
    using TMPro;
    using System.Collections;
    using Engine;
    using Engine.Localization;
    using Engine.Attributes;


    public class LoadingText : MonoBehaviour
    {
        #region Fields

        ILocalization mLocalization = null;


        [SerializeField, Engine.Attributes.FieldName("Text Mesh"), UnityEngine.Serialization.FormerlySerializedAs("label")]
        TextMeshPro mTextMesh = null;

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("key"), Engine.Attributes.FieldName("Text Id")]
        string mTextId = "LOADING";

        string mDots = "...";
        #endregion
        #region Properties

        /// <summary>
        /// IsShowText reads false, and setting it does nothing, when no text mesh is assigned.
        /// </summary>
        public bool IsShowText
        {
            get { return mTextMesh != null && mTextMesh.enabled; }
            set
            {
                if (mTextMesh != null)
                    mTextMesh.enabled = value;
            }
        }

        #endregion

        public LoadingText()
        {
            mLocalization = Engine.DContainer.Resolve<ILocalization>();
        }
        #region Methods

        public void Awake()
        {
            if (mTextMesh != null)
            {
                // The coroutine starts only when a text mesh is assigned, so Run can use mTextMesh
                // without checking it.
                mTextMesh.text = mLocalization.Get(mTextId) + mDots;
                StartCoroutine(Run());
            }

        }

        #region Helpers

        private IEnumerator Run()
        {
            // k cycles 2, 1, 0, 3 and repeats, hiding that many trailing characters every 0.2 s.
            // For a 10-character text the visible count goes 8, 9, 10, 7, 8.
            int k = 3;
            while(true)
            {
                if (k > 0)
                    k--;
                else
                    k = 3;
                mTextMesh.maxVisibleCharacters = mTextMesh.text.Length - k;
                yield return new WaitForSeconds(0.2f);
            }
        }

        #endregion

        private void OnDestroy()
        {
            mLocalization = null;
        }
        #endregion
    }
}
