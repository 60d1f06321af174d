namespace EVRALIX.Serialization;

/// <summary>
/// The byte counts ProjectWriter.Write takes for the fixed-size values, so a class's Write can
/// add them to what it reports, for example FILEVER.GetSize() for its Int16 version.
/// </summary>
public static class EVRALIXSizeofHelper
{
    public static int GetSize(this short value) => sizeof(short);

    public static int GetSize(this int value) => sizeof(int);
}
