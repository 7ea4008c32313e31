using System.Security.Cryptography;
using System.Text.Json;

namespace NorbeVio.Data;

/// <summary>
/// Inhalt eines Lizenzschlüssels.
/// Der Schlüssel ist von einem Hersteller-Schlüsselpaar (Elliptische Kurve)
/// SIGNIERT; das Programm enthält den ÖFFENTLICHEN Teil. Erzeugt werden kann
/// ein Schlüssel nur mit dem PRIVATEN Teil (Erzeugen / NeuesSchluesselpaar).
/// </summary>
public sealed record LizenzDaten(
    int Nummer,         // fortlaufend, damit ein Schlüssel sperrbar ist
    string Firma,
    Guid Installation,  // leere GUID = Generalschlüssel für alle
    int Arbeitsplaetze,
    DateTime Ausgestellt)
{
    /// <summary>Generalschlüssel (für jede Installation) statt nur für genau eine?</summary>
    public bool IstGeneralschluessel => Installation == Guid.Empty;
}

public sealed class LizenzFehler : Exception
{
    public LizenzFehler(string meldung) : base(meldung) { }
}

public static class LizenzSchluessel
{
    const string Praefix = "CSGF2-";

    private static readonly JsonSerializerOptions Json = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };

    /// <summary>Lizenzschlüssel mit dem angegebenen ÖFFENTLICHEN Schlüssel
    /// prüfen und lesen; ohne Angabe mit allen anerkannten.</summary>
    public static LizenzDaten Lesen(string text, string? oeffentlich = null)
        => Lesen(text, oeffentlich != null ? [oeffentlich] : Anerkannt);

    /// <summary>
    /// Mit allen übergebenen ÖFFENTLICHEN Schlüsseln prüfen und lesen;
    /// gültig ist der Schlüssel, wenn einer davon passt.
    /// </summary>
    public static LizenzDaten Lesen(string text, IReadOnlyList<string> oeffentliche)
    {
        // Null counts as empty, and all whitespace is removed because a key created by Erzeugen is
        // wrapped into 64-character lines that must be joined back together.
        var bereinigt = new string((text ?? "")
            .Where(c => !char.IsWhiteSpace(c)).ToArray());  // Zeilenenden raus
        if (!bereinigt.StartsWith(Praefix, StringComparison.Ordinal))
            throw new LizenzFehler("Das ist kein NorbeVio#2-Lizenzschlüssel (er beginnt mit „CSGF2-“).");

        // Exactly one dot must separate payload and signature; Base64Url output never contains a
        // dot, so a second dot means the key was pasted incorrectly.
        var teile = bereinigt[Praefix.Length..].Split('.');
        if (teile.Length != 2)
            throw new LizenzFehler("Der Lizenzschlüssel ist unvollständig – bitte komplett kopieren.");

        byte[] inhalt, signatur;
        try
        {
            inhalt = AusBase64Url(teile[0]);
            signatur = AusBase64Url(teile[1]);
        }
        catch (FormatException)
        {
            throw new LizenzFehler("Der Lizenzschlüssel enthält ungültige Zeichen – bitte komplett kopieren.");
        }

        // The signature is checked before any JSON is read, so a key that was tampered with never
        // reaches the deserializer. It is enough for one public key in the list to match.
        if (!oeffentliche.Any(o => Geprueft(o, inhalt, signatur)))
            throw new LizenzFehler("Der Lizenzschlüssel ist ungültig (verändert oder nicht vom Hersteller).");

        LizenzDaten daten;
        try
        {
            // A payload of the JSON literal null yields null, and that case is reported as an
            // empty key.
            daten = JsonSerializer.Deserialize<LizenzDaten>(inhalt, Json)
                    ?? throw new LizenzFehler("Der Lizenzschlüssel ist leer.");
        }
        catch (JsonException)
        {
            throw new LizenzFehler("Der Lizenzschlüssel ist beschädigt.");
        }

        // A revoked number is rejected even if its signature is valid, so a key can be withdrawn
        // without changing the public keys.
        if (Gesperrt.Contains(daten.Nummer))
            throw new LizenzFehler($"Die Lizenz Nr. {daten.Nummer} wurde gesperrt.");

        return daten;
    }

    /// <summary>Mit dem PRIVATEN Schlüssel einen Lizenzschlüssel herstellen.</summary>
    public static string Erzeugen(LizenzDaten daten, string privaterSchluesselPem)
    {
        using var schluessel = ECDsa.Create();
        schluessel.ImportFromPem(privaterSchluesselPem.AsSpan());

        // The same camelCase options as in Lesen must be used, otherwise the serialized names will
        // not map back onto the record.
        var inhalt = JsonSerializer.SerializeToUtf8Bytes(daten, Json);
        var signatur = schluessel.SignData(inhalt, HashAlgorithmName.SHA256);

        var text = Praefix + Base64Url(inhalt) + "." + Base64Url(signatur);
        // In Blöcke zu 64 Zeichen umbrechen – so lässt sich der Schlüssel
        // bequemer aus Textdatei oder E-Mail übernehmen. Gelesen werden die
        // Blöcke jeweils wieder zusammengefügt (Zeilenenden werden entfernt).
        return string.Join(Environment.NewLine,
            Enumerable.Range(0, (text.Length + 63) / 64)
                      .Select(i => text.Substring(i * 64, Math.Min(64, text.Length - i * 64))));
    }

    /// <summary>Neues Schlüsselpaar: (privaterSchluesselPem, oeffentlicherSchluesselBase64).</summary>
    public static (string PrivatPem, string OeffentlichBase64) NeuesSchluesselpaar()
    {
        // Only P-256 is exported here; Geprueft takes the curve from the SubjectPublicKeyInfo, so
        // older keys on other curves can still be verified.
        using var schluessel = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        return (schluessel.ExportPkcs8PrivateKeyPem(),
                Convert.ToBase64String(schluessel.ExportSubjectPublicKeyInfo()));
    }

    static bool Geprueft(string oeffentlich, byte[] inhalt, byte[] signatur)
    {
        using var pruef = ECDsa.Create();
        // The public key is Base64 SubjectPublicKeyInfo, the format that NeuesSchluesselpaar
        // produces. A malformed entry makes this throw instead of returning false.
        pruef.ImportSubjectPublicKeyInfo(Convert.FromBase64String(oeffentlich), out _);
        return pruef.VerifyData(inhalt, signatur, HashAlgorithmName.SHA256);
    }

    /// <summary>
    /// Base64Url is used so that the signed text never contains '+', '/' or '='; "=" padding is
    /// added back when reading.
    /// </summary>
    static string Base64Url(byte[] daten)
        => Convert.ToBase64String(daten).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    static byte[] AusBase64Url(string text)
    {
        var b64 = text.Replace('-', '+').Replace('_', '/');
        // Padding is restored to a multiple of 4. For example, a length of 10 gets 2 '=' and a
        // length of 12 gets none.
        return Convert.FromBase64String(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '='));
    }

    /// <summary>Öffentlicher Lizenzschlüssel des Herstellers.</summary>
    public const string Oeffentlich =
        "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEaQi07GfzvZAF6i5VXMaV70L45aQjc2AOWbK06F0jS1iipqDLgF5QH2XrQez2Jou8zI0uw2Pk7f07esna40wCdw==";

    /// <summary>Zweiter anerkannter öffentlicher Schlüssel.</summary>
    public const string OeffentlichNotfall =
        "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEizXgMHmgH2938PGcZuGO63VdKkgdmN57kkfidiV6ise1vtlS3w8le2JC3lA7rwjIUBEVUYzp6f9FCgG/UtyyRg==";

    /// <summary>Alle vom Programm anerkannten Schlüssel.</summary>
    public static IReadOnlyList<string> Anerkannt { get; } =
        new[] { Oeffentlich, OeffentlichNotfall };

    /// <summary>Gesperrte Lizenz-Nummern (normalerweise leer).</summary>
    public static IReadOnlySet<int> Gesperrt { get; } = new HashSet<int>();
}
