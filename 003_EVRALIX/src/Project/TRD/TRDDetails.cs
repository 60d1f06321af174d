/*
 * Holds header values for a unit, a date and eleven text values, most of them paired with a label
 * string, and tracks whether any of them changed. It also reads and writes them as XML child
 * elements. Each property setter stores a new value only when it differs and then sets
 * UpdateRequired, whose setter raises UpdateStateChanged for listeners. The reading side calls
 * Import once per child element name, and Import fills the backing fields directly, so loading
 * never marks the object as changed. WriteXml emits exactly the element names that Import
 * recognizes, so a written block can be read back. ResetUpdateRequired clears the flag quietly,
 * and Dispose detaches every subscriber.
 */
using System;
using System.Linq;
using EVRALIX.Xml;

namespace EVRALIX.Project.TRD;

public class TRDDetails : IXmlReader, IXmlWrite, IDisposable
{
    /// <summary>
    /// Raised on every assignment to UpdateRequired, whether the assigned value is true or false
    /// and even when it equals the current value.
    /// </summary>
    public event EventHandler? UpdateStateChanged;

    #region Public [properties]

    public string TRDNumber
    {
        get { return _TRDNumber; }
        set
        {
            // String inequality here is ordinal, so only a real text change counts. Setting "A"
            // and then "A" again marks the object changed and raises the event once, while a
            // change in letter case does count.
            if (_TRDNumber != value)
            {
                _TRDNumber = value;
                UpdateRequired = true;
            }
        }
    }

    public string TRDNumberLabel
    {
        get { return _TRDNumberLabel; }
        set
        {
            if (_TRDNumberLabel != value)
            {
                _TRDNumberLabel = value;
                UpdateRequired = true;
            }
        }
    }

    public string Revision
    {
        get { return _revision; }
        set
        {
            if (_revision != value)
            {
                _revision = value;
                UpdateRequired = true;
            }
        }
    }

    public string RevisionLabel
    {
        get { return _revisionLabel; }
        set
        {
            if (_revisionLabel != value)
            {
                _revisionLabel = value;
                UpdateRequired = true;
            }
        }
    }

    public DateTime Date
    {
        get { return _date; }
        set
        {
            // DateTime equality compares ticks only, so assigning the same instant with a
            // different Kind is treated as no change.
            if (_date != value)
            {
                _date = value;
                UpdateRequired = true;
            }
        }
    }

    public string DateLabel
    {
        get { return _dateLabel; }
        set
        {
            if (_dateLabel != value)
            {
                _dateLabel = value;
                UpdateRequired = true;
            }
        }
    }

    public string Contractor
    {
        get { return _contractor; }
        set
        {
            if (_contractor != value)
            {
                _contractor = value;
                UpdateRequired = true;
            }
        }
    }

    public string ContractorLabel
    {
        get { return _contractorLabel; }
        set
        {
            if (_contractorLabel != value)
            {
                _contractorLabel = value;
                UpdateRequired = true;
            }
        }
    }

    public string Preparer
    {
        get { return _preparer; }
        set
        {
            if (_preparer != value)
            {
                _preparer = value;
                UpdateRequired = true;
            }
        }
    }

    public string PreparerLabel
    {
        get { return _preparerLabel; }
        set
        {
            if (_preparerLabel != value)
            {
                _preparerLabel = value;
                UpdateRequired = true;
            }
        }
    }

    public string ContractNumber
    {
        get { return _contractNumber; }
        set
        {
            if (_contractNumber != value)
            {
                _contractNumber = value;
                UpdateRequired = true;
            }
        }
    }

    public string ContractNumberLabel
    {
        get { return _contractNumberLabel; }
        set
        {
            if (_contractNumberLabel != value)
            {
                _contractNumberLabel = value;
                UpdateRequired = true;
            }
        }
    }

    /// <summary>
    /// The setter has no equality guard, so assigning false also notifies listeners. Property
    /// setters only ever assign true here, so a second edit raises the event again even though the
    /// flag stays true.
    /// </summary>
    public bool UpdateRequired
    {
        get { return _updateRequired; }
        set
        {
            _updateRequired = value;
            OnUpdateStateChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Writes the field directly, so the flag drops to false without raising UpdateStateChanged.
    /// Listeners that display the state are not told about this reset.
    /// </summary>
    public void ResetUpdateRequired()
    {
        this._updateRequired = false;
    }

    private string _TRDNumber = string.Empty;
    private string _TRDNumberLabel = string.Empty;
    private string _revision = string.Empty;
    private string _revisionLabel = string.Empty;
    /// <summary>
    /// Defaults to the moment of construction, so an object written before any Date is set or
    /// imported carries its creation time.
    /// </summary>
    private DateTime _date = DateTime.Now;
    private string _dateLabel = string.Empty;
    private string _contractor = string.Empty;
    private string _contractorLabel = string.Empty;
    private string _preparer = string.Empty;
    private string _preparerLabel = string.Empty;
    private string _contractNumber = string.Empty;
    private string _contractNumberLabel = string.Empty;
    private bool _updateRequired = false;


    private void OnUpdateStateChanged(EventArgs e)
    {
        UpdateStateChanged?.Invoke(this, e);
    }

    #endregion

 
    #region Construction/Destruction

    public TRDDetails()
    {
    }

    #region Dispose

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Walks a snapshot from GetInvocationList and unsubscribes each handler, which leaves the
    /// event null. A second call therefore does nothing, and a call with disposing false does
    /// nothing either.
    /// </summary>
    public void Dispose(bool disposing)
    {
        if (disposing && UpdateStateChanged != null)
        {
            foreach (var handler in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
            {
                UpdateStateChanged -= handler;
            }
        }
    }

    #endregion

    #endregion

    /// <summary>
    /// Assigns fields rather than properties, so an imported value neither sets UpdateRequired nor
    /// raises the event. The return value tells the caller whether this object owns the element
    /// name.
    /// </summary>
    public bool Import(MlReader reader, string NodeName)
    {
        // Names are compared with ordinal, case-sensitive Equals, so "trdnumber" falls through to
        // false. A null text value is stored as an empty string, which keeps every string field
        // non-null. Date alone goes through ReadDateNodeValue with no fallback.
        if (NodeName.Equals("TRDNumber"))
            _TRDNumber = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("TRDNumberLabel"))
            _TRDNumberLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("Revision"))
            _revision = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("RevisionLabel"))
            _revisionLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("Date"))
            _date = reader.ReadDateNodeValue(NodeName);
        else if (NodeName.Equals("DateLabel"))
            _dateLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("Contractor"))
            _contractor = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("ContractorLabel"))
            _contractorLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("Preparer"))
            _preparer = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("PreparerLabel"))
            _preparerLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("ContractNumber"))
            _contractNumber = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("ContractNumberLabel"))
            _contractNumberLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else
            return false;

        return true;
    }

    public void WriteXml(System.Xml.XmlWriter writer)
    {
        // Children are written in a fixed order inside a TRDDetails element, and every field is
        // always written, empty strings included.
        writer.WriteStartElement("TRDDetails");
        writer.WriteElementString("TRDNumber", _TRDNumber);
        writer.WriteElementString("TRDNumberLabel", _TRDNumberLabel);
        writer.WriteElementString("Revision", _revision);
        writer.WriteElementString("RevisionLabel", _revisionLabel);
        // The pattern uses HH, a 24-hour clock, and it drops fractional seconds and the Kind, so
        // 14:07:09.750 is written as 14:07:09. The colons come from the current culture's time
        // separator.
        writer.WriteElementString("Date", _date.ToString("yyyy-MM-dd HH:mm:ss"));
        writer.WriteElementString("DateLabel", _dateLabel);
        writer.WriteElementString("Contractor", _contractor);
        writer.WriteElementString("ContractorLabel", _contractorLabel);
        writer.WriteElementString("Preparer", _preparer);
        writer.WriteElementString("PreparerLabel", _preparerLabel);
        writer.WriteElementString("ContractNumber", _contractNumber);
        writer.WriteElementString("ContractNumberLabel", _contractNumberLabel);

        writer.WriteEndElement();
    }

}
