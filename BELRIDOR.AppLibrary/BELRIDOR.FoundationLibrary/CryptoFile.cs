/*
 * Keeps an RSA key pair in an XML document with a Crypto root. The private and public key XML sit
 * as children of a Generator element, and a public key path is stored as a root attribute.
 * GenerateCryptoKeys builds a fresh Generator element that a caller can assign to Generator.
 * EncryptString reads PublicKey and DecryptString reads PrivateKey, so the Generator element must
 * exist before either runs. Both split the data into fixed-size blocks with OAEP padding, and
 * ToPublicVersion copies the document with the private key cleared.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using System;

namespace BELRIDOR.FoundationLibrary
{
    public class CryptoFile : XmlFile
    {
        // This is the root tag
        public override string RootTag
        {
            get
            {
                return "Crypto";
            }
        }

        public XElement Generator
        {
            get
            {
                return Root.XElement("Generator");
            }

            set
            {
                Root.SetChild("Generator", value);
            }
        }

        /// <summary>
        /// PublicCryptoPathSource and PublicCryptoPath read and write the same PublicCryptoPath
        /// attribute, one as raw text and the other as an IUrl.
        /// </summary>
        public string PublicCryptoPathSource
        {
            get
            {
                return Root.GetString("PublicCryptoPath");
            }

            set
            {
                Root.SetAttributeValue("PublicCryptoPath", value);
            }
        }

        public IUrl PublicCryptoPath
        {
            get
            {
                return Root.GetUrl("PublicCryptoPath");
            }

            set
            {
                Root.SetAttributeValue("PublicCryptoPath", value);
            }
        }

        public XElement PrivateKey
        {
            get
            {
                return Generator.XElement("Private");
            }

            set
            {
                Generator.SetChild("Private", value);
            }
        }

        public XElement PublicKey
        {
            get
            {
                return Generator.XElement("Public");
            }

            set
            {
                Generator.SetChild("Public", value);
            }
        }

        protected override void Cache()
        {
            // Go
            base.Cache();
        }

        int _mKeySize = 2048;
        /// <summary>
        /// Each call creates a new 2048-bit RSA key pair and returns it as a detached Generator
        /// element. The file is unchanged until the result is assigned to Generator.
        /// </summary>
        public XElement GenerateCryptoKeys()
        {
            // Create crypto key names
            CspParameters cp = new CspParameters();
            // Keys go to the machine key store rather than the current user's store.
            cp.Flags = CspProviderFlags.UseMachineKeyStore;

            // Create crypto algorithms
            using (RSACryptoServiceProvider cry = new RSACryptoServiceProvider(_mKeySize, cp))
            {
                XElement xeg = new XElement("Generator");

                // Private
                string pri = cry.ToXmlString(true);
                // ToXmlString(true) includes the private parameters, while the Public child gets
                // only the modulus and exponent.
                xeg.SetChild("Private", pri);

                // Public
                string pub = cry.ToXmlString(false);
                xeg.SetChild("Public", pub);

                // Return
                return xeg;
            }
        }

        /// <summary>
        /// Re-parsing the serialized document gives an independent copy, so clearing PrivateKey on
        /// it leaves this file's keys intact.
        /// </summary>
        public CryptoFile ToPublicVersion()
        {
            // Return
            return new CryptoFile() { Document = XDocument.Parse(Document.ToString()), PrivateKey = null };
        }

        public string DecryptString(string data)
        {
            // Check
            if (data.IsNull())
            {
                // Input that IsNull reports as null comes back unchanged, without loading any key.
                return data;
            }

            // Variables
            int keysize = 256;

            // Create crypto key names
            CspParameters cp = new CspParameters();
            cp.Flags = CspProviderFlags.UseMachineKeyStore;

            // Create crypto algorithms
            using (RSACryptoServiceProvider cry = new RSACryptoServiceProvider(_mKeySize, cp))
            {
                // Load compiled sensitive information
                cry.FromXmlString(PrivateKey.ToString());

                // Retort encoded byte data (removed "\r\n")
                using (MemoryStream d = new MemoryStream(Convert.FromBase64String(data)))
                {
                    using (MemoryStream m = new MemoryStream())
                    {
                        byte[] buf;

                        while (true)
                        {
                            // How many bytes left
                            buf = new byte[keysize];
                            // Each read takes one 256-byte block, the ciphertext size of a
                            // 2048-bit key. For example, 768 bytes of decoded input give three
                            // blocks, and each decrypts to the 128 bytes that EncryptString put
                            // in.
                            int len = d.Read(buf, 0, keysize);

                            // Check
                            if (len == 0)
                            {
                                m.Flush();
                                // Rewinding lets the whole decrypted output be read back from the
                                // start below.
                                m.Position = 0;

                                break;
                            }

                            // Decrypt a chunk
                            byte[] dec = cry.Decrypt(buf, true);

                            m.Write(dec, 0, dec.Length);
                        }

                        // Plaintext blocks were zero-padded to 128 bytes on encryption, so
                        // trailing NUL characters are trimmed after UTF-8 decoding.
                        byte[] tb = new byte[m.Length];
                        m.Read(tb, 0, (int)m.Length);

                        // Strip trailing NULLS
                        return Encoding.UTF8.GetString(tb).TrimEnd(new char[] { '\0' });
                    }
                }
            }
        }

        public string EncryptString(string data)
        {
            // Check
            if (data.IsNull())
            {
                return data;
            }

            // Create crypto key names
            CspParameters cp = new CspParameters();
            cp.Flags = CspProviderFlags.UseMachineKeyStore;

            // Variables
            int keysize = 128;

            // Create crypto algorithms
            using (RSACryptoServiceProvider cry = new RSACryptoServiceProvider(_mKeySize, cp))
            {
                // Load compiled sensitive information
                cry.FromXmlString(PublicKey.ToString());

                // Retort decoded byte data
                using (MemoryStream d = new MemoryStream(Encoding.UTF8.GetBytes(data)))
                {
                    using (MemoryStream m = new MemoryStream())
                    {
                        byte[] buf;

                        while (true)
                        {
                            // How many bytes left
                            buf = new byte[keysize];
                            // Reads up to 128 bytes, well under the 214-byte OAEP-SHA1 limit for a
                            // 2048-bit key. A short final read still encrypts the whole buffer, so
                            // the rest is zero bytes. A 300-byte string becomes chunks of 128, 128
                            // and 44 bytes plus 84 zeros, giving three 256-byte blocks, 768 bytes
                            // before Base64.
                            int len = d.Read(buf, 0, keysize);

                            // Check
                            if (len == 0)
                            {
                                m.Flush();
                                m.Position = 0;

                                break;
                            }

                            // Encrypt a chunk
                            byte[] dec = cry.Encrypt(buf, true);

                            m.Write(dec, 0, dec.Length);
                        }

                        byte[] tb = new byte[m.Length];
                        m.Read(tb, 0, (int)m.Length);

                        // Encode the encrypted chuck base64
                        return Convert.ToBase64String(tb);
                    }
                }
            }
        }
    }
}
