/*
 * Hook that receives the MlReader to initialize it.
 */
namespace EVRALIX.Xml;

public interface IXmlReaderPreProcess
{
    void InitializeReader(MlReader reader);
}
