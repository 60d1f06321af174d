using Avalonia.Controls;
using Avalonia.Media;
using EVRALIX.Common;
using EVRALIX.DataModels.EVRALIXProject;
using EVRALIX.Diagnostics;
using EVRALIX.Diagnostics.Nodes;
using EVRALIX.Enums;
using EVRALIX.Util;
using DesignViewer.Settings;

namespace DesignViewer.Diagnostics.Nodes
{
   /// <summary>
   /// Numbers are set explicitly, so reordering members keeps each value unchanged.
   /// </summary>
   public enum FaultGroupDescriptionType
   {
      ComponentList = 0,
      CommonDeliminatedComponentList = 1,
      DefaultFaultGroupDescription = 2,
   }

   public delegate void NodeSelectedHandler(object sender, NodeSelectedArgs e);
}
