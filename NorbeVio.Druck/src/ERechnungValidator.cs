/*
 * Runs two external Java validators from a locally installed tool folder against a generated
 * e-invoice and turns their output into one uniform list of messages. Folder lookup and
 * installation test each candidate folder for a bundled java.exe, a KoSIT standalone jar and its
 * scenarios.xml. PruefenAsync writes the XML bytes into a work folder, runs KoSIT and parses its
 * XML report, then, if a PDF path is given and a Mustang jar exists, runs Mustang and scrapes its
 * tagged console output with regular expressions. Both steps append to one shared list, which is
 * grouped, counted, given user hints and sorted before it becomes the result.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace NorbeVio.Druck;

/// <summary>Eine Prüfmeldung.</summary>
public sealed record ValidatorMeldung(
    string Pruefung,
    /// <summary>Fehler, Warnung oder Hinweis.</summary>
    string Stufe,
    string? Code,
    string Text,
    /// <summary>Für zusammengefasste Meldungen.</summary>
    int Anzahl = 1,
    /// <summary>Untertitel: Was kann der Nutzer tun?</summary>
    string? Hinweis = null);

/// <summary>Ergebnis der E-Rechnungs-Prüfung.</summary>
public sealed record ValidatorErgebnis(
    /// <summary>true = gültig, false = ungültig, null = nicht geprüft.</summary>
    bool? XmlGueltig,
    /// <summary>true = gültig, false = ungültig, null = nicht geprüft.</summary>
    bool? PdfGueltig,
    IReadOnlyList<ValidatorMeldung> Meldungen,
    /// <summary>Pfad zum HTML-Bericht des KoSIT-Validators.</summary>
    string? Bericht)
{
    /// <summary>Gesamtergebnis – ungültig, sobald eine der Prüfungen fehlschlägt.</summary>
    public bool Gueltig => XmlGueltig != false && PdfGueltig != false;
}

/// <summary>
/// Prüft die ausgegebene Rechnung gegen EN 16931 (XRechnung-CII) und PDF/A-3 –
/// mit dem KoSIT-XRechnung-Validator und mit Mustangproject.
///
/// Beide sind Java-Programme im Zusatzpaket „NorbeVio – E-Rechnung prüfen“.
/// </summary>
public static class ERechnungValidator
{
    /// <summary>
    /// Relative path appended both to the machine-wide application data folder and to the program
    /// folder, so both locations share one layout.
    /// </summary>
    private const string Unterordner = @"Werkzeuge\Validator";

    /// <summary>
    /// Computed anew on every access; it is the default target of Installieren and the second place
    /// OrdnerSuchen tries.
    /// </summary>
    public static string StandardOrdner => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        "NorbeVio", Unterordner);

    /// <summary>
    /// Den Ordner suchen, in dem Java und die Validatoren liegen: $RENDABEX_VALIDATOR,
    /// %programdata%\NorbeVio\Werkzeuge\Validator oder ein Werkzeuge-Ordner
    /// neben der Programmdatei. Null = nicht installiert.
    /// </summary>
    public static string? OrdnerSuchen()
    {
        // The environment variable wins only if it is non-empty and its folder passes the
        // completeness check; otherwise the search falls through without any message.
        string? ordner = Environment.GetEnvironmentVariable("RENDABEX_VALIDATOR");
        if (ordner is { Length: > 0 } && Vollstaendig(ordner)) return ordner;
        if (Vollstaendig(StandardOrdner)) return StandardOrdner;
        // Only the program folder itself is checked, so a Werkzeuge folder beside the executable
        // is found; during development the environment variable points elsewhere.
        string daneben = Path.Combine(AppContext.BaseDirectory, Unterordner);
        if (Vollstaendig(daneben)) return daneben;
        // Null when none of the three candidates holds java.exe, a KoSIT jar and scenarios.xml
        // together.
        return null;
    }

    /// <summary>Zusatzpaket nach %programdata%\NorbeVio installieren. Liefert den Zielordner.</summary>
    public static string Installieren(string zip, string? ziel = null)
    {
        // Extraction goes first into a sibling folder ending in ".neu", so an incomplete archive
        // never replaces a working installation; a leftover from an earlier attempt is removed
        // beforehand so its files cannot collide.
        ziel ??= StandardOrdner;
        string arbeit = ziel + ".neu";
        if (Directory.Exists(arbeit)) Directory.Delete(arbeit, recursive: true);
        ZipFile.ExtractToDirectory(zip, arbeit);
        // The tool files may sit at the archive root or inside a top-level folder; e.g. an archive
        // holding "Validator\jre\..." yields arbeit\Validator as the content folder.
        string? inhalt = Vollstaendig(arbeit)
            ? arbeit
            : Directory.GetDirectories(arbeit).FirstOrDefault(Vollstaendig);
        if (inhalt is null)
        {
            Directory.Delete(arbeit, recursive: true);
            throw new InvalidOperationException(
                "Die Datei ist kein vollständiges Zusatzpaket „E-Rechnung prüfen“ (Java, KoSIT-Validator und Regeln fehlen).");
        }
        // The old installation is deleted only after the new content has passed the completeness
        // check.
        if (Directory.Exists(ziel)) Directory.Delete(ziel, recursive: true);
        // Directory.Move needs the destination's parent to exist, e.g. on a machine without a
        // NorbeVio folder yet.
        Directory.CreateDirectory(Path.GetDirectoryName(ziel)!);
        Directory.Move(inhalt, ziel);
        // When the content came from a subfolder, the emptied ".neu" shell remains after the move
        // and is removed here; when it was the root itself, it has been moved away and nothing is
        // left.
        if (Directory.Exists(arbeit)) Directory.Delete(arbeit, recursive: true);
        return ziel;
    }

    /// <summary>Versionszeile des Pakets (Paket.txt).</summary>
    public static string? PaketInfo(string ordner)
    {
        string datei = Path.Combine(ordner, "Paket.txt");
        // Null when there is no Paket.txt; surrounding whitespace and the trailing newline are
        // trimmed.
        return File.Exists(datei) ? File.ReadAllText(datei).Trim() : null;
    }

    /// <summary>
    /// The Mustang jar is not required here: a folder without it still counts as complete, and the
    /// PDF check is then skipped in PruefenAsync.
    /// </summary>
    private static bool Vollstaendig(string ordner) =>
        File.Exists(Java(ordner))
        && KositJar(ordner) is not null
        && File.Exists(Path.Combine(ordner, "kosit", "config", "scenarios.xml"));

    private static string Java(string ordner) => Path.Combine(ordner, "jre", "bin", "java.exe");

    private static string? KositJar(string ordner) =>
        Jar(Path.Combine(ordner, "kosit"), "validator-*-standalone.jar");

    private static string? MustangJar(string ordner) =>
        Jar(Path.Combine(ordner, "mustang"), "Mustang-CLI-*.jar");

    /// <summary>
    /// Sorting compares names as text, so with several matching jars the name that sorts last is
    /// used.
    /// </summary>
    private static string? Jar(string ordner, string muster) =>
        Directory.Exists(ordner)
            ? Directory.GetFiles(ordner, muster).OrderBy(f => f).LastOrDefault()
            : null;

    /// <summary>
    /// Die Rechnung prüfen. <paramref name="xml"/> ist die ZUGFeRD-/XRechnung-CII,
    /// <paramref name="pdf"/> die ZUGFeRD-Rechnung als Datei (Mustang prüft
    /// PDF/A-Konformität und eingebettete XML).
    /// </summary>
    public static async Task<ValidatorErgebnis> PruefenAsync(
        string ordner, byte[] xml, string? pdf, string arbeitsordner, CancellationToken ct = default)
    {
        // The fixed name e-rechnung.xml matters: KositAsync later looks for reports named
        // e-rechnung-report.xml and .html in the same folder. An existing file is overwritten.
        Directory.CreateDirectory(arbeitsordner);
        string xmlDatei = Path.Combine(arbeitsordner, "e-rechnung.xml");
        await File.WriteAllBytesAsync(xmlDatei, xml, ct);

        // Both validator steps append raw messages to this shared list; duplicates are merged only
        // once, at the end.
        List<ValidatorMeldung> meldungen = [];
        (bool? xmlOk, string? bericht) = await KositAsync(ordner, xmlDatei, arbeitsordner, meldungen, ct);
        bool? pdfOk = null;
        // Without a PDF path or a Mustang jar, PdfGueltig stays null, meaning not checked, which
        // Gueltig treats as passing.
        if (pdf is not null && MustangJar(ordner) is { } mustang)
            pdfOk = await MustangAsync(ordner, mustang, pdf, meldungen, ct);

        return new ValidatorErgebnis(xmlOk, pdfOk, Zusammenfassen(meldungen), bericht);
    }

    // --- KoSIT-XRechnung-Validator --------------------------------------------

    private static async Task<(bool? Ok, string? Bericht)> KositAsync(
        string ordner, string xml, string arbeitsordner, List<ValidatorMeldung> meldungen, CancellationToken ct)
    {
        string config = Path.Combine(ordner, "kosit", "config");
        // Expects a folder that passed the completeness check, since the KoSIT jar is taken as
        // present. Exit code and console output are not inspected; the outcome is read from the
        // report file alone.
        await JavaAsync(ordner, ["-jar", KositJar(ordner)!,
            "-s", Path.Combine(config, "scenarios.xml"), "-r", config,
            "-o", arbeitsordner, "-h", xml], ct);

        string xmlBericht = Path.Combine(arbeitsordner, "e-rechnung-report.xml");
        // A rejected invoice still produces a report, so only a missing report is treated as an
        // exception.
        if (!File.Exists(xmlBericht))
            throw new InvalidOperationException("Der KoSIT-Validator hat keinen Prüfbericht erstellt.");

        XDocument bericht = XDocument.Load(xmlBericht);
        XNamespace ns = "http://www.xoev.de/de/validator/varl/1";
        // Each message element in the report namespace becomes one entry; a missing level
        // attribute maps to Fehler through Stufe.
        foreach (XElement meldung in bericht.Descendants(ns + "message"))
            meldungen.Add(new ValidatorMeldung(
                "XML (KoSIT)",
                Stufe((string?)meldung.Attribute("level")),
                (string?)meldung.Attribute("code"),
                Bereinigen(meldung.Value)));

        // Valid only when the first child of the first assessment element is named accept; a
        // report without an assessment gives false, not null.
        bool ok = bericht.Descendants(ns + "assessment").Elements().FirstOrDefault()?.Name.LocalName == "accept";
        string html = Path.Combine(arbeitsordner, "e-rechnung-report.html");
        return (ok, File.Exists(html) ? html : null);
    }

    // --- Mustangproject -------------------------------------------------------

    private static async Task<bool?> MustangAsync(
        string ordner, string jar, string pdf, List<ValidatorMeldung> meldungen, CancellationToken ct)
    {
        // Mustang's console output is the only source of results; the exit code is not inspected.
        string ausgabe = await JavaAsync(ordner,
            ["-jar", jar, "--action", "validate", "--no-notices", "--source", pdf], ct);

        // (?s) lets the lazy match span lines and take the first section; a missing section yields
        // an empty string, and only when both are empty does the check fail.
        string pdfTeil = Regex.Match(ausgabe, @"(?s)<pdf>(.*?)</pdf>").Groups[1].Value;
        string xmlTeil = Regex.Match(ausgabe, @"(?s)<xml>(.*?)</xml>").Groups[1].Value;
        if (pdfTeil.Length == 0 && xmlTeil.Length == 0)
            throw new InvalidOperationException("Mustang hat kein Ergebnis geliefert.");

        // Each failed PDF/A rule becomes an error whose code joins clause and test number, e.g.
        // clause=6.2.11.4.1, testNumber=1 gives "PDF/A 6.2.11.4.1-1", which Hinweis catches by its
        // "PDF/A" prefix.
        foreach (Match m in Regex.Matches(pdfTeil,
                     @"clause=([\d.]+), testNumber=(\d+)\], status=failed, message=(.*?), location="))
            meldungen.Add(new ValidatorMeldung(
                "PDF/A-3 (Mustang)", "Fehler", $"PDF/A {m.Groups[1].Value}-{m.Groups[2].Value}",
                m.Groups[3].Value.Trim()));

        // The backreference makes the closing tag match the opening one; the code is taken from
        // the raw inner text, while the shown text is the HTML-decoded one.
        foreach (Match m in Regex.Matches(xmlTeil, @"(?s)<(error|warning)\b[^>]*>(.*?)</\1>"))
        {
            string text = WebUtility.HtmlDecode(m.Groups[2].Value);
            meldungen.Add(new ValidatorMeldung(
                "ZUGFeRD (Mustang)", Stufe(m.Groups[1].Value), Code(m.Groups[2].Value), Bereinigen(text)));
        }

        string pdfStatus = Regex.Match(pdfTeil, "<summary status=\"(\\w+)\"").Groups[1].Value;
        string xmlStatus = Regex.Match(xmlTeil, "<summary status=\"(\\w+)\"").Groups[1].Value;
        // The PDF part must state "valid" explicitly, whereas the XML part only must not state
        // "invalid", so a missing XML summary still passes.
        return pdfStatus == "valid" && xmlStatus != "invalid";
    }

    // --- Ablauf ---------------------------------------------------------------

    private static async Task<string> JavaAsync(string ordner, string[] argumente, CancellationToken ct)
    {
        // Standard input is redirected and closed right after start so Java sees end of input
        // instead of waiting; the -D flags make the JVM write UTF-8 to match the decoding set
        // here.
        System.Diagnostics.ProcessStartInfo start = new(Java(ordner))
        {
            UseShellExecute = false, CreateNoWindow = true,
            WorkingDirectory = ordner,
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8, StandardErrorEncoding = Encoding.UTF8,
        };
        start.ArgumentList.Add("-Dstdout.encoding=UTF-8");
        start.ArgumentList.Add("-Dstderr.encoding=UTF-8");
        foreach (string a in argumente) start.ArgumentList.Add(a);
        using System.Diagnostics.Process p = System.Diagnostics.Process.Start(start)
            ?? throw new InvalidOperationException("Java konnte nicht gestartet werden.");
        p.StandardInput.Close();
        // Both streams are read concurrently before waiting for exit, so a full error pipe cannot
        // stall the process; the error text is awaited but discarded.
        Task<string> aus = p.StandardOutput.ReadToEndAsync(ct);
        Task<string> fehler = p.StandardError.ReadToEndAsync(ct);
        await p.WaitForExitAsync(ct);
        await fehler;
        return await aus;
    }

    /// <summary>
    /// Any unrecognised or null level becomes Fehler, e.g. "ERROR" or a missing attribute.
    /// </summary>
    private static string Stufe(string? level) => level?.ToLowerInvariant() switch
    {
        "warning" => "Warnung",
        "information" or "info" or "notice" => "Hinweis",
        _ => "Fehler",
    };

    /// <summary>
    /// Bracketed rule ids come first, e.g. "[BR-DE-15]" gives "BR-DE-15"; otherwise a schema id
    /// such as "cvc-complex-type.2.4.a"; otherwise null.
    /// </summary>
    private static string? Code(string text) =>
        Regex.Match(text, @"\[(BR-[\w-]+|PEPPOL-[\w-]+)\]") is { Success: true } br ? br.Groups[1].Value
        : Regex.Match(text, @"cvc-[\w.-]+") is { Success: true } cvc ? cvc.Value
        : null;

    /// <summary>
    /// Text bereinigen: Herkunftsangaben, Regelpräfixe, SAX-Fehlerpräfixe und
    /// rohes JSON entfernen, Leerraum zusammenfassen.
    /// </summary>
    private static string Bereinigen(string text)
    {
        // Steps run in order: e.g. "[BR-DE-15]-Text [ID BR-DE-15] from X)" loses its trailing
        // origin, then its leading prefix, leaving "Text"; the fourth step turns {"key":12} into
        // 12.
        text = Regex.Replace(text, @"\s*\[ID [\w-]+\] from \S+\)?\s*$", "");
        text = Regex.Replace(text, @"^\[[\w-]+\]-", "");
        text = Regex.Replace(text, @"^schema validation fails:org\.xml\.sax\.SAXParseException;\s*", "");
        text = Regex.Replace(text, @"\{""[^""]*"":(\w+)\}", "$1");
        return Regex.Replace(text, @"\s+", " ").Trim();
    }

    /// <summary>
    /// Meldungen bündeln: gleiche Meldungen werden zusammengefasst,
    /// Anzahl und Lösung ergänzt.
    /// </summary>
    private static List<ValidatorMeldung> Zusammenfassen(List<ValidatorMeldung> meldungen) =>
        meldungen
            .GroupBy(m => (m.Pruefung, m.Stufe, m.Code, m.Text))
            .Select(g => g.First() with { Anzahl = g.Count(), Hinweis = Hinweis(g.Key.Code) })
            .OrderBy(m => m.Stufe == "Fehler" ? 0 : m.Stufe == "Warnung" ? 1 : 2)
            .ThenBy(m => m.Pruefung)
            .ToList();

    /// <summary>Hinweis für den Nutzer, was er tun kann.</summary>
    private static string? Hinweis(string? code) => code switch
    {
        "BR-AE-02" => "§ 13b: USt-IdNr. der Firma (Firmenstamm) und des Kunden (Adresse → Steuer) eintragen.",
        "BR-CO-26" or "BR-S-02" => "USt-IdNr. oder Steuernummer der Firma im Firmenstamm eintragen.",
        "BR-IC-02" => "EU-Lieferung: USt-IdNr. der Firma und des Kunden eintragen.",
        "BR-IC-12" => "EU-Lieferung: Lieferland fehlt (Anschrift bzw. Lieferadresse mit Land).",
        "BR-08" or "BR-09" => "Anschrift der Firma (Firmenstamm) mit Land vollständig eintragen.",
        "BR-10" or "BR-11" => "Anschrift des Kunden mit Land vollständig eintragen.",
        "BR-DE-2" => "XRechnung: Kontakt der Firma (Geschäftsführer, Telefon, E-Mail) im Firmenstamm eintragen.",
        "BR-DE-5" or "BR-DE-6" or "BR-DE-7" => "XRechnung: Telefon und E-Mail der Firma im Firmenstamm eintragen.",
        "BR-DE-15" => "XRechnung: Leitweg-ID des Kunden (Adresse) eintragen.",
        "BR-DE-19" or "BR-DE-23-a" => "IBAN der Firma im Firmenstamm (Bankverbindungen) prüfen.",
        "BR-DE-26" or "PEPPOL-EN16931-R010" => "E-Mail-Adresse des Kunden (Adresse) eintragen.",
        _ when code?.StartsWith("cvc-") == true => "Aufbau der XML-Datei fehlerhaft – bitte an den Programmhersteller melden.",
        _ when code?.StartsWith("PDF/A") == true => "PDF-Format fehlerhaft – bitte an den Programmhersteller melden.",
        _ => null,
    };
}
