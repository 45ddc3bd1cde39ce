/*
 * Builds the choice lists for a player's equipment slots from the armor and weapon settings in the
 * balance folder. Each slot is a GEPopupData that pairs an options array with a selected index.
 * Load fills every slot's options with "NULL" at index 0, followed by the ids of items whose id
 * matches the name of a sprite in Kernel.ItemSprites. Initialize and GetIndex turn an id into a
 * position, and GetOption turns the stored index back into an id. Load has to run before
 * Initialize or GetIndex is called on these fields, because each options array starts out null.
 */
using System;
using System.Collections.Generic;
using Quavetro.Game.Settings;

namespace Quavetro.Game.GameEditor
{
    /// <summary>
    /// Holds one popup's choices and which of them is selected, kept as a position in options.
    /// </summary>
    public class GEPopupData
    {
        public int index;
        public string[] options;

        public GEPopupData()
        {
        }

        /// <summary>
        /// Copies the index and builds a new array holding the same strings, so changing this
        /// copy's options array does not touch the etalon's. The etalon's options must not be null.
        /// </summary>
        public GEPopupData(GEPopupData etalon)
        {
            index = etalon.index;
            options = new string[etalon.options.Length];
            for (int i = 0; i < options.Length; i++)
            {
                options[i] = etalon.options[i];
            }
        }

        /// <summary>
        /// If id is not among the options, the index falls back to 0, which is "NULL" once Load has
        /// filled the list.
        /// </summary>
        public void Initialize(string id)
        {
            index = GetIndex(id);
        }

        /// <summary>
        /// Returns the first position whose entry equals option. A missing option gives 0, not -1,
        /// so callers cannot tell a miss apart from a match at index 0.
        /// </summary>
        public int GetIndex(string option)
        {
            for (int i = 0; i < options.Length; i++)
            {
                if(option == options[i])
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// For an index out of range, including negative values, this gives the literal "NULL"
        /// rather than throwing.
        /// </summary>
        public string GetOption()
        {
            if(index < options.Length && index >= 0)
            {
                return options[index];
            }

            return "NULL";
        }
    }

    public class GEAmmunitionPlayerPopups
    {
        private ArmorSettings mArmors = new ArmorSettings();
        private WeaponSettings mWeapons = new WeaponSettings();

        public GEPopupData hemlet = new GEPopupData();
        public GEPopupData belt = new GEPopupData();
        public GEPopupData bracers = new GEPopupData();
        public GEPopupData breasplate = new GEPopupData();
        public GEPopupData cuisse = new GEPopupData();
        public GEPopupData leggings = new GEPopupData();
        public GEPopupData scapular = new GEPopupData();
        public GEPopupData shield = new GEPopupData();
        public GEPopupData toolWeapon = new GEPopupData();
        public GEPopupData miliWeapon = new GEPopupData();
        public GEPopupData rangedWeapon = new GEPopupData();
        public GEPopupData arrow = new GEPopupData();

        public GEAmmunitionPlayerPopups()
        {
        }

        public void Load()
        {
            // Both settings read from the same balance folder, so the path has to be set before
            // Load is called on each.
            mArmors.FolderPath = Kernel.GameBalance.BalancePath;
            mArmors.Load();

            mWeapons.FolderPath = Kernel.GameBalance.BalancePath;
            mWeapons.Load();

            List<string> theHemletList = new List<string>();
            List<string> theBeltList = new List<string>();
            List<string> theBracersList = new List<string>();
            List<string> theBreastplateList = new List<string>();
            List<string> theCuisseList = new List<string>();
            List<string> theLeggingsList = new List<string>();
            List<string> theScapularList = new List<string>();
            List<string> theShildList = new List<string>();
            List<string> theArrowList = new List<string>();
            List<string> theRangedList = new List<string>();
            List<string> theMeliList = new List<string>();
            List<string> theToolList = new List<string>();

            // Every list starts with "NULL" so that index 0 always means an empty slot, matching
            // the fallback in GetIndex.
            theHemletList.Add("NULL");
            theBeltList.Add("NULL");
            theBracersList.Add("NULL");
            theBreastplateList.Add("NULL");
            theCuisseList.Add("NULL");
            theLeggingsList.Add("NULL");
            theScapularList.Add("NULL");
            theShildList.Add("NULL");
            theArrowList.Add("NULL");
            theRangedList.Add("NULL");
            theMeliList.Add("NULL");
            theToolList.Add("NULL");

            // Armor only appears as an option if a sprite carries its exact id as its name. This
            // is a linear scan over all sprites for every item.
            foreach (Armor item in mArmors)
            {
                bool isLiked = false;
                foreach (UnityEngine.Sprite theSprite in Kernel.ItemSprites)
                {
                    if (item.Id == theSprite.name)
                    {
                        isLiked = true;
                        break;
                    }
                }

                if (!isLiked)
                    continue;

                // Armor types that have no case here are dropped and do not appear in any list.
                switch (item.Type)
                {
                    case ArmorType.Hemlet:
                        theHemletList.Add(item.Id);
                        break;
                    case ArmorType.Belt:
                        theBeltList.Add(item.Id);
                        break;
                    case ArmorType.Bracers:
                        theBracersList.Add(item.Id);
                        break;
                    case ArmorType.Breasplate:
                        theBreastplateList.Add(item.Id);
                        break;
                    case ArmorType.Cuisse:
                        theCuisseList.Add(item.Id);
                        break;
                    case ArmorType.Leggings:
                        theLeggingsList.Add(item.Id);
                        break;
                    case ArmorType.Scapular:
                        theScapularList.Add(item.Id);
                        break;
                    case ArmorType.Shield:
                        theShildList.Add(item.Id);
                        break;
                }
            }

            foreach (Weapon item in mWeapons)
            {
                bool isLiked = false;
                foreach (UnityEngine.Sprite theSprite in Kernel.ItemSprites)
                {
                    if (item.Id == theSprite.name)
                    {
                        isLiked = true;
                        break;
                    }
                }

                if (!isLiked)
                    continue;

                // Only Melee and Ranged weapons are sorted into lists. Any other attack type is
                // skipped.
                switch (item.AttackType)
                {
                    case AttackType.Melee:
                        theMeliList.Add(item.Id);
                        break;
                    case AttackType.Ranged:
                        theRangedList.Add(item.Id);
                        break;
                }
            }

            // The arrays are rebuilt on every Load, replacing any previous options. Existing index
            // values are left unchanged and may now point at a different id.
            hemlet.options = theHemletList.ToArray();
            belt.options = theBeltList.ToArray();
            bracers.options = theBracersList.ToArray();
            breasplate.options = theBreastplateList.ToArray();
            cuisse.options = theCuisseList.ToArray();
            leggings.options = theLeggingsList.ToArray();
            scapular.options = theScapularList.ToArray();
            shield.options = theShildList.ToArray();
            toolWeapon.options = theToolList.ToArray();
            arrow.options = theArrowList.ToArray();
            rangedWeapon.options = theRangedList.ToArray();
            miliWeapon.options = theMeliList.ToArray();
        }
    }
}
