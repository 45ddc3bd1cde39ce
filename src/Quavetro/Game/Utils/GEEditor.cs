/*
 * Base for editor panels. Each DrawEditor call loads data once, then draws the top area, the
 * scrollable body from DrawUI and a Save button, in that order. Subclasses override Initialize,
 * Load, Save, DrawTop and DrawUI, and the generic helpers draw add, remove and reorder buttons for
 * a list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Engine.Common;

namespace Quavetro.Game.Utils
{
    public class GEEditor : GEBase
    {
        public GEEditor(string name) : base(name)
        {
            // Initialize is a virtual call inside the constructor, so overrides run before the
            // derived class's constructor body.
            Initialize();
        }

        protected virtual void Initialize()
        {
        }

        public override void DrawEditor()
        {
            AllLoad();
            DrawTop();
            // scrollPos is kept on the instance, so the scroll offset carries over between draws.
            scrollPos = GUILayout.BeginScrollView(scrollPos);

            DrawUI();

            GUILayout.EndScrollView();
            SavePanel();
        }

        protected virtual void AllLoad()
        {
            // isLoad makes Load run only on the first draw.
            if (isLoad == false)
            {
                Load();
                isLoad = true;
            }
        }

        protected virtual void SavePanel()
        {
            if (GUILayout.Button("Save", GEMain.buttonsSkin.button))
            {
                Save();
            }
        }

        public override void Save()
        {
        }

        public virtual void Load()
        {
        }

        public virtual void DrawUI()
        {
            // The popup and select counters and the window rect are reset at the start of each
            // body draw.
            popupNumber = 0;
            selectNumber = 0;
            windRect = new Rect(0, 0, 0, 0);

          }

        public virtual void DrawTop()
        {
            ComboBoxLastId = 0;
        }

        public Type[] GetDerivedTypeList(Type type)
        {
            List<Type> derivedTypeList = new List<Type>();
            Engine.Common.Utils.FillDerivedTypeList(type, derivedTypeList, 0, 5);
            return derivedTypeList.ToArray();
        }

        public void DrawListButtons<TElement>(IList<TElement> list, TElement element, string nameEntity, int max = 10000)
        {
            GEBeginIndent();
            // The && short-circuits, so once Count reaches max the Add button is not drawn at all;
            // for example, max 3 with 3 elements shows no Add button.
            if (list.Count < max && GUILayout.Button("Add " + nameEntity, GEMain.buttonsSkin.button))
            {
                AddElement(list, element);
            }
            if (GUILayout.Button("Remove", GEMain.buttonsSkin.button))
            {
                RemoveEndElement(list);
            }
            GEEndIndent();
        }

        public void DrawSystemButtons<TElement>(IList<TElement> list, TElement element, string nameEntity)
        {
            // Because of the else-if, Remove is not drawn in a frame where Add is clicked, and
            // Down select works the same way with Up select.
            if (GUILayout.Button("Add " + nameEntity, GEMain.buttonsSkin.button))
            {
                AddElement(list, element);
            }
            else if (GUILayout.Button("Remove", GEMain.buttonsSkin.button))
            {
                RemoveElement(list);
            }

            if (GUILayout.Button("Up select", GEMain.buttonsSkin.button))
            {
                UpElement(list);
            }
            else if (GUILayout.Button("Down select", GEMain.buttonsSkin.button))
            {
                DownElement(list);
            }
        }
    }
}
