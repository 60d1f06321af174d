/*
 * Read-only contract for an object that carries scripts: its id, name, description and script
 * collection.
 */
using System;
using System.ComponentModel; 
using CommunityToolkit.Mvvm.ComponentModel;

namespace EVRALIX.Project.Scripting
{
    public interface IScriptedObject
    { 
        int ID { get; }
        String Name { get; }
        String Description { get; }
        ScriptedObjectObjectScriptCollection Scripts { get; }
    }
}
