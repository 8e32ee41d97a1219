// Stand-in for the Standard.Licensing package: only the members MivoTec calls
// (License.Load and License.Expiration). The validation chain is in Validation.cs.
using System.Globalization;
using System.Xml.Linq;

namespace Standard.Licensing;

/// <summary>A signed licence: the XML element <c>&lt;License&gt;</c> with its children.</summary>
public sealed class License
{
    private License(XElement root)
    {
        Root = root;
    }

    /// <summary>The parsed <c>&lt;License&gt;</c> element, as loaded (insignificant whitespace dropped).</summary>
    internal XElement Root { get; }

    /// <summary>Parses the licence XML. Malformed XML throws <see cref="System.Xml.XmlException"/>.</summary>
    public static License Load(string xml)
    {
        ArgumentNullException.ThrowIfNull(xml);
        return new License(XElement.Parse(xml));
    }

    /// <summary>
    /// The expiry in UTC, read from <c>&lt;Expiration&gt;</c> (an RFC 1123 "r" date);
    /// <see cref="DateTime.MaxValue"/> when the element is absent or empty. A value that is not a
    /// date throws <see cref="FormatException"/>.
    /// </summary>
    public DateTime Expiration
    {
        get
        {
            string? text = Child("Expiration")?.Value.Trim();
            if (string.IsNullOrEmpty(text))
            {
                return DateTime.MaxValue;
            }

            const DateTimeStyles Utc = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal;
            if (DateTime.TryParseExact(text, "r", CultureInfo.InvariantCulture, Utc, out DateTime exact))
            {
                return exact;
            }

            // Other date forms are accepted too, taken as UTC unless they carry an offset.
            return DateTime.Parse(text, CultureInfo.InvariantCulture, Utc);
        }
    }

    /// <summary>The first direct child with this local name, or null.</summary>
    internal XElement? Child(string localName) =>
        Root.Elements().FirstOrDefault(e => e.Name.LocalName == localName);
}
