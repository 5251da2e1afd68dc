using System;
using System.Security.Cryptography;
using System.Text;
using BELRIDOR.FoundationLibrary;
using Xunit;

namespace BELRIDOR.Tests
{
    /// <summary>
    /// The licence check (CustomWindow's start check: LicenseKeyFile.VerifyKeyAndDate of the key
    /// in storage). The licence file here holds a public key only; its private key is thrown
    /// away, so no valid key can be made: the keys below are read, then refused.
    /// </summary>
    public class LicenseTests : IDisposable
    {
        /// <summary>
        /// Each test gets a fresh instance, so the constructor below loads the licence file again
        /// for every test.
        /// </summary>
        readonly LicenseKeyFile _mFile = new LicenseKeyFile();

        public LicenseTests()
        {
            // ToXmlString(false) exports only the public parameters, so nothing here can sign a
            // key that this licence file accepts.
            string publicKey;
            using (var dsa = new DSACryptoServiceProvider())
                publicKey = dsa.ToXmlString(false);
            _mFile.Load("<LicenseKey Prefix='TEST' TrialLength='30'><Generator><Public>" + publicKey + "</Public></Generator></LicenseKey>");
            // The trial record is cleared first so the trial always starts with this test.
            // Otherwise a start date left by another test, such as the 31-day-old one, would turn
            // InTrial into TrialExpired.
            DeleteTrialRecord();
        }

        public void Dispose()
        {
            DeleteTrialRecord();
        }

        void DeleteTrialRecord()
        {
            // Passing false means no exception when the key is already absent, as it is on a first
            // run.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\NorreVel\" + _mFile.StorageName, false);
        }

        /// <summary>A key in the product's form: its data and a signature.</summary>
        static string KeyWithSignature(string data, byte[] signature)
        {
            // The data and the signature are base64-encoded separately before being combined. The
            // damaged keys below use the same brace, prefix and dot layout.
            string all = LicenseKey.InjectData(Convert.ToBase64String(Encoding.UTF8.GetBytes(data)), Convert.ToBase64String(signature));
            return "{TEST." + LicenseKey.InjectDividers(all) + "}";
        }

        [Fact]
        public void WithoutAKeyTheProgramRunsInTrial()
        {
            var status = _mFile.VerifyKeyAndDate(new LicenseKey(""));

            Assert.Equal(LicenseKeyStatus.InTrial, status);
            Assert.Equal(30, _mFile.TrialDaysLeft);
            Assert.Equal(LicenseKeyStatus.InTrial, _mFile.CurrentKey.CurrentStatus);
        }

        [Fact]
        public void TheTrialEndsAfterItsLength()
        {
            using (var reg = new Registry(RegistryMode.Writable, Microsoft.Win32.Registry.CurrentUser, "Software/Microsoft/NorreVel/" + _mFile.StorageName))
                reg.Set("StartDate", DateTime.Now.AddDays(-31));

            Assert.Equal(LicenseKeyStatus.TrialExpired, _mFile.VerifyKeyAndDate(new LicenseKey(null)));
            // A 30-day trial started 31 days ago leaves 30 - 31 = -1 days.
            Assert.Equal(-1, _mFile.TrialDaysLeft);
        }

        [Fact]
        public void ATamperedKeyIsReadButRefused()
        {
            // A key signed for one user (by a key pair that is not the product's), its count then raised
            var end = new DateTime(2031, 5, 17);
            // The end date is written as the whole OLE Automation day number in hex. The count is
            // kept out of the tail, so the signed "c=1" and the sent "c=100" differ only in it.
            string tail = "\td=" + ((int)end.ToOADate()).ToString("X") + "\tk=0123456789abcdef\t";
            byte[] signature;
            using (var other = new DSACryptoServiceProvider())
                signature = other.SignData(Encoding.UTF8.GetBytes("c=1" + tail));
            string text = KeyWithSignature("c=100" + tail, signature);

            // The spaces around the key and the line break inside it must not stop it being read;
            // the asserts below show it still parses.
            var key = new LicenseKey(" " + text.Insert(20, "\r\n") + " ");     // as pasted

            Assert.Equal(100, key.UserCount);
            Assert.Equal(end, key.EndDate);
            Assert.Equal("c=100" + tail, key.SignedData);
            // The key reads correctly but its signature comes from another key pair and covers
            // other data, so it is refused.
            Assert.Equal(LicenseKeyStatus.Invalid, _mFile.VerifyKeyAndDate(key));
        }

        [Theory]
        [InlineData("TEST.0004Yz0=AAAA")]                          // no braces
        [InlineData("{TEST-0004YzA9AAAA}")]                        // no dot after the prefix
        [InlineData("{TEST.00ffYz0=AAAA}")]                        // data length beyond the key
        [InlineData("{TEST.0004Yz0!AAAA}")]                        // data not base64
        [InlineData("{TEST.000CYz1zZXZlbg==AAAA}")]               // count not a number ("c=seven")
        public void ADamagedKeyCannotBeReadAndIsInvalid(string text)
        {
            var key = new LicenseKey(text);

            // A damaged key is not empty, so it is not treated as "no key" (which would mean
            // trial). It is Invalid instead.
            Assert.False(key.IsEmpty);
            Assert.Null(key.SignedData);
            Assert.Equal(LicenseKeyStatus.Invalid, _mFile.VerifyKeyAndDate(key));
        }
    }
}
