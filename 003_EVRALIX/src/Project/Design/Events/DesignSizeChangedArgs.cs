/*
 * Event data carrying a design size. The property stays settable after construction, so handlers
 * may overwrite it.
 */
using System;
using System.Drawing;

namespace EVRALIX.Project.Design.Events
{
    public class DesignSizeChangedArgs : EventArgs
    {
        public Size DesignSize { get; set; }

        public DesignSizeChangedArgs(Size DesignSize)
        {
            this.DesignSize = DesignSize;
        }
    }
}
