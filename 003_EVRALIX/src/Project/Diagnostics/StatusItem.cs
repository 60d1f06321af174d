/*
 * Pairs a sorted list of item IDs with a colour and a status, and applies them to an appearance or
 * association whose ID is listed. A change is made only when the target's current status compares
 * greater than this one's, so after several StatusItems are applied in any order the lowest status
 * and its colour remain.
 */
using System;
using EVRALIX.Collections;
using SkiaSharp;

using EVRALIX.Project.Types;

namespace EVRALIX.Project.Diagnostics
{
    public class StatusItem
    {
        public SortedIntList StatusList { get; private set; }

        public SKColor StatusColor { get; private set; }
        public ObjectStatus Status { get; private set; }

        public StatusItem(SortedIntList statusList, SKColor statusColor, ObjectStatus status)
        {
            StatusList = statusList;
            StatusColor = statusColor;
            Status = status;
        }

        public void CheckObjectStatus(ObjectAppearance appearance, int itemID)
        {
            if ((StatusList.Contains(itemID)) && (appearance.ObjectStatus > Status))
            {
                appearance.ForegroundColor = StatusColor;
                appearance.ObjectStatus = Status;
            }
        }

        /// <summary>
        /// Returns true only when the association was recoloured; false when the ID is not listed
        /// or its status is already equal or lower.
        /// </summary>
        public bool CheckAssociationStatus(Overlays.Association association, int itemID)
        {
            if ((StatusList.Contains(itemID)) && (association.ObjectStatus > Status))
            {
                association.FillColor = StatusColor;
                association.ObjectStatus = Status;
                return true;
            }

            return false;
        }
    }
}
