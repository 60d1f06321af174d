/*
 * Round-trips workbench objects through XML with the WriteAndRead helper and checks one
 * name-parsing rule. The helper's culture arguments let a test write under one culture and read
 * under another.
 */
using System.Globalization;
using System.Text;
using System.Xml;
using EVRALIX.Project.Maintenance;
using EVRALIX.Workbench;
using EVRALIX.Workbench.Customer;
using EVRALIX.Workbench.PopupMessages;
using EVRALIX.Xml;
using Xunit;

namespace DesignViewer.Tests.Workbench;

public class WorkbenchXmlTests
{
    /// <summary>Writes with write, in writeCulture, and reads the text back as nodeName in readCulture.</summary>
    private static T WriteAndRead<T>(Action<XmlWriter> write, string nodeName, string writeCulture = "", string readCulture = "", object[] parameters = null) where T : new()
    {
        // The caller's culture is saved and restored in finally, because CurrentCulture stays set
        // on the thread after the test. The empty string used by default selects the invariant
        // culture.
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo(writeCulture);
            var text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                write(writer);
            }
            CultureInfo.CurrentCulture = new CultureInfo(readCulture);
            // Parameters are handed to the reader unchanged; the diagnostic test supplies three
            // and the others supply none.
            using var reader = new MlReader(XmlReader.Create(new StringReader(text.ToString()))) { Parameters = parameters };
            // MoveToContent moves past the XML declaration to the root element, which
            // ReadClassData then reads; the other files call IsType at this point instead.
            reader.Reader.MoveToContent();
            return reader.ReadClassData<T>(nodeName);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ProcedureKeepsItsFaultGroups()
    {
        var procedure = new WorkbenchProcedure { ID = 4 };
        procedure.FaultGroups.Add(new FaultGroup(7));

        WorkbenchProcedure back = WriteAndRead<WorkbenchProcedure>(procedure.WriteXml, "Procedure");

        Assert.Equal(7, Assert.Single(back.FaultGroups).ID);
    }

    [Fact]
    public void DiagnosticKeepsTheStandardPortAndAddress()
    {
        var diagnostic = new WorkbenchDiagnostic { DefaultIPAddress = "localhost", DefaultTcpPort = 17650 };

        WorkbenchDiagnostic back = WriteAndRead<WorkbenchDiagnostic>(diagnostic.WriteXml, "WorkbenchDiagnostic",
            parameters: new object[] { "diag.xml", true, string.Empty });

        Assert.Equal(("localhost", 17650), (back.DefaultIPAddress, back.DefaultTcpPort));
    }

    [Fact]
    public void MessageWrittenWithADecimalCommaKeepsItsFontSize()
    {
        var message = new Message(1, 1, "Caption", "Text") { MessageFontSize = 10.5f };

        // The value is written under de-DE, where 10.5 formats as 10,5, and read under en-US. It
        // survives only if the written form does not depend on the current culture.
        Message back = WriteAndRead<Message>(w => message.WriteXml(w, "Message"), "Message", "de-DE", "en-US");

        Assert.Equal(10.5f, back.MessageFontSize);
    }

    [Fact]
    public void FirstNameAndSurnameParseIntoFirstAndLast()
    {
        var name = new ContactNameDetails();

        // Two words fill First and Last, and Middle is left as an empty string, not null.
        name.ParseName("John Smith");

        Assert.Equal(("John", "", "Smith"), (name.First, name.Middle, name.Last));
    }
}
