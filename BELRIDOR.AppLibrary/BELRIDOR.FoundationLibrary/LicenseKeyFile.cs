/*
 * Stores the settings and key pair of a signed license scheme as attributes and child elements of
 * an XML root. It uses them to issue, check and persist license keys, and it keeps a trial counter
 * in the registry. Provider picks DSA or RSA, and every generate and verify call branches on it,
 * so a key must be checked with the same provider that signed it. Key pairs live under a Generator
 * child, which is created lazily the first time a key is assigned. Callers pass a key to
 * VerifyKeyAndDate, which caches it in CurrentKey, and ResetKeyStorage relies on that call having
 * happened first.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.FoundationLibrary
{
public class LicenseKeyFile : XmlFile
{
    #region ProviderType
    public enum ProviderType
    {
        DSA,
        RSA
    }
    #endregion

    #region Instance
    /// <summary>
    /// Default RSA modulus size in bits, used when the root has no RSAKeySize attribute.
    /// </summary>
    static int smDefaultRSAKeySize = 384;
    #endregion

    #region Properties
    #region Specification
    public ProviderType Provider
    {
        get
        {
            // A file without a Provider attribute is treated as DSA.
            return Root.GetEnum<ProviderType>("Provider", ProviderType.DSA);
        }
        set
        {
            Root.SetAttribute<ProviderType>("Provider", value);
        }
    }

    public int RSAKeySize
    {
        get
        {
            return Root.GetInt("RSAKeySize", smDefaultRSAKeySize);
        }
        set
        {
            Root.SetAttribute("RSAKeySize", value);
        }
    }

    public override string RootTag { get { return "LicenseKey"; } }
    #endregion

    public int TrialDaysLeft { get; set; }
    public LicenseKey CurrentKey { get; private set; }
    /// <summary>
    /// Built from the hash of the public key XML, shown unsigned, plus the trial version, for
    /// example "12345_V1". It names both the trial registry key and the stored license slot, so
    /// changing TrialVersion or the key pair starts a fresh trial and an empty license slot.
    /// PublicKey must already exist, otherwise this throws.
    /// </summary>
    public string StorageName { get { return (((uint)PublicKey.ToString().GetHashCode()).ToString() + "_V" + TrialVersion); } }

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
    /// Reads and writes the same PublicCryptoPath attribute as PublicCryptoPath below, but as raw
    /// text instead of a URL.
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

    public string Prefix
    {
        get
        {
            return Root.GetString("Prefix");
        }
        set
        {
            Root.SetAttributeValue("Prefix", value);
        }
    }

    public XElement PrivateKey
    {
        get
        {
            // Null when no key pair has been generated yet.
            if (Generator == null) return null;
            return Generator.XElement("Private");
        }
        set
        {
            // Setting either key first creates a full key pair if none exists, so the other half
            // is generated rather than left missing.
            AcquireGenerator().SetChild("Private", value);
        }
    }

    public XElement PublicKey
    {
        get
        {
            if (Generator == null) return null;
            return Generator.XElement("Public");
        }
        set
        {
            AcquireGenerator().SetChild("Public", value);
        }
    }

    public string TrialVersion
    {
        get
        {
            return Root.GetString("TrialVersion", "1");
        }
        set
        {
            Root.SetAttributeValue("TrialVersion", value);
        }
    }

    public int TrialLength
    {
        get
        {
            return Root.GetInt("TrialLength", 30);
        }
        set
        {
            Root.SetAttributeValue("TrialLength", value);
        }
    }
    #endregion

    #region Construction
    public LicenseKeyFile() : this(null, null) { }
    public LicenseKeyFile(string root, string content)
        : base(root, content)
    {
        // Formatting flags for the written XML; both constructors set them so every instance saves
        // the same way.
        NewLineOnAttributes = true;
        Indent = true;
    }
    public LicenseKeyFile(XDocument doc)
        : base(doc)
    {
        NewLineOnAttributes = true;
        Indent = true;
    }
    #endregion

    #region Cache
    protected override void Cache()
    {
        base.Cache();
    }

    XElement AcquireGenerator()
    {
        // The Generator element is built only on first need and reused afterwards.
        if (Generator == null) Generator = GenerateCryptoKeys();
        return Generator;
    }

    public XElement GenerateCryptoKeys()
    {
        switch (Provider)
        {
            case ProviderType.DSA: return GenerateDSACryptoKeys();
            case ProviderType.RSA: return GenerateRSACryptoKeys();
        }
        // Reached only for a ProviderType value outside DSA and RSA, such as a cast integer.
        throw new System.NotImplementedException();
    }

    public LicenseKeyFile ToPublicVersion()
    {
        // The document is copied by serializing and reparsing before PrivateKey is cleared, so the
        // original keeps its private key. Initializer order matters because the setter must act on
        // the copy. If the source has no Generator, the setter first generates a new pair in the
        // copy.
        return new LicenseKeyFile() { Document = XDocument.Parse(Document.ToString()), PrivateKey = null };
    }

    public string GenerateKey(int userCount, string userData, DateTime? endDate)
    {
        switch (Provider)
        {
            case ProviderType.DSA: return GenerateDSAKey(userCount, userData, endDate);
            case ProviderType.RSA: return GenerateRSAKey(userCount, userData, endDate);
        }
        throw new System.NotImplementedException();
    }

    public bool VerifyKey(LicenseKey lkey)
    {
        // An empty key or one without signed data fails before any crypto work.
        if (lkey.IsEmpty) return false;
        if (lkey.SignedData == null) return false;
        switch (Provider)
        {
            case ProviderType.DSA: return VerifyDSAKey(lkey);
            case ProviderType.RSA: return VerifyRSAKey(lkey);
        }
        throw new System.NotImplementedException();
    }

    public int GetRemainingTrialDays()
    {
        // Trial state lives in a writable per-user registry key named by StorageName, so each key
        // pair and trial version runs its own trial.
        using (var reg = new Registry(RegistryMode.Writable, Microsoft.Win32.Registry.CurrentUser, "Software/Microsoft/NorreVel/" + StorageName))
        {
            // First, determine how many days left in the trial
            DateTime? startDate = reg.GetDateTime("StartDate", (DateTime?)null);
            if (startDate == null)
            {
                // The first call records now as the trial start, and later calls measure from it.
                startDate = DateTime.Now;
                reg.Set("StartDate", startDate.Value);
            }
            TimeSpan span = DateTime.Now - startDate.Value;
            // Partial days are truncated. With a 30-day trial begun 10.5 days ago, 30 - 10 = 20.
            // On day 30 the result is 0, still in trial, and on day 31 it is -1.
            TrialDaysLeft = TrialLength - (int)span.TotalDays;
            // A clock earlier than ReleaseDate also yields -1, and the next check then records
            // HasEnded.
            if (DateTime.Now < GlobalVariables.ReleaseDate) TrialDaysLeft = -1;
            // Once HasEnded is stored, the trial stays over even if the elapsed days would allow
            // more.
            if (TrialDaysLeft < 0 || reg.GetBool("HasEnded", false))
            {
                reg.Set("HasEnded", true);
                TrialDaysLeft = -1;
            }
            // InTrial mirrors the result for other readers of the same registry key.
            reg.Set("InTrial", TrialDaysLeft >= 0);
            return TrialDaysLeft;
        }
    }

    public SyncPath GetKeyStoragePath()
    {
        return new SyncPath("LicenseKey" + StorageName);
    }

    public LicenseKey LoadKeyFromStorage()
    {
        // A missing stored value becomes an empty string, which gives an empty key and so sends
        // VerifyKeyAndDate down the trial path.
        string s = Registry.Shared.GetString(GetKeyStoragePath(), "");
        return new LicenseKey(s);
    }

    public void WriteKeyToStorage(LicenseKey lkey)
    {
        Registry.Shared.Set(GetKeyStoragePath(), lkey.Source);
    }

    public void ResetKeyStorage()
    {
        Registry.Shared.Set(GetKeyStoragePath(), (string)null);
        GlobalVariables.LicenseKeyStatus = LicenseKeyStatus.Invalid;
        // CurrentKey is set only by VerifyKeyAndDate, which must have run first.
        CurrentKey.CurrentStatus = LicenseKeyStatus.Invalid;
    }

    public LicenseKeyStatus VerifyKeyAndDate(LicenseKey lkey)
    {
        // The checked key is cached and its status is written back onto it, so later code can read
        // both.
        CurrentKey = lkey;
        CurrentKey.CurrentStatus = VerifyKeyAndDate1(lkey);
        return CurrentKey.CurrentStatus;
    }

    LicenseKeyStatus VerifyKeyAndDate1(LicenseKey lkey)
    {
        // An empty key means the user is working with the trial
        if (lkey.IsEmpty)
        {
            int d = GetRemainingTrialDays();
            // Zero remaining days still counts as in trial.
            if (d >= 0) return LicenseKeyStatus.InTrial;
            return LicenseKeyStatus.TrialExpired;
        }

        // Not empty and not in trial, let's verify the signature
        if (!VerifyKey(lkey)) return LicenseKeyStatus.Invalid;

        // Everything checked out, now test if it is expired
        // No expiry date?
        if (lkey.EndDate == null) return LicenseKeyStatus.Valid;

        // Expired?
        if (DateTime.Now > lkey.EndDate.Value) return LicenseKeyStatus.Expired;

        // Well, looks like it is valid
        return LicenseKeyStatus.Valid;
    }
    #endregion

    #region DSA
    /// <summary>
    /// Creates a new DSA pair at the provider's default size and stores both halves as XML strings
    /// under a fresh Generator element. Only AcquireGenerator attaches it to the file.
    /// </summary>
    public XElement GenerateDSACryptoKeys()
    {
        using (DSACryptoServiceProvider provider = new DSACryptoServiceProvider())
        {
            XElement gen = new XElement("Generator");
            string priv = provider.ToXmlString(true);
            gen.SetChild("Private", priv);
            string pub = provider.ToXmlString(false);
            gen.SetChild("Public", pub);
            return gen;
        }
    }

    string GenerateDSAKey(int userCount, string userData, DateTime? endDate)
    {
        using (DSACryptoServiceProvider provider = new DSACryptoServiceProvider())
        {
            // Signing needs the private half, so PrivateKey must be present.
            provider.FromXmlString(PrivateKey.ToString());
            string g = Guid.NewGuid().ToString("N");
            string s = "";

            // The signed payload is a run of tab-terminated fields: user count, optional user
            // data, optional end date and a random 32-hex-digit GUID, for example
            // "c=5\tk=<guid>\t". The GUID makes two keys with identical terms differ.
            s = "c=" + userCount + "\t";
            if (!userData.IsNull()) s += "u=" + userData + "\t";
            if (endDate != null)
            {
                // The end date is stored as a whole OLE Automation day number in hex, dropping the
                // time of day, so day 45000 becomes "AFC8".
                int dt = (int)endDate.Value.ToOADate();
                string dts = dt.ToString("X");
                s += "d=" + dts + "\t";
            }
            s += "k=" + g + "\t";

            string data = s;
            var bdata = Encoding.UTF8.GetBytes(data);
            string cdata = Convert.ToBase64String(bdata);
            // Signs a SHA-1 digest of the UTF-8 bytes. Verification hashes the UTF-8 bytes of the
            // key's SignedData, which must equal this payload.
            var asig = provider.SignData(bdata);
            string ssig = Convert.ToBase64String(asig);

            string all = LicenseKey.InjectData(cdata, ssig);
            string injkey = LicenseKey.InjectDividers(all);

            // A prefix longer than LicenseKey.PrefixLength aborts generation. A shorter one is
            // padded with '$', so "AB" at a width of 4 becomes "AB$$", and the key takes the form
            // "{prefix.body}".
            if (Prefix.Length > LicenseKey.PrefixLength) throw new Exception();
            string pr = Prefix.PadRight(LicenseKey.PrefixLength, '$');
            injkey = "{" + pr + "." + injkey + "}";

            // Verify key, our own insurance against giving out invalid keys
            LicenseKey lkey = new LicenseKey(injkey);
            // The fresh key is parsed and verified with the public key before it is returned. Any
            // mismatch between generation and LicenseKey parsing therefore throws instead of
            // handing out an unusable key.
            bool good = VerifyKey(lkey);
            if (!good) throw new Exception("Oops, generated key is invalid");
            return injkey;
        }
    }

    bool VerifyDSAKey(LicenseKey lkey)
    {
        if (lkey.IsEmpty) return false;
        if (lkey.SignedData == null) return false;
        using (DSACryptoServiceProvider provider = new DSACryptoServiceProvider())
        {
            provider.FromXmlString(PublicKey.ToString());
            // Malformed Base64 or any other failure while checking counts as an invalid key rather
            // than reaching the caller.
            try
            {
                byte[] bdata = Encoding.UTF8.GetBytes(lkey.SignedData);
                byte[] bsig = Convert.FromBase64String(lkey.Signature);
                bool good = provider.VerifyData(bdata, bsig);
                return good;
            }
            catch
            {
                return false;
            }
        }
    }
    #endregion

    #region RSA
    XElement GenerateRSACryptoKeys()
    {
        CspParameters cspParams = new CspParameters();
        // All three RSA methods use the machine key store for the CSP container.
        cspParams.Flags = CspProviderFlags.UseMachineKeyStore;
        // The generated pair has RSAKeySize bits, 384 unless the attribute says otherwise.
        using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider(RSAKeySize, cspParams))
        {
            XElement gen = new XElement("Generator");
            string priv = provider.ToXmlString(true);
            gen.SetChild("Private", priv);
            string pub = provider.ToXmlString(false);
            gen.SetChild("Public", pub);
            return gen;
        }
    }

    string GenerateRSAKey(int userCount, string userData, DateTime? endDate)
    {
        CspParameters cspParams = new CspParameters();
        cspParams.Flags = CspProviderFlags.UseMachineKeyStore;
        using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
        {
            using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider(RSAKeySize, cspParams))
            {
                // The imported private key replaces whatever key the constructor's size would have
                // produced.
                provider.FromXmlString(PrivateKey.ToString());
                string g = Guid.NewGuid().ToString("N");
                string s = "";

                s = "c=" + userCount + "\t";
                if (!userData.IsNull()) s += "u=" + userData + "\t";
                if (endDate != null)
                {
                    int dt = (int)endDate.Value.ToOADate();
                    string dts = dt.ToString("X");
                    s += "d=" + dts + "\t";
                }
                s += "k=" + g + "\t";

                string data = s;
                var bdata = Encoding.UTF8.GetBytes(data);
                string cdata = Convert.ToBase64String(bdata);
                // Signing passes the SHA-1 object so the digest matches VerifyRSAKey; the other
                // steps mirror GenerateDSAKey.
                var asig = provider.SignData(bdata, sha1);
                string ssig = Convert.ToBase64String(asig);

                string all = LicenseKey.InjectData(cdata, ssig);
                string injkey = LicenseKey.InjectDividers(all);

                if (Prefix.Length > LicenseKey.PrefixLength) throw new Exception();
                string pr = Prefix.PadRight(LicenseKey.PrefixLength, '$');
                injkey = "{" + pr + "." + injkey + "}";

                // Verify key, our own insurance against giving out invalid keys
                LicenseKey lkey = new LicenseKey(injkey);
                bool good = VerifyKey(lkey);
                if (!good) throw new Exception("Oops, generated key is invalid");
                return injkey;
            }
        }
    }

    bool VerifyRSAKey(LicenseKey lkey)
    {
        if (lkey.IsEmpty) return false;
        if (lkey.SignedData == null) return false;
        CspParameters cspParams = new CspParameters();
        cspParams.Flags = CspProviderFlags.UseMachineKeyStore;
        using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
        {
            using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider(RSAKeySize, cspParams))
            {
                provider.FromXmlString(PublicKey.ToString());
                try
                {
                    byte[] bdata = Encoding.UTF8.GetBytes(lkey.SignedData);
                    byte[] bsig = Convert.FromBase64String(lkey.Signature);
                    // Uses the same SHA-1 digest as GenerateRSAKey, and a decoding or verifying
                    // failure returns false.
                    bool good = provider.VerifyData(bdata, sha1, bsig);
                    return good;
                }
                catch
                {
                    return false;
                }
            }
        }
    }
    #endregion
}
}
