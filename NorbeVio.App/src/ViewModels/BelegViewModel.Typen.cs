/*
 * Helpers and nested records for the receipt view model: matching an address to the current
 * receipt, flattening text to one line, and describing linked receipts and hand-over targets.
 */
using NorbeVio.Data;
using NorbeVio.Domain;
using NorbeVio.Druck;
using NorbeVio.Import;
using NorbeVio.App.Services;

namespace NorbeVio.App.ViewModels;

/// <summary>Erfassung eines Belegs (Angebot … Gutschrift) samt Positionen.</summary>
public partial class BelegViewModel : SeiteViewModel
{
    /// <summary>
    /// Matches only by address number against Beleg.AdrNr.
    /// </summary>
    private bool IstMeinAdresssatz(Adresse k) => k.AdrNr == Beleg.AdrNr;

    /// <summary>
    /// Null becomes empty; replacing "\r\n" before '\n' turns a Windows line break into one space,
    /// not two.
    /// </summary>
    internal static string Einzeilig(string s) => (s ?? "").Replace("\t", " ").Replace("\r\n", " ").Replace('\n', ' ');

    public sealed record BezugZeile(int Id, string Richtung, string Art, int Nummer, DateTime Datum);

    public sealed record Weitergabe(string Text, Belegart Ziel)
    {
        /// <summary>
        /// Credit notes and down-payment invoices get their own hint; any other target uses its
        /// type name from Texte.
        /// </summary>
        public string Hinweis => Ziel == Belegart.Gutschrift
            ? "Gutschrift mit allen Positionen dieser Rechnung und Bezug auf sie anlegen – nicht zu korrigierende Positionen löschen"
            : Ziel == Belegart.Abschlagsrechnung ? "Abschlagsrechnung nach Positionen, in Prozent oder als Betrag anlegen"
            : Texte.Belegart(Ziel) + " mit den Positionen dieses Belegs anlegen";
    }
}
