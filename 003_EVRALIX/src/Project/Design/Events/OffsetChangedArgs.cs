/*
 * Event data carrying a new offset point, fixed at construction because Offset has only a getter
 * over the private field.
 */
using System;
using System.Drawing;

namespace EVRALIX.Project.Design.Events
{
    public class OffsetChangedArgs : EventArgs
    {
        private Point offset;
        public Point Offset
        {
            get { return offset; }
        }

        public OffsetChangedArgs(Point Offset)
        {
            offset = Offset;
        }
    }
}
