using System;
using System.Linq;

namespace NorbeVio.Druck.Vorlagen
{
    /// <summary>Bausteine, die nachträglich in bestehende Vorlagen eingefügt werden: Abschlagszeilen
    /// und Schlusstext in Schlussrechnungen sowie kumulierte Abschläge in Abschlagsrechnungen.</summary>
    public static class VorlageBausteine
    {
        // ----- Abschlags-Einblendung in Schlussrechnungsvorlagen --------------------------------

        /// <summary>Formelbedingung, die dem vorhandenen Zahlungsvermerk einer Schlussrechnung gesetzt
        /// wird (siehe <see cref="AbschlaegeEinfuegen"/>).</summary>
        public const string OhneAbschlaege = "belege.abschlag = 0";

        /// <summary>Inhalt des Zahlungsvermerk-Elements.</summary>
        private const string Zahlungsbedingung = "{Beleg.Zahlungsbedingung}";

        /// <summary>Ergänzt eine <b>Schlussrechnungs</b>vorlage im Abschlussbereich um die Zeile
        /// „abzgl. Abschlagsrechnungen" mit „-{Abschlaege.Brutto}", eine Linie, den fett gesetzten
        /// Restbetrag „{Summe.Restbetrag}", die Liste der Abschlagsrechnungen und einen eigenen
        /// Zahlungsvermerk. Alle neuen Elemente erscheinen nur, wenn Abschläge vorhanden sind. Ein
        /// vorhandener Zahlungsvermerk im Abschlussbereich ohne Bedingung bekommt
        /// <see cref="OhneAbschlaege"/>. Idempotent (kein zweites Einfügen, wenn „{Summe.Restbetrag"
        /// schon vorhanden ist). Gibt an, ob etwas eingefügt wurde.</summary>
        public static bool AbschlaegeEinfuegen(Vorlage v)
        {
            // The presence check on "{Summe.Restbetrag" makes a second call a no-op. It runs
            // before the payment note gets its condition, so that condition is also never touched
            // twice.
            if (v.Elemente.Any(e => e.Inhalt.Contains("{Summe.Restbetrag", StringComparison.OrdinalIgnoreCase)))
                return false;
            var zahlung = v.Elemente.FirstOrDefault(e => e.Bereich == BereichArt.Abschluss
                && e.Inhalt.Trim() == Zahlungsbedingung);
            // A condition that is already set is kept. Only an empty one gets OhneAbschlaege, so
            // the old note and the new note below never both show.
            if (zahlung != null && string.IsNullOrWhiteSpace(zahlung.FormelBedingung))
                zahlung.FormelBedingung = OhneAbschlaege;
            const double zeile = 4.8;
            double x1 = 120, w1 = 46;        // Bezeichnung
            double x2 = 168, w2 = 28;        // Betrag rechtsbündig
            // Rows sit at 27, 32.5 (line), 34, 41 and 46.5 in the closing area. The area is raised
            // to at least 52 mm below so that the last row fits.
            double h0 = 27;
            VorlageElement Einfuegen(double x, double y, double breite, string inhalt, double groesse = 10, bool fett = false,
                Ausrichtung a = Ausrichtung.Links)
            {
                var e = new VorlageElement
                {
                    Bereich = BereichArt.Abschluss,
                    X = x, Y = y, Breite = breite, Hoehe = zeile, Inhalt = inhalt,
                    Groesse = groesse, Fett = fett, Ausrichtung = a,
                    Abschneiden = true,
                    NurWenn = "Abschlaege.Brutto",
                    Schrift = zahlung?.Schrift ?? "Arial"
                };
                v.Elemente.Add(e);
                return e;
            }
            Einfuegen(x1, h0, w1, "abzgl. Abschlagsrechnungen");
            Einfuegen(x2, h0, w2, "-{Abschlaege.Brutto}", a: Ausrichtung.Rechts);
            v.Elemente.Add(new VorlageElement
            {
                Art = ElementArt.Linie, Bereich = BereichArt.Abschluss,
                X = x1, Y = h0 + 5.5, Breite = x2 + w2 - x1,
                Strich = 0.3, NurWenn = "Abschlaege.Brutto"
            });
            Einfuegen(x1, h0 + 7, w1, "Restbetrag {Beleg.Waehrung}", fett: true);
            Einfuegen(x2, h0 + 7, w2, "{Summe.Restbetrag}", fett: true, a: Ausrichtung.Rechts);
            // Both the list and the second payment note wrap. They are not clipped, so long text
            // may run past the fixed 4.8 mm height.
            var liste = Einfuegen(0, h0 + 14, 196, "{Abschlaege.Texte}", 8.5);
            liste.Mehrzeilig = true;
            liste.Abschneiden = false;
            // The size comes from the existing payment note when there is one, so both notes look
            // the same.
            var pz = Einfuegen(0, h0 + 19.5, 196, Zahlungsbedingung, zahlung?.Groesse ?? 10);
            pz.Mehrzeilig = true;
            pz.Abschneiden = false;
            var bereich = v.Bereich(BereichArt.Abschluss);
            const double hoeheMin = 52;
            // The area height is only raised, never reduced.
            if (bereich != null && bereich.Hoehe < hoeheMin) bereich.Hoehe = hoeheMin;
            return true;
        }

        /// <summary>Ergänzt eine <b>Schlussrechnungs</b>vorlage unter den vorhandenen Elementen des
        /// Abschlussbereichs um die mehrzeilige Zeile <c>{Beleg.Schlusstext}</c>, die nur erscheint,
        /// wenn ein Schlusstext vorhanden ist. Schrift und Größe folgen dem Zahlungsvermerk bzw. dem
        /// ersten Textelement. Idempotent (kein zweites Einfügen, wenn „{Beleg.Schlusstext" schon
        /// vorhanden ist). Gibt an, ob etwas eingefügt wurde.</summary>
        public static bool SchlusstextEinfuegen(Vorlage v)
        {
            if (v.Elemente.Any(e => e.Inhalt.Contains("{Beleg.Schlusstext", StringComparison.OrdinalIgnoreCase)))
                return false;
            // Font and size are taken from the first text element that shows the payment terms. If
            // there is none, the first text element in the template is used. If there are no text
            // elements at all, the defaults are Arial and 10.
            VorlageElement vorbild = v.Elemente.Where(e => e.Art == ElementArt.Text).FirstOrDefault(e =>
                e.Inhalt.Contains("{Beleg.Zahlungsbedingung", StringComparison.OrdinalIgnoreCase))
                ?? v.Elemente.Where(e => e.Art == ElementArt.Text).FirstOrDefault();
            // This is the bottom edge of the lowest element in the closing area, or 0 when the
            // area is empty. The closing text starts 2 mm below it.
            double unten = v.Elemente.Where(e => e.Bereich == BereichArt.Abschluss).Select(e => e.Y + e.Hoehe)
                .DefaultIfEmpty(0).Max();
            v.Elemente.Add(new VorlageElement
            {
                Bereich = BereichArt.Abschluss,
                X = 0,
                Y = Math.Round(unten + 2, 1), Breite = 196,
                Hoehe = 4.8, Inhalt = "{Beleg.Schlusstext}", Groesse = vorbild?.Groesse ?? 10,
                Schrift = vorbild?.Schrift ?? "Arial",
                Mehrzeilig = true, Abschneiden = false,
                NurWenn = "Beleg.Schlusstext"
            });
            var bereich = v.Bereich(BereichArt.Abschluss);
            // 2 mm gap plus 4.8 mm line plus 0.7 mm gives unten + 7.5. For example, unten 46.5
            // gives an area height of 54.
            double mindestHoehe = unten + 7.5;
            if (bereich != null && bereich.Hoehe < mindestHoehe) bereich.Hoehe = Math.Round(mindestHoehe, 1);
            return true;
        }

        // ----- Abschlagsrechnungsvorlagen -------------------------------------------------------

        /// <summary>Ergänzt eine <b>Abschlagsrechnungs</b>vorlage um die Zeile
        /// „zu {Auftrag.Art} Nr. … vom …" im Seitenkopf sowie im Abschlussbereich um die kumulierten
        /// Abschlagstexte und -beträge (die vorhandenen Elemente rücken dafür 2 mm nach unten) und
        /// darunter den Hinweis <c>{Abschlag.Hinweis}</c>. Idempotent (kein zweites Einfügen, wenn
        /// „{Abschlag.KumuliertTexte" schon vorhanden ist). Gibt an, ob etwas eingefügt wurde.</summary>
        public static bool AbschlagsrechnungEinfuegen(Vorlage v)
        {
            if (v.Elemente.Any(e => e.Inhalt.Contains("{Abschlag.KumuliertTexte", StringComparison.OrdinalIgnoreCase)))
                return false;
            // All inserted elements use the font of the first text element, with Arial as the
            // default.
            string schrift = v.Elemente.Where(e => e.Art == ElementArt.Text).FirstOrDefault()?.Schrift ?? "Arial";

            VorlageElement EinfuegenSchrift(BereichArt b, double x, double y, double breite,
                string inhalt, double groesse, string nurWenn,
                Ausrichtung a = Ausrichtung.Links, bool mehrzeilig = false)
            {
                var e = new VorlageElement
                {
                    Bereich = b, X = x, Y = y, Breite = breite, Hoehe = mehrzeilig ? 0.1 : 4.8,
                    Inhalt = inhalt, Groesse = groesse, Ausrichtung = a, Mehrzeilig = mehrzeilig,
                    Abschneiden = !mehrzeilig, NurWenn = nurWenn, Schrift = schrift
                };
                v.Elemente.Add(e);
                return e;
            }

            const double auftragszeile = 86.5;
            // The order reference line in the page header is shown only when an order number
            // exists.
            EinfuegenSchrift(BereichArt.Seitenkopf, 0, auftragszeile, 120,
                "zu {Auftrag.Art} Nr. {Auftrag.Nummer} vom {Auftrag.Datum}", 9, "Auftrag.Nummer");
            const double kumuliertLinks = 34;
            // Every element already in the closing area moves down 2 mm before the cumulative
            // lines go in at Y = 1. This clears room at the top. The new elements are added after
            // this loop, so they are not shifted themselves.
            foreach (var e in v.Elemente.Where(e => e.Bereich == BereichArt.Abschluss))
                e.Y += 2.0;
            EinfuegenSchrift(BereichArt.Abschluss, kumuliertLinks, 1, 132, "{Abschlag.KumuliertTexte}",
                9.5, "Auftrag.Nummer", Ausrichtung.Links, true);
            EinfuegenSchrift(BereichArt.Abschluss, 168, 1, 28, "{Abschlag.KumuliertBetraege}",
                9.5, "Auftrag.Nummer", Ausrichtung.Rechts, true);
            // This is measured after the shift and after the two cumulative elements are added.
            // Those elements have a height of only 0.1, so the value is mostly set by the shifted
            // existing elements. For example, an element at Y 20 with height 4.8 becomes 22 + 4.8
            // = 26.8, and the note then goes at 28.3.
            double unten = v.Elemente.Where(e => e.Bereich == BereichArt.Abschluss)
                .Select(e => e.Y + e.Hoehe).DefaultIfEmpty(0).Max();
            EinfuegenSchrift(BereichArt.Abschluss, 0, unten + 1.5, 196, "{Abschlag.Hinweis}",
                8.5, "Abschlag.Hinweis", Ausrichtung.Links, true).Hoehe = 4;
            var bereich = v.Bereich(BereichArt.Abschluss);
            // The area only grows, and only to 6 mm below the lowest element. It is never made
            // smaller.
            if (bereich != null && bereich.Hoehe < unten + 6) bereich.Hoehe =
                Math.Round(unten + 6, 1);
            return true;
        }
    }
}
