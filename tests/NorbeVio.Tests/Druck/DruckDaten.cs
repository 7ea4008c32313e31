/*
 * Supplies fixed master data and a calculated invoice for the print and e-invoice tests, plus
 * helpers that read PDF page texts and give each test a fresh work folder. Each call builds new
 * objects, so tests can change them freely.
 */
using System.Runtime.CompilerServices;
using NorbeVio.Domain;
using NorbeVio.Druck;
using NorbeVio.Schriften;
using UglyToad.PdfPig;

namespace NorbeVio.Tests.Druck;

/// <summary>Testdaten der Druck-Tests: Firma, Kunde und eine Rechnung mit zwei Steuersätzen.</summary>
internal static class DruckDaten
{
    /// <summary>PDFsharp findet hier keine Windows-Schriften: die Liberation-Schriften einsetzen.</summary>
    [ModuleInitializer]
    internal static void Schriften() => LiberationSchriften.Einrichten();

    /// <summary>
    /// The company has tax ID, phone and e-mail filled in, so ERechnung.Pruefen has nothing to
    /// report; tests clear single fields to provoke messages.
    /// </summary>
    public static Firma Firma() => new()
    {
        Name = "Muster Haustechnik GmbH", Strasse = "Werkstraße 5", Plz = "12345", Ort = "Musterstadt",
        UstIdNr = "DE 123 456 789", Telefon = "0123 4567", Email = "rechnung@muster.example",
        Geschaeftsfuehrer = "Erika Muster", Handelsregister = "HRB 4711",
    };

    public static List<FirmaBank> Banken() =>
        [new FirmaBank { Bankname = "Musterbank", IBAN = "DE02 1203 0000 0000 2020 51", BIC = "BYLADEM1001" }];

    /// <summary>
    /// The address number 4711 is what the e-invoice writes as the buyer ID.
    /// </summary>
    public static Adresse Kunde() => new()
    {
        AdrNr = 4711, Name1 = "Kunde AG", Strasse = "Hauptstraße 1", Plz = "54321", Ort = "Kundenstadt",
        Email = "einkauf@kunde.example", UstIdNr = "DE999999999",
    };

    /// <summary>Rechnung 1001: zwei Positionen zu 19 % (eine mit Zeilenrabatt), ein Text, eine zu 7 %, 5 % Belegrabatt.</summary>
    public static Beleg Rechnung()
    {
        // Worked sums: the 19 % lines give 25,00 + 121,50 = 146,50, less 5 % = 139,18, tax 26,44.
        // The 7 % line gives 30,00, less 5 % = 28,50, tax 2,00. The gross total is 196,12.
        var b = new Beleg
        {
            Belegart = Belegart.Rechnung, BelegNr = 1001, Belegdatum = new DateTime(2026, 3, 2),
            NettoTage = 14, Rabatt1Proz = 5,
        };
        b.AnschriftVon(Kunde());
        b.Positionen =
        [
            new() { PosNr = 1, ArtNr = "SCHR-10", ArtText = "Schrauben verzinkt", Menge = 10, EinheitText = "Stk", Einzelpreis = 2.50m, Steuersatz = 19 },
            new() { PosNr = 2, ArtText = "Montage", Menge = 3, EinheitText = "Std", Einzelpreis = 45m, RabattProz = 10, Steuersatz = 19 },
            new() { PosNr = 3, Zeilenart = PositionsArt.Text, ArtText = "Arbeiten laut Absprache" },
            new() { PosNr = 4, ArtText = "Fachbuch Heizung", Menge = 1, Einzelpreis = 30m, Steuersatz = 7 },
        ];
        // Berechne runs here so the totals are ready; tests that change Steuerberechnung or the
        // positions afterwards call it again.
        BelegRechner.Berechne(b);
        return b;
    }

    /// <summary>
    /// The empty unit dictionary leaves units to the unit text. The {NettoDatum} placeholder in the
    /// payment text is filled with the net due date, Belegdatum plus NettoTage.
    /// </summary>
    public static ERechnungDaten ERechnung(Beleg b, Firma f, Adresse kunde) =>
        new(b, f, Banken(), kunde, new Dictionary<int, string>(), "Zahlbar bis {NettoDatum} ohne Abzug.");

    /// <summary>Der Text aller Seiten, je Seite ein Eintrag.</summary>
    public static List<string> Seitentexte(string pdf)
    {
        using var dok = PdfDocument.Open(pdf);
        return dok.GetPages().Select(s => s.Text).ToList();
    }

    /// <summary>
    /// CallerMemberName names the folder after the calling test method; a folder left from an
    /// earlier run is deleted first, so every run starts empty.
    /// </summary>
    public static string Ordner([CallerMemberName] string name = "")
    {
        var ordner = Path.Combine(Path.GetTempPath(), "NorbeVio.Tests", name);
        if (Directory.Exists(ordner)) Directory.Delete(ordner, true);
        Directory.CreateDirectory(ordner);
        return ordner;
    }
}
