/*
 * Keeps flora groups in a sorted settings list keyed by a ushort that is a Location value cast to
 * ushort. The file's data is the base list followed by a trailing FileVersion number.
 */
using System.Collections.Generic;
using Quavetro.Game.Base;
using Quavetro.Game.Utils;
using Engine.Storage;
using Engine.Storage.Collections;

namespace Quavetro.Game.Settings
{
    public class FloraSettings : SortedListSettings<ushort, FloraGroup>
    {
        public uint FileVersion;

        public FloraSettings()
        {
            FileName = "FloraSettings.txt";
        }


        /// <summary>
        /// Casts the Location enum to ushort and looks it up as a list key, so each location maps
        /// to at most one group.
        /// </summary>
        public FloraGroup Get(Location theLocation)
        {
            return Get((ushort) theLocation);
        }

        //--------------------------------------------------------------
        //  SortedListSettings implementation
        //--------------------------------------------------------------

        public override ushort GetUniqueItemId()
        {
            return GetUniqueItemId<FloraGroup>(this);
        }


        /// <summary>
        /// ushort.MaxValue is reserved as the id meaning no item.
        /// </summary>
        public override ushort GetInvalidItemId()
        {
            return ushort.MaxValue;
        }

        /// <summary>
        /// FileVersion follows the base list data, so reading must keep the same order that
        /// WriteData writes.
        /// </summary>
        public override void ReadData(BlockReader reader)
        {
            base.ReadData(reader);

            reader.TryRead(out FileVersion);
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);

            writer.Write(FileVersion);
        }

        /// <summary>
        /// Returns each auto-grid group's location name once, in list order. Null slots are
        /// skipped. The Contains check makes the loop quadratic in the number of groups.
        /// </summary>
        public string[] GetAllNames()
        {
            var aNamesList = new System.Collections.Generic.List<string>();

            for (var i = 0; i < Count; i++)
            {
                var aGroup = mItems[i];
                if (aGroup == null)
                {
                    continue;
                }

                if (!aNamesList.Contains(aGroup.Location.ToString()) && aGroup.IsAutoGrid)
                {
                    aNamesList.Add(aGroup.Location.ToString());
                }
            }

            return aNamesList.ToArray();
        }
    }
}
