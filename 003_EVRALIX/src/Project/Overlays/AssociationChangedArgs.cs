/*
 * Sorts an association's references into Added or Removed lists by the kind of change, so
 * listeners can see which items gained or lost the association; UpdateItemList then pushes the IDs
 * of the added items into the caller's sorted ID list.
 */
using System;
using System.Collections.Generic;

using EVRALIX.Collections;
using EVRALIX.Project.Design;
using EVRALIX.Project.IDs;

namespace EVRALIX.Project.Overlays
{
    public class AssociationChangedArgs : EventArgs
    {
        public enum ChangeType
        {
            AddAssociation,
            RemoveAssociation,
            AddReference,
            RemoveReference
        }

        public List<ItemReference> Added { get; private set; } = new();

        public List<ItemReference> Removed { get; private set; } = new();

        /// <summary>
        /// Every reference of the association is copied, not just the changed one. Both add kinds
        /// fill Added, both remove kinds fill Removed, and any other enum value leaves both lists
        /// empty.
        /// </summary>
        public AssociationChangedArgs(Association association, ChangeType changeType)
        {
            switch (changeType)
            {
                case ChangeType.AddAssociation:

                    foreach (ItemReference ir in association.References)
                        Added.Add(ir);

                    break;

                case ChangeType.RemoveAssociation:

                    foreach (ItemReference ir in association.References)
                        Removed.Add(ir);

                    break;

                case ChangeType.AddReference:

                    foreach (ItemReference ir in association.References)
                        Added.Add(ir);

                    break;

                case ChangeType.RemoveReference:

                    foreach (ItemReference ir in association.References)
                        Removed.Add(ir);

                    break;
            }
        }

        /// <summary>
        /// Reads only Added, and skips references whose ReferenceObject is null because they give
        /// no ID to add.
        /// </summary>
        public void UpdateItemList(SortedIntList ItemIDs, bool isRelative)
        {
            foreach (var itemReference in Added)
            {
                if (itemReference.ReferenceObject != null)
                    ItemIDs.Add(itemReference.ReferenceObject.ID);
            }
        }
    }
}
