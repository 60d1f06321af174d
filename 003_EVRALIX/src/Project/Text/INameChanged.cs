/*
 * Lets listeners learn when Name changes, through the NameChanged event.
 */
using System;

namespace EVRALIX.Project.Text
{
    public interface INameChanged
    {
        event EventHandler NameChanged;

        string Name { get; }
    }
}
