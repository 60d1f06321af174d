/*
 * Holds an ID, name and description and tracks whether any of them changed since the flag was last
 * cleared. Property setters set UpdateRequired and fire UpdateStateChanged, Import loads fields
 * from XML nodes without doing either, and WriteXml writes them back out. Dispose detaches all
 * subscribers.
 */
using System;
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.Redlining;

public class RedlineSource
{
    private int _ID;
    private string _name = string.Empty;
    private string _description = string.Empty;

    private bool _updateRequired;

    public event EventHandler? UpdateStateChanged;
    private void OnUpdateStateChanged(EventArgs e)
    {
        UpdateStateChanged?.Invoke(this, e);
    }

    public int ID
    {
        get => _ID;
        set
        {
            if (_ID != value)
            {
                _ID = value;
                // Only a real change marks the source dirty; assigning the current value leaves
                // the flag and event alone.
                UpdateRequired = true;
            }
        }
    }

    public string Name
    {
        get => _name;
        set
        {
            if (_name != value)
            {
                _name = value; 
                UpdateRequired = true;
            }
        }
    }

    public string Description
    {
        get => _description;
        set
        {
            if (_description != value)
            {
                _description = value;
                UpdateRequired = true;
            }
        }
    }

    public bool UpdateRequired
    {
        get => _updateRequired;
        set
        {
            // The event fires on every assignment, even an unchanged one; setting true twice
            // raises it twice.
            _updateRequired = value;
            OnUpdateStateChanged(EventArgs.Empty);
        }
    }

    public void ResetUpdateRequired()
    {
        // Clears the field directly, so unlike the property setter no UpdateStateChanged event is
        // raised.
        _updateRequired = false;
    }

    public RedlineSource()
    {
        _ID = 0;
        _name = string.Empty;
        _description = string.Empty;
        _updateRequired = false;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    public void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (UpdateStateChanged != null)
            {
                Delegate[] delegateArray = UpdateStateChanged.GetInvocationList();
                // Looping over a snapshot of the invocation list lets handlers be removed during
                // the loop.
                foreach (EventHandler d in delegateArray)
                    UpdateStateChanged -= d;
            }
        }
    }

    public bool Import(MlReader reader, string NodeName)
    {
        // Names match exactly and case-sensitively, and backing fields are set so loading raises
        // no event; any other node name returns false.
        if (NodeName.Equals("ID"))
        {
            _ID = reader.ReadIntNodeValue(NodeName);
        }
        else if (NodeName.Equals("Name"))
        {
            _name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        }
        else if (NodeName.Equals("Description"))
        {
            _description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        }
        else
        {
            return false;
        }
        return true;
    }

    public void WriteXml(XmlWriter writer)
    {
        writer.WriteStartElement("RedlineSource");
        // Export fields
        writer.WriteElementString("ID", _ID.ToString());
        writer.WriteElementString("Name", _name);
        writer.WriteElementString("Description", _description);
        writer.WriteEndElement();
    }
}
