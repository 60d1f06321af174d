using EVRALIX.Collections;

namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// The fields of a results data packet, in packet order.
    /// </summary>
    public class ResultDatumDefinitionCollection : SerializedList<ResultDatumDefinition>
    {
    }
}
