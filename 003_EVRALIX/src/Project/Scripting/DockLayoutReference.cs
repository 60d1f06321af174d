/*
 * Declares a class whose only member is a parameterless constructor, so its instances carry no
 * data or behaviour.
 */
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Messaging;
using EVRALIX.Enums;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Diagnostics.CodeAnalysis;

namespace EVRALIX.Project.Scripting
{
    public class DockLayoutReference
    {
        public DockLayoutReference()
        {
        }
    }
}
