/*
 * Stores descriptive fields for a unit as ten strings, five values each paired with a label, and
 * reports edits through a change flag and an event. Setters write only when the new text differs,
 * then set UpdateRequired, and that setter raises UpdateStateChanged. Import is driven by the
 * reading side, which passes one child element name at a time, and it writes the backing fields
 * directly so loaded data stays unmarked. WriteXml writes back the same ten names under a
 * UUTDetails element, so the output round-trips through Import. Dispose unhooks all subscribers,
 * and ResetUpdateRequired clears the flag without notifying anyone.
 */
using System;
using System.Linq;
using EVRALIX.Xml;

namespace EVRALIX.Project.TRD;
public class UUTDetails : IXmlReader, IXmlWrite, IDisposable
{
    /// <summary>
    /// Fires whenever UpdateRequired is assigned, including a false assignment and a repeated true.
    /// </summary>
    public event EventHandler? UpdateStateChanged;

    #region Public [properties]

    public string ContractorUnitNumber
    {
        get { return _contractorUnitNumber; }
        set
        {
            // Ordinal comparison means that assigning identical text is a no-op with no flag
            // change and no event. Any difference, even in case or whitespace, marks the object
            // changed.
            if (_contractorUnitNumber != value)
            {
                _contractorUnitNumber = value;
                UpdateRequired = true;
            }
        }
    }

    public string ContractorUnitNumberLabel
    {
        get { return _contractorUnitNumberLabel; }
        set
        {
            if (_contractorUnitNumberLabel != value)
            {
                _contractorUnitNumberLabel = value;
                UpdateRequired = true;
            }
        }
    }

    public string ContractorPartNumber
    {
        get { return _contractorPartNumber; }
        set
        {
            if (_contractorPartNumber != value)
            {
                _contractorPartNumber = value;
                UpdateRequired = true;
            }
        }
    }

    public string ContractorPartNumberLabel
    {
        get { return _contractorPartNumberLabel; }
        set
        {
            if (_contractorPartNumberLabel != value)
            {
                _contractorPartNumberLabel = value;
                UpdateRequired = true;
            }
        }
    }

    public string Manufacturer
    {
        get { return _manufacturer; }
        set
        {
            if (_manufacturer != value)
            {
                _manufacturer = value;
                UpdateRequired = true;
            }
        }
    }

    public string ManufacturerLabel
    {
        get { return _manufacturerLabel; }
        set
        {
            if (_manufacturerLabel != value)
            {
                _manufacturerLabel = value;
                UpdateRequired = true;
            }
        }
    }

    public string ManufacturerPartNumber
    {
        get { return _manufacturerPartNumber; }
        set
        {
            if (_manufacturerPartNumber != value)
            {
                _manufacturerPartNumber = value;
                UpdateRequired = true;
            }
        }
    }

    public string ManufacturerPartNumberLabel
    {
        get { return _manufacturerPartNumberLabel; }
        set
        {
            if (_manufacturerPartNumberLabel != value)
            {
                _manufacturerPartNumberLabel = value;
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
    /// No guard compares the old and new flag, so each edit that reaches this setter notifies
    /// listeners, even while the flag is already true.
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
    /// Bypasses the property, so clearing the flag after a save raises no UpdateStateChanged.
    /// </summary>
    public void ResetUpdateRequired()
    {
        this._updateRequired = false;
    }

    /// <summary>
    /// Every string starts empty rather than null, and Import keeps it that way by turning a null
    /// read into an empty string.
    /// </summary>
    private string _contractorUnitNumber = string.Empty;
    private string _contractorUnitNumberLabel = string.Empty;
    private string _contractorPartNumber = string.Empty;
    private string _contractorPartNumberLabel = string.Empty;
    private string _manufacturer = string.Empty;
    private string _manufacturerLabel = string.Empty;
    private string _manufacturerPartNumber = string.Empty;
    private string _manufacturerPartNumberLabel = string.Empty;
    private string _contractNumber = string.Empty;
    private string _contractNumberLabel = string.Empty;
    private bool _updateRequired = false;

    private void OnUpdateStateChanged(EventArgs e)
    {
        UpdateStateChanged?.Invoke(this, e);
    }

    #endregion

    #region Construction/Destruction

    public UUTDetails()
    {
    }

    #region Dispose

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);

    }
    /// <summary>
    /// Removing each handler from an invocation-list snapshot leaves the event null. Repeated
    /// calls, or a call with disposing false, therefore change nothing.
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
    /// Direct field assignment keeps a load from flagging the object as changed. False means the
    /// element name is not one of the ten handled here, so the caller can offer it elsewhere.
    /// </summary>
    public bool Import(MlReader reader, string NodeName)
    {

        // Matching is exact and case-sensitive on the element name, and a missing text value
        // (null) becomes an empty string.
        if (NodeName.Equals("ContractorUnitNumber"))
            _contractorUnitNumber = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("ContractorUnitNumberLabel"))
            _contractorUnitNumberLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("ContractorPartNumber"))
            _contractorPartNumber = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("ContractorPartNumberLabel"))
            _contractorPartNumberLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("Manufacturer"))
            _manufacturer = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("ManufacturerLabel"))
            _manufacturerLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("ManufacturerPartNumber"))
            _manufacturerPartNumber = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("ManufacturerPartNumberLabel"))
            _manufacturerPartNumberLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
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
        // All ten children are written in a fixed order, empty ones included, so the block always
        // has the same shape.
        writer.WriteStartElement("UUTDetails");

        writer.WriteElementString("ContractorUnitNumber", _contractorUnitNumber);
        writer.WriteElementString("ContractorUnitNumberLabel", _contractorUnitNumberLabel);
        writer.WriteElementString("ContractorPartNumber", _contractorPartNumber);
        writer.WriteElementString("ContractorPartNumberLabel", _contractorPartNumberLabel);
        writer.WriteElementString("Manufacturer", _manufacturer);
        writer.WriteElementString("ManufacturerLabel", _manufacturerLabel);
        writer.WriteElementString("ManufacturerPartNumber", _manufacturerPartNumber);
        writer.WriteElementString("ManufacturerPartNumberLabel", _manufacturerPartNumberLabel);
        writer.WriteElementString("ContractNumber", _contractNumber);
        writer.WriteElementString("ContractNumberLabel", _contractNumberLabel);

        writer.WriteEndElement();
    }
}
