/*
 * Draws editable inspector fields for crafting recipes and their ingredient lists inside a GEBase
 * editor. The ItemRecipe overload edits the item-specific fields, then hands off to the Recipe
 * overload. That overload edits cost and experience and shows a foldout of ingredients, which
 * DrawRecipeIngredients renders through the base's generic list drawer. The per-item callbacks
 * receive only an item and an index, so the base and the localization are parked in static fields
 * for the length of the list call and cleared afterward.
 */
using UnityEngine;
using Engine;
using Engine.Common;
using Engine.Storage.Collections;
using Engine.Localization;

using Quavetro.Game.Actors;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;

namespace Quavetro.Game.GameEditor
{
    public static class GERecipe
    {
        /// <summary>
        /// Both fields are set only while DrawRecipeIngredients runs. The ingredient callbacks read
        /// them, so they must not be invoked outside that call.
        /// </summary>
        static GEBase mBase = null;

        static ILocalization mLocalization = null;

        public static void DrawRecipe(this GEBase theBase, ItemRecipe theRecipe, int theIndex, ref int theIngredientIndex, ILocalization theLocalization)
        {
            theBase.ItemImageField(theRecipe.Id);

            ((IOwnerId<string>)theRecipe).Id = theBase.Field<string>("Item Id", theRecipe.Id);
            theRecipe.Type = theBase.FieldEnum<RecipeType>("Type", theRecipe.Type);
            theRecipe.ProductCount = theBase.Field<int>("Item Count:", theRecipe.ProductCount);
            theRecipe.Time = theBase.Field<float>("Time", theRecipe.Time);
            // The label names a 1-9 range, but the entered value is stored as is, with no clamping
            // here.
            theRecipe.Level = theBase.Field<int>("Level(1-9)", theRecipe.Level);

            // The cast gives the argument static type Recipe, so this calls the other overload
            // instead of recursing into this one.
            DrawRecipe(theBase, theRecipe as Recipe, theIndex, ref theIngredientIndex, theLocalization);
        } //DrawRecipe

        public static void DrawRecipe(this GEBase theBase, Recipe theRecipe, int theIndex, ref int theIngredientIndex, ILocalization theLocalization)
        {
            theRecipe.Cost = theBase.Field<int>("Cost", theRecipe.Cost);
            theRecipe.Experience.Min = theBase.Field<int>("Min Exp", theRecipe.Experience.Min);
            theRecipe.Experience.Max = theBase.Field<int>("Max Exp", theRecipe.Experience.Max);

            bool aRecipeFoldout;
            // Foldout keys depend on the recipe index. For example, index 3 uses "I3" here and
            // "RI3" as the ingredient list prefix.
            theBase.Foldout("Ingredients", "I" + theIndex, out aRecipeFoldout);
            if (aRecipeFoldout)
            {
                ++theBase.IndentLevel;
                DrawRecipeIngredients(theBase, theRecipe, ref theIngredientIndex, theLocalization, "RI" + theIndex);
                --theBase.IndentLevel;
            } //if
        } //DrawRecipe

        public static void DrawRecipeIngredients(this GEBase theBase, Recipe theRecipe, ref int theIngredientIndex, ILocalization theLocalization, string theFolderPrefix = null)
        {
            mLocalization = theLocalization;
            mBase = theBase;
            // A null or empty prefix falls back to "RI". CopyIngredient is passed as the copy
            // callback, and it delegates to Ingredient.Copy.
            mBase.DrawIList<Ingredient, byte>(theRecipe, ref theIngredientIndex, DrawRecipeIngredient, GetIngredientName, string.IsNullOrEmpty(theFolderPrefix) ? "RI" : theFolderPrefix, null, CopyIngredient);
            mBase = null;
            mLocalization = null;
        } //DrawRecipeIngredients

        private static void DrawRecipeIngredient(Ingredient theItem, int theIndex)
        {
            GUILayout.BeginHorizontal();
            mBase.ItemImageField(theItem.ItemId);
            // Shows the localized item name when localization is available, otherwise the raw item
            // id.
            GUILayout.Label(mLocalization != null ? mLocalization.Get(Item.GetItemNameId(theItem.ItemId)) : theItem.ItemId);
            GUILayout.EndHorizontal();

            theItem.ItemId = mBase.Field<string>("Item Id", theItem.ItemId);
            theItem.ItemCount = mBase.Field<int>("Item Count", theItem.ItemCount);
        } //DrawRecipeIngredient

        private static string GetIngredientName(Ingredient theItem, int theIndex)
        {
            if (mLocalization == null)
                return theItem.ItemId;
            // List labels look up a "DESCRIPTION_" key, giving "id 'text'". The row header above
            // uses the item name id instead.
            return theItem.ItemId + " '" + mLocalization.Get("DESCRIPTION_" + theItem.ItemId) + "'";
        }

        private static void CopyIngredient(Ingredient theDstItem, Ingredient theSrcItem)
        {
            theDstItem.Copy(theSrcItem);
        } //CopyIngredient
    } //GERecipe
} //Quavetro.Game.GameEditor
