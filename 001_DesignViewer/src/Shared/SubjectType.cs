namespace DesignViewer.Shared;

/// <summary>
/// The checked entries of a subject: an entry is listed while its value is true. It keeps its
/// entries as a design unit's NamedType does.
/// </summary>
public class SubjectType : NamedType
{
}
