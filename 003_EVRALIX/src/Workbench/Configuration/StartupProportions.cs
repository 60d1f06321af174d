/*
 * Stores nine integer proportions for the workbench's startup layout: top, middle and bottom
 * values for the left and right sides, plus widths for the left panels, views and right panels. It
 * carries them through the same binary and XML paths as its owner StartupConfiguration. Every
 * setter, including those reached through SetValueByType, marks the object dirty on a real change
 * and raises UpdateStateChanged, which the owner listens to.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

#nullable enable
namespace EVRALIX.Workbench.Configuration
{
  public class StartupProportions : IDSISerializer, IXmlReader, IDisposable
  {
    /// <summary>
    /// Written as the first short by Write; Read reads it back but ignores it.
    /// </summary>
    private static readonly short FILEVER = 100;
    private int _topLeft;
    private int _middleLeft;
    private int _bottomLeft;
    private int _topRight;
    private int _middleRight;
    private int _bottomRight;
    private int _leftPanels;
    private int _views;
    private int _rightPanels;
    private bool _updateRequired;

    public event EventHandler? UpdateStateChanged;

    private void OnUpdateStateChanged(EventArgs e)
    {
      if (this.UpdateStateChanged == null)
        return;
      this.UpdateStateChanged(this, e);
    }

    public int TopLeft
    {
      get => this._topLeft;
      set
      {
        if (this._topLeft == value)
          return;
        this._topLeft = value;
        this.UpdateRequired = true;
      }
    }

    public int MiddleLeft
    {
      get => this._middleLeft;
      set
      {
        if (this._middleLeft == value)
          return;
        this._middleLeft = value;
        this.UpdateRequired = true;
      }
    }

    public int BottomLeft
    {
      get => this._bottomLeft;
      set
      {
        if (this._bottomLeft == value)
          return;
        this._bottomLeft = value;
        this.UpdateRequired = true;
      }
    }

    public int TopRight
    {
      get => this._topRight;
      set
      {
        if (this._topRight == value)
          return;
        this._topRight = value;
        this.UpdateRequired = true;
      }
    }

    public int MiddleRight
    {
      get => this._middleRight;
      set
      {
        if (this._middleRight == value)
          return;
        this._middleRight = value;
        this.UpdateRequired = true;
      }
    }

    public int BottomRight
    {
      get => this._bottomRight;
      set
      {
        if (this._bottomRight == value)
          return;
        this._bottomRight = value;
        this.UpdateRequired = true;
      }
    }

    public int LeftPanels
    {
      get => this._leftPanels;
      set
      {
        if (this._leftPanels == value)
          return;
        this._leftPanels = value;
        this.UpdateRequired = true;
      }
    }

    public int Views
    {
      get => this._views;
      set
      {
        if (this._views == value)
          return;
        this._views = value;
        this.UpdateRequired = true;
      }
    }

    public int RightPanels
    {
      get => this._rightPanels;
      set
      {
        if (this._rightPanels == value)
          return;
        this._rightPanels = value;
        this.UpdateRequired = true;
      }
    }

    /// <summary>
    /// Raises UpdateStateChanged on every assignment; StartupConfiguration subscribes to that
    /// event, so any assignment here, even of false, also marks that owner dirty.
    /// </summary>
    public bool UpdateRequired
    {
      get => this._updateRequired;
      set
      {
        this._updateRequired = value;
        this.OnUpdateStateChanged(EventArgs.Empty);
      }
    }

    /// <summary>
    /// Clears the flag silently; no event fires, so the owner's flag is left as it is.
    /// </summary>
    public void ResetUpdateRequired() => this._updateRequired = false;

    private void Member_UpdateStateChanged(object? sender, EventArgs e)
    {
      this.UpdateRequired = true;
    }

    /// <summary>
    /// Defaults are 100 for each of the six side values and 350, 800 and 350 for left panels, views
    /// and right panels; fields are set directly, so construction raises no event.
    /// </summary>
    public StartupProportions()
    {
      this._topLeft = 100;
      this._middleLeft = 100;
      this._bottomLeft = 100;
      this._topRight = 100;
      this._middleRight = 100;
      this._bottomRight = 100;
      this._leftPanels = 350;
      this._views = 800;
      this._rightPanels = 350;
      this._updateRequired = false;
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Removes every subscriber from this object's event, including the owner's handler if still
    /// attached, walking a snapshot of the invocation list; with disposing false it does nothing.
    /// </summary>
    public void Dispose(bool disposing)
    {
      if (!disposing || this.UpdateStateChanged == null)
        return;
      foreach (EventHandler handler in this.UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
        this.UpdateStateChanged -= handler;
    }

    /// <summary>
    /// Mirrors Write field for field: the leading version short is read and discarded, and the nine
    /// ints fill the fields directly without raising UpdateStateChanged.
    /// </summary>
    public void Read(ProjectReader reader)
    {
      reader.ReadInt16();
      this._topLeft = reader.ReadInt32();
      this._middleLeft = reader.ReadInt32();
      this._bottomLeft = reader.ReadInt32();
      this._topRight = reader.ReadInt32();
      this._middleRight = reader.ReadInt32();
      this._bottomRight = reader.ReadInt32();
      this._leftPanels = reader.ReadInt32();
      this._views = reader.ReadInt32();
      this._rightPanels = reader.ReadInt32();
    }

    /// <summary>
    /// The returned 38 is the fixed record size, a 2-byte version short plus nine 4-byte ints: 2 +
    /// 9 × 4 = 38. Adding or removing a field means changing this constant and Read together.
    /// </summary>
    public int Write(ProjectWriter writer)
    {
      writer.Write(StartupProportions.FILEVER);
      writer.Write(this._topLeft);
      writer.Write(this._middleLeft);
      writer.Write(this._bottomLeft);
      writer.Write(this._topRight);
      writer.Write(this._middleRight);
      writer.Write(this._bottomRight);
      writer.Write(this._leftPanels);
      writer.Write(this._views);
      writer.Write(this._rightPanels);
      return 38;
    }

    /// <summary>
    /// Maps one XML element name to its field and reports whether it was recognised; the names must
    /// match those WriteXml writes, and values bypass the setters, so no notification fires.
    /// </summary>
    public bool Import(MlReader reader, string NodeName)
    {
      if (NodeName.Equals("TopLeft"))
        this._topLeft = reader.ReadIntNodeValue(NodeName);
      else if (NodeName.Equals("MiddleLeft"))
        this._middleLeft = reader.ReadIntNodeValue(NodeName);
      else if (NodeName.Equals("BottomLeft"))
        this._bottomLeft = reader.ReadIntNodeValue(NodeName);
      else if (NodeName.Equals("TopRight"))
        this._topRight = reader.ReadIntNodeValue(NodeName);
      else if (NodeName.Equals("MiddleRight"))
        this._middleRight = reader.ReadIntNodeValue(NodeName);
      else if (NodeName.Equals("BottomRight"))
        this._bottomRight = reader.ReadIntNodeValue(NodeName);
      else if (NodeName.Equals("LeftPanels"))
        this._leftPanels = reader.ReadIntNodeValue(NodeName);
      else if (NodeName.Equals("Views"))
        this._views = reader.ReadIntNodeValue(NodeName);
      else if (NodeName.Equals("RightPanels"))
        this._rightPanels = reader.ReadIntNodeValue(NodeName);
      else
        return false;
      return true;
    }

    public void WriteXml(XmlWriter writer)
    {
      writer.WriteStartElement("StartupProportions");
      writer.WriteElementString("TopLeft", this._topLeft.ToString());
      writer.WriteElementString("MiddleLeft", this._middleLeft.ToString());
      writer.WriteElementString("BottomLeft", this._bottomLeft.ToString());
      writer.WriteElementString("TopRight", this._topRight.ToString());
      writer.WriteElementString("MiddleRight", this._middleRight.ToString());
      writer.WriteElementString("BottomRight", this._bottomRight.ToString());
      writer.WriteElementString("LeftPanels", this._leftPanels.ToString());
      writer.WriteElementString("Views", this._views.ToString());
      writer.WriteElementString("RightPanels", this._rightPanels.ToString());
      writer.WriteEndElement();
    }

    /// <summary>
    /// Parses value as an int and routes it through the matching property setter, so a real change
    /// marks the object dirty and notifies the owner. For example, Views with "1000" sets Views to
    /// 1000 and raises the event. Views with "800" on a default object changes nothing. "abc" or an
    /// empty string is ignored because TryParse fails, and a ProportionType matching no case is
    /// ignored as well.
    /// </summary>
    public void SetValueByType(ProportionType proportionType, string value)
    {
      int result;
      if (!int.TryParse(value, out result))
        return;
      switch (proportionType)
      {
        case ProportionType.TopLeft:
          this.TopLeft = result;
          break;
        case ProportionType.MiddleLeft:
          this.MiddleLeft = result;
          break;
        case ProportionType.BottomLeft:
          this.BottomLeft = result;
          break;
        case ProportionType.TopRight:
          this.TopRight = result;
          break;
        case ProportionType.MiddleRight:
          this.MiddleRight = result;
          break;
        case ProportionType.BottomRight:
          this.BottomRight = result;
          break;
        case ProportionType.LeftPanels:
          this.LeftPanels = result;
          break;
        case ProportionType.Views:
          this.Views = result;
          break;
        case ProportionType.RightPanels:
          this.RightPanels = result;
          break;
      }
    }
  }
}
