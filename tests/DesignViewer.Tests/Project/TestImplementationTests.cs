/*
 * Checks test-implementation types: two actions written back to back in binary, a percentage band
 * around a negative nominal checked both as an object and as an expression string, and XML round
 * trips of message details and of an action. The XML tests confirm the root element with IsType
 * before reading the class data under that same name.
 */
using System.Text;
using System.Xml;
using Avalonia.Media;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Tests.Implement;
using EVRALIX.Project.Tests.Implement.Details;
using EVRALIX.Serialization;
using Xunit;

namespace DesignViewer.Tests.Project;

public class TestImplementationTests
{
    [Fact]
    public void ActionWithoutATypeSavedBeforeAnotherReadsBackBoth()
    {
        var stream = new MemoryStream();
        var writer = new ProjectWriter(stream, Encoding.UTF8);
        // The first action leaves ActionType at its default and the second sets it, so the test
        // shows that the untyped action's encoding does not throw off the read of the one after
        // it.
        writer.WriteObject(new TestAction { Action_ID = "A1" });
        writer.WriteObject(new TestAction { Action_ID = "A2", ActionType = TestActionType.Delay });
        writer.Flush();

        stream.Position = 0;
        var reader = new ProjectReader(stream);
        Assert.Equal("A1", reader.ReadObject<TestAction>().Action_ID);
        Assert.Equal("A2", reader.ReadObject<TestAction>()?.Action_ID);
        // Position equal to Length proves the two reads consumed every byte written, with nothing
        // left over.
        Assert.Equal(stream.Length, stream.Position);
    }

    [Fact]
    public void PercentBandAroundANegativeNominalAcceptsAValueInsideIt()
    {
        // With 0.1 taken as a fraction of the nominal's size, the band is -10 ± 1, so -11 to -9,
        // and -10.5 lies inside it. Multiplying the signed nominal by 0.9 and 1.1 would give -9
        // and -11, the wrong way round, which is why a negative nominal is tested.
        var plusMinus = new ComparisonPlusMinus { CompareWith = "-10", PlusMinusType = PlusMinusType.Percentage, PlusMinus = "0.1" };
        // For a numeric input the result must be decided, so unknown has to stay false.
        Assert.True(plusMinus.Evaluate("-10.5", out bool unknown));
        Assert.False(unknown);

        // The expression string carries the same nominal, -10, and fraction, 0.1, as the object
        // above, so both forms must accept the same value.
        ExpressionValue expression = ExpressionValue.CreateExpression("V;NOM_PER;-10;0.1", string.Empty);
        Assert.True(expression.Evaluate(new List<string> { "-10.5" }, out _));
    }

    [Fact]
    public void MessageDetailsWrittenToXmlReadBackWithTheirColoursAndIcon()
    {
        var details = new MessageDetails { Width = 300 };
        details.Message.Text = "Open the valve.";
        details.Message.TextColor = Colors.Red;
        details.Message.BackgroundColor = Colors.Yellow;
        details.Message.Icon = new MessageBoxIcon { Icon = EVRALIX.Workbench.PopupMessages.MessageIcon.Caution };

        var text = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(text))
        {
            details.WriteXml(writer);
        }

        using var reader = new EVRALIX.Xml.MlReader(XmlReader.Create(new StringReader(text.ToString())));
        Assert.True(reader.IsType("Message_Details", "Error"));
        MessageDetails back = reader.ReadClassData<MessageDetails>("Message_Details");

        Assert.Equal("Open the valve.", back.Message.Text);
        Assert.Equal(Colors.Red, back.Message.TextColor);
        Assert.Equal(Colors.Yellow, back.Message.BackgroundColor);
        // Icon is read through ?. because it can be null after loading. A missing icon therefore
        // fails the comparison instead of throwing.
        Assert.Equal(EVRALIX.Workbench.PopupMessages.MessageIcon.Caution, back.Message.Icon?.Icon);
    }

    [Fact]
    public void ActionWrittenToXmlReadsBackAsAnAction()
    {
        var action = new TestAction { Action_ID = "A7", ActionType = TestActionType.Delay };
        var text = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(text))
        {
            action.WriteXml(writer);
        }

        using var reader = new EVRALIX.Xml.MlReader(XmlReader.Create(new StringReader(text.ToString())));
        Assert.True(reader.IsType("Action", "Error"));
        TestAction back = reader.ReadClassData<TestAction>("Action");

        Assert.Equal("A7", back.Action_ID);
        Assert.Equal(TestActionType.Delay, back.ActionType);
    }
}
