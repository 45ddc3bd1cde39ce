/*
 * Shows a storage's cells through an array of CellView children, with cell view i displaying
 * storage cell i. Assigning Storage moves the cell-change subscription from the old storage to the
 * new one and invalidates the state; OnUpdateState then pushes each cell, or null when there is no
 * storage, into its view. If no views are assigned in the inspector, they are collected from the
 * children on expose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Engine.Components;
using Engine.UI;
using Engine.Localization;

using Quavetro.Game.Settings;

namespace Quavetro.Game.UI
{
    public class StorageView : StateComponent, IEnumerable<CellView>
    {
        [SerializeField]
        protected CellView[] mCells;

        protected Storages.Storage mStorage;

        public Storages.Storage Storage
        {
            get { return mStorage; }
            set
            {
                // Compares references; the old storage is unsubscribed first, so only the current
                // storage stays subscribed.
                if (mStorage != value)
                {
                    if (mStorage != null)
                    {
                        mStorage.CellChangeEvent -= OnStorageCellChanged;
                    }
                    mStorage = value;
                    if (mStorage != null)
                    {
                        mStorage.CellChangeEvent += OnStorageCellChanged;
                    }

                    InvalidateState();
                }
            }
        }

        IEnumerator<CellView> IEnumerable<CellView>.GetEnumerator()
        {
            return ((IEnumerable<CellView>)mCells).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<CellView>)mCells).GetEnumerator();
        }

        protected override void OnExpose()
        {
            if (mCells == null || mCells.Length == 0)
            {
                mCells = GetComponentsInChildren<CellView>();
            }
        }

        protected override void OnDispose()
        {
            // Goes through the setter, so the storage subscription is removed as well.
            Storage = null;
            if (mCells != null && mCells.Length > 0)
            {
                foreach (var aCell in mCells)
                {
                    aCell.SetCell(null);
                }
            }
        }

        protected override void OnUpdateState()
        {
            var aCells = mCells;
            var aLen = aCells.Length;
            for (int i = 0; i < aLen; i++)
            {
                var aCell = aCells[i];
                if(aCell == null)
                {
                    continue;
                }
                var aItem = mStorage != null ? mStorage.GetCell(i) : null;
                // Empty slots and a missing storage give the same fixed Id.
                aCell.Id = aItem != null ? aItem.Id : 65535;
                aCell.SetCell(aItem);
            }
        }

        /// <summary>
        /// Per-cell change hook for subclasses; the base view ignores it and redraws only on a
        /// state update.
        /// </summary>
        protected virtual void OnStorageCellChanged(Storages.Storage theStorage, Storages.Cell theCell)
        {
        }

        public CellView GetCellView(int theSlotId)
        {
            if(theSlotId < 0 || mCells == null || theSlotId >= mCells.Length)
            {
                return null;
            }
            return mCells[theSlotId];
        }

        /// <summary>
        /// Skips null entries, unlike enumeration through IEnumerable, which yields the array as it
        /// is.
        /// </summary>
        public void Foreach(Action<CellView> theAction)
        {
            if(theAction == null)
            {
                return;
            }

            var aCells = mCells;
            var aLen = aCells.Length;
            for (int i = 0; i < aLen; i++)
            {
                var aCell = aCells[i];
                if (aCell == null)
                {
                    continue;
                }
                theAction(aCell);
            }
        }
    }
}
