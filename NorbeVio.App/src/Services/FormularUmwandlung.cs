using NorbeVio.Data;
using NorbeVio.Domain;
using NorbeVio.Druck.Frx;
using NorbeVio.Druck.Vorlagen;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.App.Services;

/// <summary>Ergebnis der Umwandlung: angelegte Formulare, Kunden mit eigener Anzahl Exemplare, Hinweise.</summary>
public sealed record FormularUmwandlungErgebnis(int Formulare, int Kunden, IReadOnlyList<string> Hinweise);

/// <summary>
/// Wandelt die FoxPro-Formulare der Zuordnung (Tabelle FormularZuordnung) je Belegart in ein
/// Formular im neuen Format (Formularvorlage) um: das erste zugeordnete Formular ist das Original,
/// das zweite die Kopie, „&lt;Wurzel&gt;_PDF“ die PDF-Fassung. Kundenzuordnungen werden zur
/// kundenbezogenen Anzahl Exemplare (FormularKunde). Die FoxPro-Formulare bleiben erhalten.
/// </summary>
public static class FormularUmwandlung
{
    public static async Task<FormularUmwandlungErgebnis> AusfuehrenAsync(FakturaDbContext db,
        Func<Belegart, string> belegartText, bool ueberschreiben)
    {
        var zuordnungen = await db.FormularZuordnungen.AsNoTracking()
            .OrderBy(z => z.Belegart).ThenBy(z => z.AdrNr).ThenBy(z => z.Reihenfolge).ToListAsync();
        var vorhandeneArten = (await db.Formularvorlagen.Select(v => v.Belegart).Distinct().ToListAsync()).ToHashSet();
        var hinweise = new List<string>();
        int formulare = 0;
        var kunden = new HashSet<int>();

        foreach (var art in zuordnungen.Where(z => z.AdrNr == null).Select(z => z.Belegart).Distinct().ToList())
        {
            var text = belegartText(art);
            if (vorhandeneArten.Contains(art) && !ueberschreiben) continue;
            var standard = zuordnungen.Where(z => z.Belegart == art && z.AdrNr == null).ToList();

            var namen = standard.Take(2).Select(z => z.Formular).ToList();
            var pdfName = Formulardruck.Praefix(namen[0]) + "_PDF";
            var gelesen = await db.Formulare.AsNoTracking()
                .Where(f => namen.Contains(f.Name) || f.Name == pdfName).ToListAsync();
            FrxBericht? Bericht(string name) => gelesen.FirstOrDefault(f => f.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                is { } f ? FrxBericht.Lesen(f.Frx, f.Frt!, f.Name) : null;

            if (Bericht(namen[0]) is not { } original)
            {
                hinweise.Add($"{text}: Das Formular „{namen[0]}“ gibt es nicht – nicht umgewandelt.");
                continue;
            }
            var kopie = namen.Count > 1 ? Bericht(namen[1]) : null;
            if (namen.Count > 1 && kopie is null) hinweise.Add($"{text}: Das Formular „{namen[1]}“ gibt es nicht – ohne eigene Kopie umgewandelt.");
            if (standard.Count > 2) hinweise.Add($"{text}: Nur die ersten beiden Formulare der Zuordnung wurden übernommen.");
            var ergebnis = VorlageUmwandlung.Umwandeln(original, kopie, Bericht(pdfName));
            hinweise.AddRange(ergebnis.Hinweise.Select(h => $"{text}: {h}"));

            // Je Belegart ist nur ein Formular aktiv – das umgewandelte.
            await db.Formularvorlagen.Where(v => v.Belegart == art)
                .ExecuteUpdateAsync(s => s.SetProperty(v => v.Aktiv, false));
            var vorlage = await db.Formularvorlagen.FirstOrDefaultAsync(v => v.Belegart == art && v.Name == text);
            if (vorlage is null) db.Formularvorlagen.Add(vorlage = new Formularvorlage { Belegart = art, Name = text });
            vorlage.Inhalt = ergebnis.Vorlage.Speichern();
            vorlage.Aktiv = true;
            vorlage.Herkunft = "umgewandelt aus " + string.Join(", ", namen);
            (vorlage.AnzahlOriginal, vorlage.AnzahlKopie) = Anzahlen(standard);
            vorlage.GeaendertAm = DateTime.Now;
            formulare++;

            // Kundenzuordnungen: ihre Anzahl Original und Kopie wie beim Standard.
            foreach (var g in zuordnungen.Where(z => z.Belegart == art && z.AdrNr != null).GroupBy(z => z.AdrNr!.Value))
            {
                var zeilen = g.ToList();
                var k = await db.FormularKunden.FirstOrDefaultAsync(x => x.Belegart == art && x.AdrNr == g.Key);
                if (k is null) db.FormularKunden.Add(k = new FormularKunde { Belegart = art, AdrNr = g.Key });
                (k.AnzahlOriginal, k.AnzahlKopie) = Anzahlen(zeilen);
                kunden.Add(g.Key);
            }
            await db.SaveChangesAsync();
        }
        return new FormularUmwandlungErgebnis(formulare, kunden.Count, hinweise);
    }

    /// <summary>
    /// Original und Kopie aus der Zuordnung: mit zwei Formularen je ihre Exemplare, mit einem
    /// Formular ist das erste Exemplar das Original und jedes weitere eine Kopie.
    /// </summary>
    private static (byte Original, byte Kopie) Anzahlen(IReadOnlyList<FormularZuordnung> zeilen) =>
        zeilen.Count > 1
            ? (Anzahl(zeilen[0].Exemplare), Anzahl(zeilen[1].Exemplare))
            : (Anzahl(Math.Min(1, (int)zeilen[0].Exemplare)), Anzahl(zeilen[0].Exemplare - 1));

    private static byte Anzahl(int n) => (byte)Math.Clamp(n, 0, 9);
}
