/*
 * Creates document templates per Belegart, builds their default layout and switches which template
 * of an art is active. NeuAsync serialises the layout from Standard with Speichern and stores it.
 * A new template is active only when its art has no active template yet. AktivierenAsync makes one
 * template the only active one of its art. Standard adds every element to a single list through
 * two local helpers, then hands the finished template to VorlageBausteine to insert further
 * blocks.
 */
using NorbeVio.Data;
using NorbeVio.Domain;
using NorbeVio.Druck.Vorlagen;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.App.Services;

// Verwaltung und Erstausstattung der Belegvorlagen der Datenbank.
public static class FormularvorlagenDienst
{
    // Legt zu einer Belegart eine neue Vorlage in der Grundausstattung an. Sie wird die Vorlage der
    // Belegart, wenn es noch keine aktive gibt.
    public static async Task<Formularvorlage> NeuAsync(FakturaDbContext db, Belegart art, string name)
    {
        // Aktiv is decided by a query before the insert, so the first template of an art becomes
        // active and later ones stay inactive until AktivierenAsync is called. AnzahlKopie is 1
        // for the arts Codes.IstRechnung accepts and 0 for all others.
        var vorlage = new Formularvorlage
        {
            Belegart       = art,
            Name           = name,
            Inhalt         = Standard(art, name).Speichern(),
            Aktiv          = !await db.Formularvorlagen.AnyAsync(x => x.Belegart == art && x.Aktiv),
            AnzahlOriginal = 1,
            AnzahlKopie    = Codes.IstRechnung(art) ? (byte)1 : (byte)0,
            Herkunft       = "neu angelegt",
            GeaendertAm    = DateTime.Now,
        };
        db.Formularvorlagen.Add(vorlage);
        await db.SaveChangesAsync();
        return vorlage;
    }

    // Macht eine Vorlage zur Vorlage ihrer Belegart.
    public static async Task AktivierenAsync(FakturaDbContext db, int id)
    {
        // With a retrying execution strategy, EF Core requires a transaction the caller opens to
        // run inside the strategy's ExecuteAsync, so a retry repeats the whole block.
        var strategie = db.Database.CreateExecutionStrategy();
        await strategie.ExecuteAsync(async () =>
        {
            await using var tx = await db.Database.BeginTransactionAsync();
            // FirstAsync throws when no template has this id; the transaction is then never
            // committed and the exception reaches the caller.
            var art = await db.Formularvorlagen.Where(v => v.Id == id).Select(v => v.Belegart).FirstAsync();
            // ExecuteUpdateAsync writes straight to the database and bypasses the change tracker,
            // so template entities already tracked by db keep their old Aktiv values.
            await db.Formularvorlagen.Where(v => v.Belegart == art && v.Id != id)
                .ExecuteUpdateAsync(s => s.SetProperty(v => v.Aktiv, false));
            await db.Formularvorlagen.Where(v => v.Id == id)
                .ExecuteUpdateAsync(s => s.SetProperty(v => v.Aktiv, true));
            // Both updates take effect together; if this line is not reached, disposing tx rolls
            // them back.
            await tx.CommitAsync();
        });
    }

    // Die Grundausstattung, ohne die Liste der Artikel. Die Positionsspalten richten sich nach
    // der Art: Angebot und Rechnung führen Preis und Gesamt, der Lieferschein nur die Menge.
    // Der Schlusstext wird in jede Vorlage eingefügt.
    public static Vorlage Standard(Belegart art, string titel)
    {
        // Only Lieferschein drops the price columns; every other art gets Einzelpreis, Gesamt and
        // the totals block.
        var mitPreis = art is not Belegart.Lieferschein;
        var e = new List<VorlageElement>();
        // The helper returns the added element so a caller can set Unterstrichen, Exemplar, Seite,
        // Mehrzeilig or NurWenn afterwards. Every text is clipped (Abschneiden) and has a default
        // height of 4.8.
        VorlageElement Text(BereichArt b, double x, double y, double br, string inhalt,
            double groesse = 10, bool fett = false, Ausrichtung ausrichtung = Ausrichtung.Links,
            double h = 4.8)
        {
            var el = new VorlageElement
            {
                Bereich = b, X = x, Y = y, Breite = br, Hoehe = h, Inhalt = inhalt,
                Groesse = groesse, Fett = fett, Ausrichtung = ausrichtung, Abschneiden = true,
            };
            e.Add(el);
            return el;
        }
        // By default a line starts at x 0 and is 196 wide, the full width every full-width text
        // here uses.
        void Linie(BereichArt b, double y, double x = 0, double br = 196) =>
            e.Add(new VorlageElement { Art = ElementArt.Linie, Bereich = b, X = x, Y = y, Breite = br,
                Strich = 0.3 });

        // Kopf: Anschrift des Absenders, Unterstreichung, Anschrift des Kunden, Belegdaten.
        Text(BereichArt.Seitenkopf, 0, 6, 196, "{Firma.Name}", 18, true, Ausrichtung.Rechts, 9);
        Text(BereichArt.Seitenkopf, 0, 15, 196, "{Firma.Strasse} · {Firma.PlzOrt}", 9, false,
            Ausrichtung.Rechts, 4.8);
        Text(BereichArt.Seitenkopf, 0, 20, 196, "Tel. {Firma.Telefon} · {Firma.Email}", 9, false,
            Ausrichtung.Rechts, 4.8);
        Text(BereichArt.Seitenkopf, 16, 41, 85, "{Firma.Name} · {Firma.Strasse} · {Firma.PlzOrt}", 7, false,
            Ausrichtung.Links).Unterstrichen = true;
        Text(BereichArt.Seitenkopf, 16, 47, 85, "{Anschrift.Name1}");
        Text(BereichArt.Seitenkopf, 16, 52, 85, "{Anschrift.Name2}");
        Text(BereichArt.Seitenkopf, 16, 57, 85, "{Anschrift.Strasse}");
        Text(BereichArt.Seitenkopf, 16, 64, 85, "{Anschrift.Plz} {Anschrift.Ort}");
        Text(BereichArt.Seitenkopf, 130, 47, 30, "Beleg-Nr.:");
        Text(BereichArt.Seitenkopf, 160, 47, 36, "{Beleg.Nummer}", ausrichtung: Ausrichtung.Rechts);
        Text(BereichArt.Seitenkopf, 130, 52, 30, "Datum:");
        Text(BereichArt.Seitenkopf, 160, 52, 36, "{Beleg.Datum}", ausrichtung: Ausrichtung.Rechts);
        Text(BereichArt.Seitenkopf, 130, 57, 30, "Kunden-Nr.:");
        Text(BereichArt.Seitenkopf, 160, 57, 36, "{Anschrift.KundenNr}", ausrichtung: Ausrichtung.Rechts);
        Text(BereichArt.Seitenkopf, 130, 62, 30, "Seite:");
        Text(BereichArt.Seitenkopf, 160, 62, 36, "{Seite.Nummer} von {Seite.Anzahl}",
            ausrichtung: Ausrichtung.Rechts);
        Text(BereichArt.Seitenkopf, 0, 80, 120, titel, 16, true, Ausrichtung.Links, 7.5);
        // Die Kopie-Kennzeichnung, nur unter der Bedingung der Kopie.
        Text(BereichArt.Seitenkopf, 130, 82, 66, "Kopie", 12, true, Ausrichtung.Rechts).Exemplar =
            ExemplarBedingung.NurKopie;

        // Positionskopf.
        Text(BereichArt.Seitenkopf, 0, 91, 20, "Menge", 9, true, Ausrichtung.Rechts);
        Text(BereichArt.Seitenkopf, 34, 91, 100, "Bezeichnung", 9, true);
        if (mitPreis)
        {
            Text(BereichArt.Seitenkopf, 140, 91, 26, "Einzelpreis", 9, true, Ausrichtung.Rechts);
            Text(BereichArt.Seitenkopf, 168, 91, 28, "Gesamt", 9, true, Ausrichtung.Rechts);
        }
        // The rule at 96.5 sits under the column headers, which start at 91 and are 4.8 high (91 +
        // 4.8 = 95.8).
        Linie(BereichArt.Seitenkopf, 96.5);
        // Zwischensumme der vorigen Seiten, nur auf Folgeseiten sichtbar. Über dem Inhalt der
        // Positionen, deshalb im Kopf mit eigener Seitenbedingung.
        Text(BereichArt.Seitenkopf, 120, 98, 76, "Übertrag: {Summe.Uebertrag:#,##0.00}", 9,
            ausrichtung: Ausrichtung.Rechts).Seite = SeitenBedingung.NichtErsteSeite;

        // Position.
        Text(BereichArt.Positionen, 0, .5, 20, "{Position.Menge}", ausrichtung: Ausrichtung.Rechts);
        Text(BereichArt.Positionen, 22, .5, 11, "{Position.Einheit}");
        // The text column is 104 wide when there are prices (34 + 104 = 138, before Einzelpreis at
        // 140). Without prices it is 162 wide (34 + 162 = 196, the full width).
        Text(BereichArt.Positionen, 34, .5, mitPreis ? 104 : 162, "{Position.Text}").Mehrzeilig = true;
        if (mitPreis)
        {
            Text(BereichArt.Positionen, 140, .5, 26, "{Position.Einzelpreis}",
                ausrichtung: Ausrichtung.Rechts);
            Text(BereichArt.Positionen, 168, .5, 28, "{Position.Gesamt}", ausrichtung: Ausrichtung.Rechts);
        }

        if (mitPreis)
        {
            Linie(BereichArt.Abschluss, 2, 120, 76);
            Text(BereichArt.Abschluss, 120, 4, 46, "Nettobetrag");
            Text(BereichArt.Abschluss, 168, 4, 28, "{Summe.Netto:#,##0.00}", ausrichtung: Ausrichtung.Rechts);
            // Doubled braces in the interpolated string produce literal braces: with i = 1 the row
            // at y 9 reads "zzgl. {Steuer1.Satz} % USt. auf {Steuer1.Basis}", and with i = 2 the
            // row sits at y 14. NurWenn ties each row to its tax amount field.
            for (var i = 1; i <= 2; i++)
            {
                Text(BereichArt.Abschluss, 120, 4 + i * 5, 46,
                    $"zzgl. {{Steuer{i}.Satz}} % USt. auf {{Steuer{i}.Basis}}", 9).NurWenn = $"Steuer{i}.Betrag";
                Text(BereichArt.Abschluss, 168, 4 + i * 5, 28, $"{{Steuer{i}.Betrag}}",
                    ausrichtung: Ausrichtung.Rechts).NurWenn = $"Steuer{i}.Betrag";
            }
            // The second tax row ends at 18.8 (14 + 4.8), so the rule at 20 falls just below it
            // and above the gross total at 21.5.
            Linie(BereichArt.Abschluss, 20, 120, 76);
            Text(BereichArt.Abschluss, 120, 21.5, 46, "Gesamtbetrag {Beleg.Waehrung}", 10, true);
            Text(BereichArt.Abschluss, 168, 21.5, 28, "{Summe.Brutto:#,##0.00}", 10, true,
                Ausrichtung.Rechts);
        }
        // The payment terms go below the totals at y 30 when there are prices. Otherwise they go
        // at y 4, because the Abschluss area then holds no totals. This matches the area heights
        // of 42 and 16.
        Text(BereichArt.Abschluss, 0, mitPreis ? 30 : 4, 196, "{Beleg.Zahlungsbedingung}").Mehrzeilig = true;

        // Fuß.
        Linie(BereichArt.Seitenfuss, 2);
        Text(BereichArt.Seitenfuss, 0, 4, 196,
            "{Firma.Name} · {Firma.Strasse} · {Firma.PlzOrt} · USt-IdNr. {Firma.UstIdNr} · Steuer-Nr. {Firma.SteuerNr}",
            7.5, ausrichtung: Ausrichtung.Zentriert);
        Text(BereichArt.Seitenfuss, 0, 8, 196, "Tel. {Firma.Telefon} · Fax {Firma.Fax} · {Firma.Email} · {Firma.Internet}",
            7.5, ausrichtung: Ausrichtung.Zentriert);

        // The header height of 104 covers the Übertrag line, which ends at 102.8 (98 + 4.8). The
        // Positionen height of 5.5 fits one text line at y 0.5 with height 4.8.
        var vorlage = new Vorlage
        {
            Bereiche =
            [
                new VorlageBereich { Art = BereichArt.Seitenkopf,        Hoehe = 104 },
                new VorlageBereich { Art = BereichArt.Positionen,    Hoehe = 5.5 },
                new VorlageBereich { Art = BereichArt.Abschluss,    Hoehe = mitPreis ? 42 : 16 },
                new VorlageBereich { Art = BereichArt.Seitenfuss,        Hoehe = 16 },
            ],
            Elemente = e,
        };
        // Abschläge in der Rechnung, Abschlagsangaben in der Abschlagsrechnung, Schlusstext in
        // jeder Vorlage.
        if (art == Belegart.Rechnung) VorlageBausteine.AbschlaegeEinfuegen(vorlage);
        // These blocks are inserted only after the element list and areas exist, because they work
        // on the finished template. Rechnung and Abschlagsrechnung each get their own block, and
        // the closing text is added for every art.
        if (art == Belegart.Abschlagsrechnung) VorlageBausteine.AbschlagsrechnungEinfuegen(vorlage);
        VorlageBausteine.SchlusstextEinfuegen(vorlage);
        return vorlage;
    }
}
