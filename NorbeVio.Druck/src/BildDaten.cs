/*
 * Expands an uncompressed palette BMP with 1, 4 or 8 bits per pixel into a 24-bit BMP that has a
 * fresh 54-byte header and the original resolution. Each pixel index is looked up in the palette
 * and written as three colour bytes. Input that is not such a BMP, or whose header points past the
 * end of the data, is returned unchanged.
 */
namespace NorbeVio.Druck;

/// <summary>
/// Logo-Daten, wie PDFsharp sie einbetten kann. Unkomprimierte Windows-BMPs mit Farbpalette
/// (1, 4 oder 8 Bit Farbtiefe) werden in ein gleichwertiges 24-Bit-BMP umgerechnet.
/// Alle anderen Daten bleiben unverändert.
/// </summary>
public static class BildDaten
{
    public static byte[] FuerPdf(byte[] daten)
    {
        // 54 bytes is the 14-byte file header plus the 40-byte info header that the reads below
        // need.
        if (daten.Length < 54 || daten[0] != 'B' || daten[1] != 'M')
        {
            return daten;
        }
        int headerSize = BitConverter.ToInt32(daten, 14);
        int breite = BitConverter.ToInt32(daten, 18);
        int hoehe = BitConverter.ToInt32(daten, 22);
        int bits = BitConverter.ToUInt16(daten, 28);
        int compression = BitConverter.ToInt32(daten, 30);
        bool palettiert = bits is 1 or 4 or 8;

        if (!palettiert
            || compression != 0
            || headerSize < 40
            || breite <= 0
            || hoehe == 0)
        {
            return daten;
        }
        int farben = BitConverter.ToInt32(daten, 46);           // biClrUsed
        // A biClrUsed of 0, or one larger than the bit depth allows, means a full palette; for
        // example, 4 bits gives 16 colours.
        if (farben <= 0 || farben > 1 << bits)
        {
            farben = 1 << bits;
        }
        int palette = 14 + headerSize;
        int offset = BitConverter.ToInt32(daten, 10);
        int zeilen = Math.Abs(hoehe);                           // negative Hoehe = Zeilen von oben
        // Rows are padded to 4 bytes. For a width of 10: at 4 bits, (40+31)/32*4 gives 8 bytes,
        // and at 24 bits, (240+31)/32*4 gives 32 bytes.
        int bildZeile = (breite * bits + 31) / 32 * 4;
        int zielZeile = (breite * 24 + 31) / 32 * 4;
        // The long arithmetic keeps a huge offset or row count from overflowing.
        if ((long)offset + (long)bildZeile * zeilen > daten.Length
            || palette + farben * 4 > daten.Length)
        {
            return daten;
        }

        byte[] ergebnis = new byte[54 + zielZeile * zeilen];
        ergebnis[0] = (byte)'B';
        ergebnis[1] = (byte)'M';
        BitConverter.GetBytes(ergebnis.Length).CopyTo(ergebnis, 2);
        BitConverter.GetBytes(54).CopyTo(ergebnis, 10);
        BitConverter.GetBytes(40).CopyTo(ergebnis, 14);
        BitConverter.GetBytes(breite).CopyTo(ergebnis, 18);
        // The sign of the height is kept, and rows are copied in the same order, so top-down
        // images stay top-down.
        BitConverter.GetBytes(hoehe).CopyTo(ergebnis, 22);
        BitConverter.GetBytes((ushort)1).CopyTo(ergebnis, 26);
        BitConverter.GetBytes((ushort)24).CopyTo(ergebnis, 28);
        BitConverter.GetBytes(zielZeile * zeilen).CopyTo(ergebnis, 34);

        // Auflösung (Pixel je Meter) aus dem Originalkopf übernehmen.
        Array.Copy(daten, 38, ergebnis, 38, 8);
        int maske = (1 << bits) - 1;

        for (int zeile = 0; zeile < zeilen; zeile++)
        {
            int quelle = offset + zeile * bildZeile;
            int ziel = 54 + zeile * zielZeile;
            for (int s = 0; s < breite; s++)
            {
                int bitStelle = s * bits;
                byte wert = daten[quelle + (bitStelle >> 3)];
                // Pixels are packed high bits first. At 4 bits, pixel 0 shifts by 4 and takes the
                // high nibble, and pixel 1 shifts by 0 and takes the low nibble.
                int pixel = (wert >> 8 - bits - (bitStelle & 7)) & maske;
                // Indices beyond the palette are clamped to its last entry.
                if (pixel >= farben)
                {
                    pixel = farben - 1;
                }
                int farbe = palette + pixel * 4;
                // Palette entries are blue, green, red, reserved, so copying the first three bytes
                // gives the 24-bit pixel order.
                ergebnis[ziel + s * 3] = daten[farbe];
                ergebnis[ziel + s * 3 + 1] = daten[farbe + 1];
                ergebnis[ziel + s * 3 + 2] = daten[farbe + 2];
            }
        }
        return ergebnis;
    }
}
