/*
 * Keeps a table of fauna grid points keyed by integer id, together with the location it belongs to
 * and the folder it is stored in. The file name comes from the location, and Load/Save pick a
 * stream through OpenRead/OpenWrite, which use the plain file system for auto grids and
 * FileManager otherwise. A loaded file starts with a header block that carries a version number;
 * version 1 files get an extra skipped line and their point ids shifted up by one. After loading,
 * SetWorldPointLevels or SetDungeonPointLevels assign each point a level from 1 to 10.
 */
using System.Collections.Generic;
using System.IO;
using Quavetro.Game.Base;
using Quavetro.Game.Utils;
using Engine;
using Engine.Storage;
using Engine.Storage.Collections;
using Engine.IO;
using UnityEngine;

namespace Quavetro.Game.Fauna {
    public class FaunaGrid : Engine.Storage.Collections.Dictionary<int, FaunaGridPoint> {
        /// <summary>
        /// Version read from the last header that held one. It stays 0 when no header carried a
        /// version, so neither version-1 adjustment applies.
        /// </summary>
        public uint mLoadedFileVersion = 0;
        public bool IsAutoGrid = false;

        public const string SuffixName = "RespawnEnemyGrid";
        
        public const uint FileVersion = 2;
        
        private Location mLocation = Location.Unknown;

        public string FolderPath = string.Empty;
        
        public FaunaGrid() : base(false) {
        }

        public string FileName {
            // Combines the location's string form with SuffixName and ".txt".
            get { return mLocation + SuffixName + ".txt"; }
        }

        public Location Location {
            get { return mLocation; }
            set {
                mLocation = value;
            }
        }

        public override void Expose() {
            base.Expose();

            // Resets the location, folder and auto flag after the base reset, so a reused grid
            // does not keep the previous file identity.
            mLocation = Location.Unknown;
            FolderPath = string.Empty;
            IsAutoGrid = false;
        }

        public override void ReadData(BlockReader reader) {
            // The version is read only when the header buffer holds more than one entry. Shorter
            // headers are handed to the base reader untouched.
            if (reader.BufferLength > 1) {
                mLoadedFileVersion = reader.ReadUInt();
            }
            base.ReadData(reader);
        }

        public override void WriteData(BlockWriter writer) {
            // The version goes first so that ReadData can take it off before the base data.
            writer.Write(FileVersion);
            base.WriteData(writer);
        }

        public override void Load(StreamReader theReader) {
            // Clears existing points first, so a load replaces the grid's contents instead of
            // merging into them.
            this.Clear();
            using (BlockReader aReader = new BlockReader(theReader, ' ')) {
                if (aReader.ReadBlock()) {
                    ReadData(aReader);
                }
            }
            
            // Version 1 files have one extra line between the header block and the points, and it
            // is discarded here.
            if (mLoadedFileVersion == 1) {
                theReader.ReadLine();
            }
            
            // mItemCount is used as the point count and is expected to have been set by the base
            // ReadData from the header.
            for (int i = 0; i < mItemCount; i++) {
                FaunaGridPoint aPoint = new FaunaGridPoint();
                aPoint.Load(theReader);
                if (mLoadedFileVersion == 1) {
                    ((Engine.Common.IOwnerId<int>)aPoint).Id = aPoint.Id + 1;
                }
                this.Add(aPoint);
            }
        }

        /// <summary>
        /// Probes ids starting at the current count and wraps past int.MaxValue back to 0. For
        /// example, with 5 points whose ids are 0 to 5 minus one gap, id 5 is tried first, then 6,
        /// and so on until a free id is found.
        /// </summary>
        protected override int GetUniqueItemId() {
            for (int i = 0; i < int.MaxValue; ++i ) {
                long anId = this.Count + i;
                while(anId >= int.MaxValue) {
                    anId -= int.MaxValue;
                }
                if (!this.Contains((int)anId)) {
                    return (int)anId;
                }
            }

            return -1;
        }

        protected override int GetInvalidItemId() {
            return -1;
        }

        public Stream OpenRead(string thePath) {
            // Auto grids read straight from disk when the file exists. Otherwise the read falls
            // back to FileManager.
            if (IsAutoGrid && File.Exists(thePath)) {
                return File.OpenRead(thePath);
            }
            
            return FileManager.OpenRead(thePath);
        }
        
        public Stream OpenWrite(string thePath) {
            // Auto grids write only to the plain file system. A failure yields null here and never
            // falls back to FileManager.
            if (IsAutoGrid) {
                try {
                    return File.OpenWrite(thePath);
                }
                catch {
                    return null;
                }
            }  
            
            return FileManager.OpenWrite(thePath);
        }
                
        public bool Load() {
            string path = PathEx.Combine(FolderPath, FileName);

            // A null stream means the file could not be opened, and the method reports failure
            // without touching the current points.
            Stream aStream = OpenRead(path);
            if (aStream == null) {
                return false;
            }

            using (StreamReader aReader = new StreamReader(aStream)) {
                Load(aReader);
            }
            return true;
        }
        
        public bool Save() {
            string path = PathEx.Combine(FolderPath, FileName);
            
            Stream aStream = OpenWrite(path);
            if (aStream == null) {
                return false;
            }           
            using (StreamWriter aWriter = new StreamWriter(aStream)) {
                Save(aWriter);
            }
            return true;
        }
        
        public void SetWorldPointLevels() {
            System.Collections.Generic.List<FaunaGridPoint> aLeftPointList = new System.Collections.Generic.List<FaunaGridPoint>();
            System.Collections.Generic.List<FaunaGridPoint> aRightPointList = new System.Collections.Generic.List<FaunaGridPoint>();
            foreach (FaunaGridPoint anItem in this) {
                if (anItem.Position.x > 0) {
                    aRightPointList.Add(anItem);
                }
                else {
                    aLeftPointList.Add(anItem);
                }
            }
            // Points with x <= 0 form the left list and the rest form the right list, each ordered
            // by ComparisonPositionX.
            aLeftPointList.Sort(FaunaGridPoint.ComparisonPositionX);
            aRightPointList.Sort(FaunaGridPoint.ComparisonPositionX);
            
            float aLeftStep = 10f / aLeftPointList.Count;
            float aRightStep = 10f / aRightPointList.Count;

            // The left list counts down from 11. With 4 points the step is 2.5, giving levels 8,
            // 6, 3 and 1. With 20 points the step is 0.5: 10.5 is clamped to 10, and the following
            // points then get 9, 9, 8 and so on.
            float aLevel = 11f;
            foreach (FaunaGridPoint aPoint in aLeftPointList) {
                aLevel -= aLeftStep;
                if (aLevel < 1f) {
                    aLevel = 1f;
                }
                if (aLevel > 10f) {
                    aLevel = 10f;
                }
                aPoint.Level = (int)aLevel;
            }
            
            // The right list counts up from 0. With 4 points the levels are 2, 5, 7 and 10. With
            // 20 points the first value, 0.5, is clamped to 1, and the accumulation continues from
            // that clamped value.
            aLevel = 0;
            foreach (FaunaGridPoint aPoint in aRightPointList) {
                aLevel += aRightStep;
                if (aLevel < 1f) {
                    aLevel = 1f;
                }
                if (aLevel > 10f) {
                    aLevel = 10f;
                }
                aPoint.Level = (int)aLevel;
            }
        }
        
        public void SetDungeonPointLevels() {
            const int aStepCount = 10;
            // The step is the id span per level. With 35 points the step is 3, so id 0 gets level
            // 1, id 29 gets 10, and id 34 would get 12 but is capped at 10. Below 10 points the
            // step is 1, so the level is the id plus 1.
            int aStep = Mathf.Max(1, this.Count / aStepCount);
            foreach (FaunaGridPoint anItem in this) {
                int aLevel = (anItem.Id / aStep) + 1;
                if (aLevel > 10) {
                    aLevel = 10;
                }
                anItem.Level = aLevel;
            }
        }
    }
}
