/*
 * Checks that the fingerprint encodes the licence request type, the site's licence code, the
 * installation identifier and the server id, and that ReadIdentifier creates a GUID and then keeps
 * it.
 */
using System;
using System.IO;
using System.Text;
using DorveLio.Admin;
using Xunit;

namespace DorveLio.Tests
{
    public class FingerprintTests
    {
        static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        [Fact]
        public void FingerprintJoinsTypeCodeIdentifierAndServer()
        {
            string network = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            Guid server = Guid.NewGuid();
            File.WriteAllText(Path.Combine(network, "site"), "serverid=" + server + "\nslc=SLC-42\n");
            Environment.SetEnvironmentVariable("STUB_NETWORK", network);
            string identifierFile = Path.Combine(Path.GetDirectoryName(typeof(Utility).Assembly.Location), "identifier");
            File.WriteAllText(identifierFile, " test-id\n");

            // The identifier is trimmed to test-id; the three values join with underscores, that
            // join and the type are each Base64-encoded, joined by a colon and encoded again.
            string expected = Base64(Base64(DorveLioDefinition.LicenceRequestType) + ":" + Base64("SLC-42_test-id_" + server));
            Assert.Equal(expected, new IxrivoClickFingerprintUtil().GenerateFingerprint(null));

            // Without the file, ReadIdentifier writes a new GUID, and the second call reads back
            // the same one.
            File.Delete(identifierFile);
            string identifier = Utility.ReadIdentifier();
            Assert.True(Guid.TryParse(identifier, out _));
            Assert.Equal(identifier, Utility.ReadIdentifier());
        }
    }
}
