/*
 * Seed helpers shared by the data tests. One helper writes a customer together with its payment
 * terms, one builds an article document line, and one writes four articles, two of them without
 * stock tracking.
 */
using NorbeVio.Data;
using NorbeVio.Domain;

namespace NorbeVio.Tests.Data;

/// <summary>Kleine Stammdaten für die Datentests.</summary>
internal static class Testdaten
{
    /// <summary>
    /// Saves payment terms number 4 and a customer, number 10001 by default, and returns the saved
    /// customer; calling it twice with the same number in one database collides.
    /// </summary>
    public static async Task<Adresse> KundeAsync(FakturaDbContext db, int adrNr = 10001)
    {
        var kondition = new Zahlungskondition { Nr = 4, Bezeichnung = "10 Tage 2 %, 30 Tage netto", NettoTage = 30, Skonto1Proz = 2m, Skonto1Tage = 10 };
        var kunde = new Adresse
        {
            AdrNr = adrNr, Kurzname = "MUELLER", Name1 = "Müller Bau GmbH", Strasse = "Hauptstr. 1", Plz = "50667", Ort = "Köln",
            ZahlungskonditionNr = 4, Zahlungskondition = kondition, NettoTage = 14, Preisliste = 2, Rabatt1Proz = 3m,
            Lieferbedingung = "frei Haus", AgbVersand = AgbVersand.AnBeleg,
        };
        db.Zahlungskonditionen.Add(kondition);
        db.Adressen.Add(kunde);
        await db.SaveChangesAsync();
        return kunde;
    }

    /// <summary>
    /// Article line with a generated text and, unless given, a 19 % tax rate.
    /// </summary>
    public static BelegPosition Zeile(int posNr, string artNr, decimal menge, decimal preis, decimal satz = 19m) => new()
    {
        PosNr = posNr, Zeilenart = PositionsArt.Artikel, ArtNr = artNr, ArtText = "Artikel " + artNr,
        Menge = menge, Einzelpreis = preis, Steuersatz = satz,
    };

    /// <summary>Ein Set (SET1: 2 × SCHR, 1 × DUEBEL, ein Text) mit geführtem und ungeführtem Bestandteil.</summary>
    public static async Task ArtikelAsync(FakturaDbContext db)
    {
        // SET1 and DUEBEL turn stock tracking off, while SCHR and ALT keep the entity default;
        // LagerTests relies on SCHR being counted.
        db.Artikel.AddRange(
            new Artikel { ArtNr = "SET1", Text1 = "Befestigungsset", Bestandsfuehrung = false },
            new Artikel { ArtNr = "SCHR", Text1 = "Schraube 6x60" },
            new Artikel { ArtNr = "DUEBEL", Text1 = "Dübel 8 mm", Bestandsfuehrung = false },
            new Artikel { ArtNr = "ALT", Text1 = "Altteil" });
        await db.SaveChangesAsync();
    }
}
