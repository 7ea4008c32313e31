/*
 * Groups the company, customer address, currencies, units, tax keys and a string template into one
 * positional record.
 */
using System.Collections.Generic;
using NorbeVio.Domain;

namespace NorbeVio.Druck.Frx
{
    /// <summary>
    /// Record equality compares all six values, but the lists only by reference, not by their
    /// contents.
    /// </summary>
    public record FrxNachschlag(Firma Firma, Adresse Kunde,
    IReadOnlyList<Waehrung> Waehrungen,
    IReadOnlyList<Mengeneinheit> Mengeneinheiten,
    IReadOnlyList<Steuerschluessel> Steuerschluessel,
    string ZahlungsVorlage);
}
