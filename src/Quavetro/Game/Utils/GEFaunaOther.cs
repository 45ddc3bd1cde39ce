/*
 * Edits the "other" fauna balance data: the Dragon, Firefly Swarm and Bee Swarm entries of the
 * shared game-balance object. Each DrawUI pass draws one foldout per creature, and each Field call
 * returns the possibly edited value, which is written straight back into the settings. Load and
 * Save only pass through to the settings object, so edits made here are kept only once Save is
 * called. The Dragon's rebirth recipe gets a nested foldout with a cost and an ingredient list
 * that can grow to three entries.
 */
using System;
using Quavetro.Game.Settings;
using UnityEngine;

namespace Quavetro.Game.Utils
{
    public class GEFaunaOther : GEEditor
    {
        /// <summary>
        /// Upper limit for the rebirth recipe's ingredients; once a list holds three, the Add
        /// button does nothing.
        /// </summary>
        private const int mMaxIngredientsCount = 3;

        /// <summary>
        /// Taken from Kernel.GameBalance.FaunaOther in the constructor; every Draw method reads and
        /// writes its fields, and Load/Save act on it.
        /// </summary>
        private FaunaOtherSettings mFaunaOtherData;

        public GEFaunaOther(string name)
            : base(name)
        {
            mFaunaOtherData = Kernel.GameBalance.FaunaOther;
        }

        public override void DrawUI()
        {
            // The base UI is drawn first, then the three creature sections in a fixed order:
            // Dragon, Firefly Swarm, Bee Swarm.
            base.DrawUI();

            DrawDragon();
            DrawFireflySwarm();
            DrawBeeSwarm();
        }

        public override void Load()
        {
            mFaunaOtherData.Load();
        }

        public override void Save()
        {
            mFaunaOtherData.Save();
        }

        #region Dragon

        public void DrawDragon()
        {
            var show = ShowFoldout("Dragon");
            if (show)
            {
                // Each line shows the current value and assigns back whatever the field returns,
                // so an unchanged field rewrites the same value.
                mFaunaOtherData.Dragon.Speed = Field("speed", mFaunaOtherData.Dragon.Speed);
                mFaunaOtherData.Dragon.AttackPower = Field("force", mFaunaOtherData.Dragon.AttackPower);
                mFaunaOtherData.Dragon.AttackRange = Field("radius", mFaunaOtherData.Dragon.AttackRange);
                mFaunaOtherData.Dragon.AttackOffset = Field("offset", mFaunaOtherData.Dragon.AttackOffset);
                mFaunaOtherData.Dragon.AttackHeight = Field("height", mFaunaOtherData.Dragon.AttackHeight);

                mFaunaOtherData.Dragon.ChargeDuration =
                    Field("charge duration", mFaunaOtherData.Dragon.ChargeDuration);

                // The recipe is drawn only while the Dragon foldout is open, and one level deeper
                // than the Dragon fields.
                DrawRecipe(mFaunaOtherData.Dragon.RebirthRecipe, "Rebirth Recipe");
            }
        }

        #endregion

        #region FireflySwarm

        public void DrawFireflySwarm()
        {
            var show = ShowFoldout("Firefly Swarm");
            if (show)
            {
                mFaunaOtherData.FireflySwarm.MinSpeed = Field("Min Speed",
                    mFaunaOtherData.FireflySwarm.MinSpeed);
                mFaunaOtherData.FireflySwarm.MaxSpeed = Field("Max Speed",
                    mFaunaOtherData.FireflySwarm.MaxSpeed);
                // Min and Max of the count range are separate fields, so each bound is edited on
                // its own.
                mFaunaOtherData.FireflySwarm.Count.Min = Field("Min Count",
                    mFaunaOtherData.FireflySwarm.Count.Min);
                mFaunaOtherData.FireflySwarm.Count.Max = Field("Max Count",
                    mFaunaOtherData.FireflySwarm.Count.Max);
                mFaunaOtherData.FireflySwarm.LightAreaRadius = Field("Light Area Radius",
                    mFaunaOtherData.FireflySwarm.LightAreaRadius);
            }
        }

        #endregion

        #region Bee Swarm

        public void DrawBeeSwarm()
        {
            var show = ShowFoldout("Bee Swarm");
            if (show)
            {
                mFaunaOtherData.BeeSwarm.MinSpeed = Field("Min Speed",
                    mFaunaOtherData.BeeSwarm.MinSpeed);
                mFaunaOtherData.BeeSwarm.MaxSpeed = Field("Max Speed",
                    mFaunaOtherData.BeeSwarm.MaxSpeed);
                mFaunaOtherData.BeeSwarm.Count.Min = Field("Min Count",
                    mFaunaOtherData.BeeSwarm.Count.Min);
                mFaunaOtherData.BeeSwarm.Count.Max = Field("Max Count",
                    mFaunaOtherData.BeeSwarm.Count.Max);
                mFaunaOtherData.BeeSwarm.AttackForce = Field("Attack Force",
                    mFaunaOtherData.BeeSwarm.AttackForce);
            }
        }

        #endregion

        #region Auxiliary
        
        /// <summary>
        /// Raises IndentLevel before the foldout and lowers it afterwards whether or not the
        /// foldout is open, so the indent level returns to where it was.
        /// </summary>
        private void DrawRecipe(ItemRecipe recipe, string theTitle)
        {
            IndentLevel++;
            var show = ShowFoldout(theTitle);
            if (show)
            {
                recipe.Cost = Field("Cost", recipe.Cost);
                // The recipe itself is passed as the ingredient list, so adding or removing
                // ingredients changes the recipe directly.
                DrawIngredients(recipe);
            }

            IndentLevel--;
        }

        /// <summary>
        /// Draws an Add/Remove button row, then one row per ingredient with its item ID and count;
        /// it adds one more indent level of its own on top of DrawRecipe's.
        /// </summary>
        private void DrawIngredients(System.Collections.Generic.IList<Ingredient> ingredients)
        {
            IndentLevel++;
            GEIndent(() =>
            {
                GUILayout.BeginHorizontal();
                if (GUILayout.Button("Add Ingredient", GEMain.buttonsSkin.button))
                {
                    // With two ingredients a click adds a third; with three, further clicks are
                    // ignored.
                    if (ingredients.Count < mMaxIngredientsCount)
                        AddElement(ingredients, new Ingredient());
                }
                else if (GUILayout.Button("Remove", GEMain.buttonsSkin.button))
                {
                    RemoveElement(ingredients);
                }

                GUILayout.EndHorizontal();
            });

            // The loop reads Count on every pass, so it draws whatever the buttons above left in
            // the list during this same pass.
            for (int i = 0; i < ingredients.Count; i++)
            {
                GUILayout.BeginHorizontal();
                ingredients[i].ItemId = Field("ID ingredient", ingredients[i].ItemId);
                ingredients[i].ItemCount = Field("Count", ingredients[i].ItemCount);
                GUILayout.EndHorizontal();
            }

            IndentLevel--;
        }

        #endregion
    }
}
