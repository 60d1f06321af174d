/*
 * Event data for a reference change: the change kind, the affected document and design references,
 * and old and new string values, all set by the constructor.
 */
namespace EVRALIX.Project.References
{
  public class ReferenceChangedArgs : EventArgs
  {
    public ReferenceChangedArgs(ReferenceChangeType changeType, DocumentReference document, DesignReference designReference, string oldValue, string newValue)
    {
      this.ChangeType = changeType;
      this.Document = document;
      this.DesignReference = designReference;
      this.OldValue = oldValue;
      this.NewValue = newValue;

    }

    /// <summary>
    /// Private setters let handlers read these values but not change them after construction.
    /// </summary>
    public ReferenceChangeType ChangeType { get; private set; }

    public DocumentReference? Document { get; private set; }

    public DesignReference? DesignReference { get; private set; }

    public string? OldValue { get; private set; }

    public string? NewValue { get; private set; }
  }
}
