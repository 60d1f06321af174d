/*
 * Post-processing hook that receives the MlReader.
 */
namespace EVRALIX.Xml;

public interface IXmlReaderPostProcessing
{
    void ReaderPostProcessing(MlReader reader);
}
