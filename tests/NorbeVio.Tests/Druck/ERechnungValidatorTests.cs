/*
 * Runs ERechnungValidator against the validator folder stubs/Validator and checks how its findings
 * are reported, then installs validator packages from zip files. The first test sets
 * RENDABEX_VALIDATOR so that OrdnerSuchen resolves to that folder. The second builds packages on
 * disk and checks that a complete one installs and an incomplete one leaves the earlier
 * installation in place.
 */
using NorbeVio.Druck;

namespace NorbeVio.Tests.Druck;

public class ERechnungValidatorTests
{
    /// <summary>Der Stand-in des Zusatzpakets (Java, KoSIT, Mustang) in stubs/Validator.</summary>
    private static string StandIn()
    {
        // Walks up from the test binaries' folder to the first ancestor that contains
        // stubs/Validator, and throws if none does.
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (Directory.Exists(Path.Combine(d.FullName, "stubs", "Validator")))
                return Path.Combine(d.FullName, "stubs", "Validator");
        throw new DirectoryNotFoundException("stubs/Validator");
    }

    [Fact]
    public async Task PruefenAsync_liefert_die_Befunde_der_Validatoren()
    {
        // The environment variable applies to the whole process, and OrdnerSuchen must return
        // exactly its value.
        Environment.SetEnvironmentVariable("RENDABEX_VALIDATOR", StandIn());
        var ordner = ERechnungValidator.OrdnerSuchen();
        Assert.Equal(StandIn(), ordner);

        var arbeit = DruckDaten.Ordner();
        var beleg = DruckDaten.Rechnung();
        var firma = DruckDaten.Firma();
        var kunde = DruckDaten.Kunde();
        // The routing ID selects XRechnung, so the XML is built with the XRechnung profile below.
        kunde.LeitwegId = "991-12345-67";
        firma.Telefon = null;       // Pflicht bei XRechnung (BR-DE-6)
        var d = DruckDaten.ERechnung(beleg, firma, kunde);
        var pdf = Path.Combine(arbeit, "rechnung.pdf");
        BelegPdf.Speichern(new BelegDruckDaten(beleg, firma, "", false), pdf, d);

        // Both the XML and the finished PDF are handed over, and the work folder receives the
        // report file.
        var ergebnis = await ERechnungValidator.PruefenAsync(ordner!, ERechnung.Xml(d, true), pdf, arbeit);

        Assert.False(ergebnis.XmlGueltig);
        // Mustang prüft die eingebettete XML mit: dieselbe Lücke.
        Assert.False(ergebnis.PdfGueltig);
        Assert.Contains(ergebnis.Meldungen, m => m.Pruefung == "ZUGFeRD (Mustang)" && m.Code == "BR-DE-6");
        Assert.False(ergebnis.Gueltig);
        // Exactly one error comes from the KoSIT check, and it carries a hint telling the user
        // what to fill in.
        var meldung = Assert.Single(ergebnis.Meldungen, m => m.Pruefung == "XML (KoSIT)" && m.Stufe == "Fehler");
        Assert.Equal("BR-DE-6", meldung.Code);
        Assert.Equal("XRechnung: Telefon und E-Mail der Firma im Firmenstamm eintragen.", meldung.Hinweis);
        Assert.StartsWith("Das Element", meldung.Text);
        Assert.True(File.Exists(ergebnis.Bericht));
    }
}

public class ERechnungValidatorPaketTests
{
    [Fact]
    public void Installieren_nimmt_ein_Paket_im_Unterordner_und_weist_ein_unvollstaendiges_ab()
    {
        var arbeit = DruckDaten.Ordner();
        var quelle = Path.Combine(arbeit, "quelle");
        var paket = Path.Combine(quelle, "E-Rechnung-pruefen");
        // Creates the files of a package: java, the KoSIT jar, its scenarios file, and Paket.txt
        // padded with spaces that PaketInfo trims.
        foreach (var datei in new[] { "jre/bin/java.exe", "kosit/validator-1.5.0-standalone.jar", "kosit/config/scenarios.xml", "Paket.txt" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(paket, datei))!);
            File.WriteAllText(Path.Combine(paket, datei), datei == "Paket.txt" ? " Paket 2026.1 \n" : "x");
        }
        var zip = Path.Combine(arbeit, "paket.zip");
        // The zip is made from quelle, so the package sits one folder deep in the archive, and
        // Installieren must still find it.
        System.IO.Compression.ZipFile.CreateFromDirectory(quelle, zip);
        var ziel = Path.Combine(arbeit, "Werkzeuge", "Validator");

        // Installieren returns the target folder and leaves no .neu working folder behind.
        Assert.Equal(ziel, ERechnungValidator.Installieren(zip, ziel));
        Assert.Equal("Paket 2026.1", ERechnungValidator.PaketInfo(ziel));
        Assert.False(Directory.Exists(ziel + ".neu"));

        // Ohne Regeln des KoSIT-Validators ist das Paket unvollständig; die Installation bleibt.
        File.Delete(Path.Combine(paket, "kosit", "config", "scenarios.xml"));
        var kaputt = Path.Combine(arbeit, "kaputt.zip");
        System.IO.Compression.ZipFile.CreateFromDirectory(quelle, kaputt);
        // The second zip lacks scenarios.xml and is rejected, while the earlier installation and
        // its package info stay as they were.
        Assert.Throws<InvalidOperationException>(() => ERechnungValidator.Installieren(kaputt, ziel));
        Assert.False(Directory.Exists(ziel + ".neu"));
        Assert.Equal("Paket 2026.1", ERechnungValidator.PaketInfo(ziel));
    }
}
