/*
 * Checks the IBAN check-digit test and the German bank code extraction, and that each code mapping
 * reads back what it writes. Belegart parsing ignores case and surrounding spaces and throws on
 * unknown codes, while PositionsArt and Steuerfall parsing fall back to a default.
 */
using NorbeVio.Domain;

namespace NorbeVio.Tests.Domain;

public class IbanUndCodesTests
{
    [Fact]
    public void Iban_GueltigUndVertippt()
    {
        Assert.True(Iban.IstGueltig("DE89 3704 0044 0532 0130 00"));
        // Blz accepts lower case and unspaced input and returns the bank code part of a German
        // IBAN.
        Assert.Equal("37040044", Iban.Blz("de89370400440532013000"));
        Assert.False(Iban.IstGueltig("DE89 3704 0044 0532 0130 01"));   // Prüfziffer passt nicht
        Assert.False(Iban.IstGueltig("DE89 3704 0044 0532 0130"));      // zu kurz für DE
        Assert.Null(Iban.Blz("AT611904300234573201"));                  // nur DE hat eine BLZ
    }

    [Fact]
    public void Codes_InBeideRichtungen()
    {
        foreach (var (art, code) in Codes.AlleBelegarten)
            Assert.Equal(art, Codes.BelegartAus(" " + code.ToLowerInvariant() + " "));
        Assert.Equal("RE", Belegart.Rechnung.Code());
        Assert.Throws<InvalidOperationException>(() => Codes.BelegartAus("XX"));

        foreach (var art in Enum.GetValues<PositionsArt>())
            Assert.Equal(art, Codes.PositionsArtAus(art.Code()));
        // 'Z' maps to Text and an unknown character maps to Artikel, so reading a line kind does
        // not fail.
        Assert.Equal(PositionsArt.Text, Codes.PositionsArtAus('Z'));
        Assert.Equal(PositionsArt.Artikel, Codes.PositionsArtAus('?'));

        foreach (var fall in Enum.GetValues<Steuerfall>())
            Assert.Equal(fall, Codes.SteuerfallAus(fall.Code()));
        // An unknown tax-case character reads as Normal.
        Assert.Equal(Steuerfall.Normal, Codes.SteuerfallAus('9'));
    }
}
