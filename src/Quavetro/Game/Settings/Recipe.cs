/*
 * Crafting recipe: a list of ingredients plus a cost and an experience range, stored as cost, then
 * experience, then the ingredient list.
 */
using Quavetro.Game.Items;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using UnityEngine;

namespace Quavetro.Game.Settings
{
  public class Recipe : List<Ingredient>, ICopyable<Recipe>
  {
    public int Cost;
    public RangeI Experience = default(RangeI);

    public Recipe(): base(true)
    {
    }

    public Recipe(Recipe etalon)
    {
      Copy(etalon);
    }

    #region DataBlock

    public override void ReadData(BlockReader reader)
    {
      reader.TryRead(out Cost);
      reader.TryRead(out Experience);
      base.ReadData(reader);
    }

    public override void WriteData(BlockWriter writer)
    {
      writer.Write(Cost);
      writer.Write(Experience);
      base.WriteData(writer);
    }

    #endregion

    public virtual Recipe Copy(Recipe theOther)
    {
      // With null, only the ingredients are cleared and Cost and Experience keep their values.
      // Otherwise each ingredient is duplicated through its copy constructor.
      Clear();
      if (theOther == null)
        return this;

      Cost = theOther.Cost;
      Experience = theOther.Experience;
      for (int i = 0; i < theOther.Count; ++i)
        Add(new Ingredient(theOther[i]));

      return this;
    }

    public Recipe Normalize(int theCount = 1)
    {
      for (int i = Count, j = 0; j < i; ++j)
      {
        Ingredient lIngredient = this[j];

        // Raises each count to at least theCount, e.g. counts 0 and 3 with the default 1 become 1
        // and 3.
        lIngredient.ItemCount = Mathf.Max(lIngredient.ItemCount, theCount);
      }

      return this;
    }

    public bool EvalTag(string theTag, out string theText)
    {
      theText = string.Empty;
      // Only RecipePrice is recognized; any other tag gives false and empty text.
      switch (theTag)
      {
        case "RecipePrice":
          theText = Cost.ToString();
          return true;
      }
      return false;
    }
  }
}
