/*
 * Describes an article with texts, dimensions, unit, tax keys, pricing flags, stock figures and
 * set components, and carries the creation and change stamps of IProtokolliert. Prices sit in
 * Preise, keyed by Preisgruppe and Preisliste. VkPreis reads and writes the group 1, list 1 entry,
 * and PreisFuer takes the customer's list with VkPreis as fallback. The static checks judge a
 * trimmed article number alone: " t5" counts as a text number, and "TL" passes both checks because
 * it also starts with T.
 */
namespace NorbeVio.Domain;

/// <summary>
/// Artikel- und Warenstammdaten.
/// </summary>
public class Artikel : IProtokolliert
{
    public string ArtNr { get; set; } = "";
    public string? Kurzname { get; set; }
    public string Text1 { get; set; } = "";
    public string? Text2 { get; set; }
    public string? WarengruppeNr { get; set; }

    // Abmessungen
    public decimal? Dicke { get; set; }
    public decimal? Breite { get; set; }
    public decimal? Laenge { get; set; }
    public decimal? Gewicht { get; set; }
    public decimal? Flaeche { get; set; }

    public int? MengeneinheitNr { get; set; }
    public Mengeneinheit? Mengeneinheit { get; set; }
    /// <summary>
    /// Null when no Mengeneinheit is attached; otherwise Kurzname, or Bezeichnung when Kurzname is
    /// null.
    /// </summary>
    public string? Einheit => Mengeneinheit?.Kurzname ?? Mengeneinheit?.Bezeichnung;

    // Steuern
    public int? SteuerschlWE { get; set; }
    public int? SteuerschlWA { get; set; }       // Ausgang = Verkauf
    /// <summary>
    /// Steuersatz reads only this object, not SteuerschlWA, and gives 19 when it is null.
    /// </summary>
    public Steuerschluessel? SteuerschluesselWA { get; set; }

    // Kalkulation
    public decimal? ProvisionProz { get; set; }
    public bool Provision { get; set; } = true;
    public bool Rabattfaehig { get; set; } = true;
    public bool Bonusfaehig { get; set; } = true;
    public bool Skontofaehig { get; set; } = true;
    public bool Gesperrt { get; set; }

    // Lagerverwaltung
    public bool Bestandsfuehrung { get; set; } = true;
    public decimal? EkPreis { get; set; }
    public decimal? KalkEk { get; set; }
    public decimal? DurchschnittEk { get; set; }
    public decimal? LetzterEk { get; set; }
    public DateTime? LetzterEkDatum { get; set; }
    public decimal? Mindestbestand { get; set; }
    public decimal? Lagerbestand { get; set; }
    public decimal? Auftragsbestand { get; set; }
    public decimal? Bestellt { get; set; }
    public DateTime? InventurDatum { get; set; }
    public decimal? InventurBestand { get; set; }
    public string? Lagerort { get; set; }
    public string? EanCode { get; set; }
    public string? BildPfad { get; set; }

    public bool Zusatzdruck { get; set; }
    public string? Zusatztext { get; set; }

    // Sets & Textbausteine
    public SetBerechnung SetBerechnung { get; set; } = SetBerechnung.Bestandteile;
    public List<ArtikelSet> SetPositionen { get; set; } = [];
    /// <summary>
    /// True as soon as SetPositionen holds one entry; an empty list means a plain article.
    /// </summary>
    public bool IstSet => SetPositionen.Count > 0;

    public bool IstTextbaustein { get; set; }

    /// <summary>Artikelnummern, die mit "T" beginnen, sind Textartikel.</summary>
    public static bool IstTextnummer(string? artNr) =>
        artNr?.Trim() is { Length: > 0 } nr && char.ToUpperInvariant(nr[0]) == 'T';

    /// <summary>Sonderartikel "TL" – Trennlinie in der Belegerfassung.</summary>
    public static bool IstTrennliniennummer(string? artNr) =>
        string.Equals(artNr?.Trim(), "TL", StringComparison.OrdinalIgnoreCase);

    public string? Notiz { get; set; }

    public int? ErstelltVon { get; set; }
    public DateTime? ErstelltAm { get; set; }
    public int? GeaendertVon { get; set; }
    public DateTime? GeaendertAm { get; set; }

    public byte[] RowVer { get; set; } = [];

    /// <summary>
    /// Every lookup below takes the first match, so a second entry for the same Preisgruppe and
    /// Preisliste is never read by them.
    /// </summary>
    public List<ArtikelPreis> Preise { get; set; } = [];

    /// <summary>Steuersatz aus dem Steuerschlüssel, mit 19 % als Rückfall.</summary>
    public decimal Steuersatz => SteuerschluesselWA?.Steuersatz ?? 19m;

    /// <summary>Verkaufspreis = Preis der Preisgruppe 1 / Liste 1.</summary>
    public decimal VkPreis
    {
        // Reads 0 when no group 1, list 1 entry exists.
        get => Preise.FirstOrDefault(p => p.Preisgruppe == 1 && p.Preisliste == 1)?.Preis
               ?? 0m;
        set
        {
            var preis = Preise.FirstOrDefault(p => p.Preisgruppe == 1 && p.Preisliste == 1);
            // The first write adds the entry with the ArtNr current at that moment; later writes
            // only change its Preis.
            if (preis is null)
                Preise.Add(new ArtikelPreis
                {
                    ArtNr = ArtNr, Preisgruppe = 1, Preisliste = 1, Preis = value,
                });
            else
                preis.Preis = value;
        }
    }

    /// <summary>Artikelpreis aus der Preisliste des Kunden – Fallback auf
    /// <see cref="VkPreis"/>, wenn dort kein positiver Preis hinterlegt ist.</summary>
    public decimal PreisFuer(int preisliste) =>
        Preise.FirstOrDefault(x => x.Preisgruppe == 1 && x.Preisliste == preisliste)?.Preis is { } p and > 0m
            ? p
            : VkPreis;
}

/// <summary>
/// One price of an article; Preisgruppe and Preisliste are bytes that default to 1, so a fresh
/// entry is the VkPreis entry.
/// </summary>
public class ArtikelPreis
{
    public string ArtNr { get; set; } = "";
    public byte Preisgruppe { get; set; } = 1;
    public byte Preisliste { get; set; } = 1;
    /// <summary>
    /// PreisFuer ignores a price of zero or below: for list 2 at 0 it returns VkPreis, and at 12.50
    /// it returns 12.50.
    /// </summary>
    public decimal Preis { get; set; }
}
