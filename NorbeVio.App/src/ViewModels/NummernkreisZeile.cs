/*
 * One row of the number ranges: a document type, its plural label and the next number.
 */
using NorbeVio.Domain;

namespace NorbeVio.App.ViewModels;

public class NummernkreisZeile
{
    public Belegart Belegart { get; init; }
    public string Text => Texte.BelegartMehrzahl(Belegart);
    public int NaechsteNr { get; set; }
}
