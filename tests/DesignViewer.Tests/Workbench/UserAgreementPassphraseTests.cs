/*
 * Writes a UserAgreement that requires a passphrase and checks that the plain passphrase does not
 * appear in the bytes decoded as UTF-8. It then reads the agreement back from the rewound stream
 * and expects the same passphrase and name.
 */
using System.Text;
using EVRALIX.Project;
using EVRALIX.Serialization;
using Xunit;

namespace DesignViewer.Tests.Workbench;

public class UserAgreementPassphraseTests
{
    [Fact]
    public void PassphraseIsStoredEncryptedAndReadBack()
    {
        var agreement = new UserAgreement { Name = "Site rules", RequiresPassphrase = true, Passphrase = "open sesame" };
        var stream = new MemoryStream();
        agreement.Write(new ProjectWriter(stream, Encoding.UTF8));

        Assert.DoesNotContain("open sesame", Encoding.UTF8.GetString(stream.ToArray()));

        stream.Position = 0;
        var read = new UserAgreement();
        read.Read(new ProjectReader(stream));
        Assert.Equal("open sesame", read.Passphrase);
        Assert.Equal("Site rules", read.Name);
    }
}
