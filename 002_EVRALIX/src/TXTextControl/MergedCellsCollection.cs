/*
 * Holds the merged blocks of a table in ascending order of each block's FirstRowIndex. Add
 * re-sorts after every insertion. The order comes from the bounds at that moment, so a block that
 * gains cells later does not move until Sort is called again.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace EVRALIX.TXTextControl
{
    public class MergedCellsCollection : IEnumerable<MergedCellCollection>
    {
        private readonly List<MergedCellCollection> mergedCells;

        public MergedCellsCollection()
        {
            mergedCells = [];
        }

        public IEnumerator<MergedCellCollection> GetEnumerator() => mergedCells.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => mergedCells.GetEnumerator();

        public void Add(MergedCellCollection mergedCell)
        {
            mergedCells.Add(mergedCell);
            Sort();
        }

        public MergedCellCollection this[int index] => mergedCells[index];

        public int Count => mergedCells.Count;

        public void Clear() => mergedCells.Clear();

        public bool Contains(MergedCellCollection mergedCell) => mergedCells.Contains(mergedCell);

        /// <summary>
        /// List.Sort is not stable, so blocks that start on the same row can swap places on any
        /// sort.
        /// </summary>
        public void Sort() => mergedCells.Sort((mc1, mc2) => mc1.FirstRowIndex.CompareTo(mc2.FirstRowIndex));

        public void Remove(MergedCellCollection mergedCell) => mergedCells.Remove(mergedCell);
    }
}
