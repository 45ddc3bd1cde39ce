/*
 * Groups several child editors under one editor, with a row of foldouts that picks which children
 * are drawn. Subclasses fill the editors list in InitializeEditors, which Initialize calls after
 * the base setup. DrawTop draws the foldout panel, then DrawTop and DrawUI forward only to
 * children whose foldout is visible. Load and Save go to every child, visible or not.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quavetro.Game.Utils
{
    public class GEUnion : GEEditor
    {
        /// <summary>
        /// Filled by subclasses in InitializeEditors; its order sets the order of the foldouts and
        /// of the drawing.
        /// </summary>
        protected List<GEEditor> editors = new List<GEEditor>();

        public GEUnion(string name) : base(name)
        {
        }

        protected virtual void InitializeEditors()
        {
        }

        protected override void Initialize()
        {
            base.Initialize();

            InitializeEditors();
        }

        public override void DrawUI()
        {
            base.DrawUI();
            for (int i = 0; i < editors.Count; i++)
            {
                if(IsFoloutVisible(editors[i].EditorName))
                    editors[i].DrawUI();
            }
        }

        public override void DrawTop()
        {
            base.DrawTop();
            DrawFoldoutPanel();

            for (int i = 0; i < editors.Count; i++)
            {
                if (IsFoloutVisible(editors[i].EditorName))
                    editors[i].DrawTop();
            }
        }

        private void DrawFoldoutPanel()
        {
            GUILayout.BeginVertical();
            GUILayout.BeginHorizontal();
            for (int i = 0; i < editors.Count; i++)
            {
                // Starts a new row every five foldouts: with 7 editors, index 0 closes the empty
                // opening row, index 5 starts a second, giving rows of 5 and 2.
                if (i % 5 == 0)
                {
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                }
                ShowFoldout(editors[i].EditorName);
                // Runs right after each foldout is shown, so a foldout opened this frame hides the
                // others at once.
                SelectFoldout(i);
                
            }
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
        }

        private void SelectFoldout(int theIndex)
        {
            if (theIndex < 0 ||
                theIndex >= editors.Count)
                return;
            
            var aIsVisible = IsFoloutVisible(editors[theIndex].EditorName);
            // When a child's foldout is visible as the loop reaches it, every other child's
            // foldout is hidden.
            if(aIsVisible)
            {
                for (int i = 0; i < editors.Count; i++)
                {
                    if(i != theIndex)
                        SetFoloutVisibility(editors[i].EditorName, false);
                }
            }
        }

        public override void Load()
        {
            for (int i = 0; i < editors.Count; i++)
            {
                editors[i].Load();
            }
        }

        public override void Save()
        {
            for (int i = 0; i < editors.Count; i++)
            {
                editors[i].Save();
            }
        }
    }
}
