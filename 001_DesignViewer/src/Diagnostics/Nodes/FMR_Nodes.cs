/*
 * Declares a fault group description enum with fixed values 0 to 2, and a node selection handler
 * signature.
 */
using Avalonia.Controls;
using Avalonia.Media;
using EVRALIX.Enums;

namespace DesignViewer.Diagnostics.Nodes
{
   public enum FaultGroupDescriptionType
   {
      ComponentList = 0,
      CommonDeliminatedComponentList = 1,
      DefaultFaultGroupDescription = 2,
   }

   public delegate void NodeSelectedHandler(object sender, NodeSelectedArgs e);
}
