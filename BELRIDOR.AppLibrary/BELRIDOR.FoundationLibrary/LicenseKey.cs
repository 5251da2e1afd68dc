using System;
using System.Globalization;
using System.Text;

namespace BELRIDOR.FoundationLibrary
{
/// <summary>
/// A license key as the user enters it: "{PPPP.XXXXX-XXXXX-...}", a prefix of PrefixLength
/// characters, a dot, then the signed data and its signature (see InjectData) cut into groups by
/// dividers. The signed data is the UTF-8 text "c=count\t[u=user data\t][d=end date\t]k=guid\t"
/// (the end date as the hex of its OLE automation day). This class only reads a key;
/// LicenseKeyFile verifies its signature and dates.
/// </summary>
public class LicenseKey
{
    public const int PrefixLength = 4;
    const int DividerSpacing = 5;
    const char Divider = '-';
    const int LengthDigits = 4;

    #region Properties
    /// <summary>The key as entered.</summary>
    public string Source { get; private set; }

    /// <summary>What the last verification found.</summary>
    public LicenseKeyStatus CurrentStatus { get; set; }

    /// <summary>No key entered: the user works with the trial.</summary>
    public bool IsEmpty { get { return Source.IsNull(); } }

    /// <summary>The text that was signed, or null when the key cannot be read.</summary>
    public string SignedData { get; private set; }

    /// <summary>The signature (base64), or null when the key cannot be read.</summary>
    public string Signature { get; private set; }

    /// <summary>The count the key was made for (users, days...).</summary>
    public int UserCount { get; private set; }

    /// <summary>The day the key ends, or null for a key without end.</summary>
    public DateTime? EndDate { get; private set; }
    #endregion

    #region Construction
    public LicenseKey(string source)
    {
        Source = source;
        CurrentStatus = LicenseKeyStatus.Invalid;
        if (!IsEmpty) Parse(Trim(source));
    }

    /// <summary>
    /// Any failed check returns and leaves SignedData, Signature, UserCount and EndDate at null,
    /// null, 0 and null. VerifyKey reads that as an unreadable key.
    /// </summary>
    void Parse(string s)
    {
        // Shortest text accepted is the braces, the prefix and the dot, e.g. "{ABCD.}" with 7
        // characters. After the braces are cut, index PrefixLength is in range.
        if (s.Length < PrefixLength + 3 || s[0] != '{' || s[s.Length - 1] != '}') return;
        s = s.Substring(1, s.Length - 2);
        if (s[PrefixLength] != '.') return;

        string data, signature;
        // Only the text after the dot loses its dividers. The prefix is checked for nothing but
        // its length.
        if (!ExtractData(RemoveDividers(s.Substring(PrefixLength + 1)), out data, out signature)) return;

        string text;
        try
        {
            text = Encoding.UTF8.GetString(Convert.FromBase64String(data));
            // Decoded only to refuse a signature that is not base64; the bytes are not kept.
            Convert.FromBase64String(signature);
        }
        catch (FormatException)
        {
            return;
        }

        int count = 0;
        DateTime? endDate = null;
        foreach (string field in text.Split('\t'))
        {
            if (field.Length == 0) continue;
            int eq = field.IndexOf('=');
            // A field without '=' or with an empty name makes the whole key unreadable.
            if (eq < 1) return;
            string value = field.Substring(eq + 1);
            // Unknown names such as u and k are skipped. A repeated c or d keeps the last one, and
            // a missing c leaves the count 0.
            switch (field.Substring(0, eq))
            {
                case "c":
                    if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out count)) return;
                    break;
                case "d":
                    int day;
                    // Hex without "0x", as the generators write it: "AFC8" is day 45000.
                    // FromOADate throws for a day DateTime cannot hold.
                    if (!int.TryParse(value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out day)) return;
                    try { endDate = DateTime.FromOADate(day); }
                    catch (ArgumentException) { return; }
                    break;
            }
        }

        SignedData = text;
        Signature = signature;
        UserCount = count;
        EndDate = endDate;
    }
    #endregion

    #region Key Text
    /// <summary>The key as entered without the white space (line breaks of a pasted key too).</summary>
    public static string Trim(string s)
    {
        if (s == null) return null;
        var sb = new StringBuilder(s.Length);
        foreach (char c in s)
            if (!char.IsWhiteSpace(c)) sb.Append(c);
        return sb.ToString();
    }

    /// <summary>
    /// Puts the data (base64) and its signature (base64) into one text: the length of the data
    /// in LengthDigits hex digits, the data, the signature.
    /// </summary>
    public static string InjectData(string data, string signature)
    {
        // Four hex digits hold at most 0xFFFF, so data of 65536 characters or more is refused. 300
        // characters give the head "012C".
        if (data.Length >= 1 << (4 * LengthDigits)) throw new ArgumentException("The key data is too long.");
        return data.Length.ToString("X" + LengthDigits, CultureInfo.InvariantCulture) + data + signature;
    }

    /// <summary>Takes the data and the signature out of a text made by InjectData.</summary>
    static bool ExtractData(string all, out string data, out string signature)
    {
        data = signature = null;
        int length;
        if (all.Length < LengthDigits
            || !int.TryParse(all.Substring(0, LengthDigits), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out length)
            || length == 0 || LengthDigits + length >= all.Length)
            return false;
        data = all.Substring(LengthDigits, length);
        signature = all.Substring(LengthDigits + length);
        return true;
    }

    /// <summary>Cuts the text into groups of DividerSpacing characters, for reading and typing.</summary>
    public static string InjectDividers(string all)
    {
        var sb = new StringBuilder(all.Length + all.Length / DividerSpacing);
        for (int i = 0; i < all.Length; i++)
        {
            // "ABCDEFGHIJKL" becomes "ABCDE-FGHIJ-KL", with no divider at either end.
            if (i > 0 && i % DividerSpacing == 0) sb.Append(Divider);
            sb.Append(all[i]);
        }
        return sb.ToString();
    }

    static string RemoveDividers(string s)
    {
        // Hex digits and base64 never contain '-', so removing every divider gives back the text
        // InjectDividers got.
        return s.Replace(Divider.ToString(), "");
    }
    #endregion
}
}
