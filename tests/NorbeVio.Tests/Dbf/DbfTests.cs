/*
 * Builds Visual FoxPro tables (.dbf) and memo files (.fpt) byte by byte in memory and checks how
 * DbfTabelle reads them and how DbfVerbund merges several of them. Tabelle writes the table header
 * through KopfSchreiben, then one fixed-length record per tuple, placing each note in its own
 * 64-byte memo block. The tests check field types, deleted records, memo text and missing fields.
 * They also check key merging across a year's table and the previous year's, and the positions
 * mode that refuses more than one table. The other test files also use the builders.
 */
using System.Buffers.Binary;
using System.Text;
using NorbeVio.Dbf;

namespace NorbeVio.Tests.Dbf;

public class DbfTests
{
    /// <summary>Schreibt eine VFP-Tabelle (.dbf) mit den Feldern NR (N 5), NAME (C 10), DATUM (D), AKTIV (L), BETRAG (Y), NOTIZ (M 4)
    /// und die Memodatei (.fpt) mit Blöcken zu 64 Bytes.</summary>
    internal static (byte[] Dbf, byte[] Memo) Tabelle(params (int Nr, string Name, bool Geloescht, string Notiz)[] saetze)
    {
        (string Name, char Typ, int Laenge, int Dez)[] felder =
            [("NR", 'N', 5, 0), ("NAME", 'C', 10, 0), ("DATUM", 'D', 8, 0), ("AKTIV", 'L', 1, 0), ("BETRAG", 'Y', 8, 4), ("NOTIZ", 'M', 4, 0)];
        // One deletion-flag byte plus the field lengths: 1 + 5 + 10 + 8 + 1 + 8 + 4 = 37.
        int satzLaenge = 1 + felder.Sum(f => f.Laenge);
        var dbf = new MemoryStream();
        KopfSchreiben(dbf, 0x30, felder, saetze.Length);

        var memo = new MemoryStream();
        // The header is padded to one full 64-byte block, so the first note starts in block 1.
        memo.Write(new byte[8] { 0, 0, 0, 0, 0, 0, 0, 64 });
        memo.Write(new byte[64 - 8]);
        var cp = Encoding.Latin1;
        foreach (var s in saetze)
        {
            // The note's block number is the current length over 64: 1 for the first record.
            int block = (int)(memo.Length / 64);
            var text = cp.GetBytes(s.Notiz);
            var bk = new byte[8];
            // Block header in big-endian: type 1, then the text length.
            BinaryPrimitives.WriteInt32BigEndian(bk, 1);
            BinaryPrimitives.WriteInt32BigEndian(bk.AsSpan(4), text.Length);
            memo.Write(bk);
            memo.Write(text);
            // Pads to the next multiple of 64. For example "erste Notiz" (11 bytes) starts at 64
            // and ends at 83, so it needs (64 − 19) % 64 = 45 bytes to reach 128; the outer % 64
            // gives 0 when the length is already aligned.
            memo.Write(new byte[(64 - (int)memo.Length % 64) % 64]);

            var satz = new byte[satzLaenge];
            // "*" marks a deleted record and a space a live one.
            satz[0] = (byte)(s.Geloescht ? '*' : ' ');
            // Field offsets follow from the lengths: NR at 1, NAME at 6, DATUM at 16, AKTIV at 24,
            // BETRAG at 25 and NOTIZ at 33.
            cp.GetBytes(s.Nr.ToString().PadLeft(5)).CopyTo(satz, 1);
            // Latin-1 uses one byte per character, so "Müller" fills 6 of the 10 bytes.
            cp.GetBytes(s.Name.PadRight(10)).CopyTo(satz, 6);
            cp.GetBytes("20240229").CopyTo(satz, 16);
            satz[24] = (byte)'T';
            // The amount is stored scaled by 10,000: 123,450,000 reads back as 12345.
            BinaryPrimitives.WriteInt64LittleEndian(satz.AsSpan(25), 123_450_000);
            // The memo field holds the block number in little-endian.
            BinaryPrimitives.WriteInt32LittleEndian(satz.AsSpan(33), block);
            dbf.Write(satz);
        }
        return (dbf.ToArray(), memo.ToArray());
    }

    /// <summary>Kopf einer .dbf-Tabelle: 32 Bytes Tabellenkopf, je Feld 32 Bytes, Abschluss 0x0D.</summary>
    internal static void KopfSchreiben(Stream dbf, byte version, IReadOnlyList<(string Name, char Typ, int Laenge, int Dez)> felder, int anzahl)
    {
        var kopf = new byte[32];
        kopf[0] = version;
        // Record count at offset 4; the header length and record length follow at offsets 8 and
        // 10.
        BinaryPrimitives.WriteInt32LittleEndian(kopf.AsSpan(4), anzahl);
        // For six fields: 32 + 6 × 32 + 1 = 225 bytes before the first record.
        BinaryPrimitives.WriteUInt16LittleEndian(kopf.AsSpan(8), (ushort)(32 + 32 * felder.Count + 1));
        BinaryPrimitives.WriteUInt16LittleEndian(kopf.AsSpan(10), (ushort)(1 + felder.Sum(f => f.Laenge)));
        kopf[29] = 0x03;
        dbf.Write(kopf);
        foreach (var f in felder)
        {
            var d = new byte[32];
            // Each field descriptor holds the name at the start, the type at byte 11, the length
            // at byte 16 and the decimals at byte 17.
            Encoding.ASCII.GetBytes(f.Name).CopyTo(d, 0);
            d[11] = (byte)f.Typ;
            d[16] = (byte)f.Laenge;
            d[17] = (byte)f.Dez;
            dbf.Write(d);
        }
        dbf.WriteByte(0x0D);
    }

    [Fact]
    public void Tabelle_LiestFeldtypenMemoUndGeloeschte()
    {
        // Record 2 is marked deleted.
        var (dbf, memo) = Tabelle((1, "Müller", false, "erste Notiz"), (2, "Weg", true, "gelöscht"), (3, "Schäfer", false, "dritte"));
        using var t = new DbfTabelle(dbf, memo);

        Assert.Equal(["NR", "NAME", "DATUM", "AKTIV", "BETRAG", "NOTIZ"], t.Felder.Select(f => f.Name));
        Assert.True(t.HatFeld("name"));
        // Saetze skips the deleted record while SatzNummer keeps the physical 1-based number, so
        // the third record stays 3.
        var saetze = t.Saetze().Select(s => (s.SatzNummer, s.Ganzzahl("NR"), s.Text("NAME"), s.Text("NOTIZ"))).ToList();
        Assert.Equal([(1, 1, "Müller", "erste Notiz"), (3, 3, "Schäfer", "dritte")], saetze);
        // AlleSaetze includes deleted records.
        Assert.Equal(3, t.AlleSaetze().Count());

        var erster = t.Saetze().First();
        Assert.Equal(new DateTime(2024, 2, 29), erster.Datum("DATUM"));
        Assert.True(erster.Logisch("AKTIV"));
        Assert.Equal(12345m, erster.Zahl("BETRAG"));
        // A field that does not exist reads as "" through Text and as null through TextOderNull.
        Assert.Equal("", erster.Text("GIBTESNICHT"));
        Assert.Null(erster.TextOderNull("GIBTESNICHT"));
    }

    [Fact]
    public void Verbund_SchluesselGiltAusDerJuengstenTabelleInDerErLebt()
    {
        // Vorjahr: 1, 2 und 3 leben; aktuelles Jahr: 1 neu, 2 nur gelöscht, 4 neu.
        var alt = Tabelle((1, "alt1", false, ""), (2, "alt2", false, ""), (3, "alt3", false, ""));
        // The later table in the list counts as the newer one.
        var neu = Tabelle((1, "neu1", false, ""), (2, "neu2", true, ""), (4, "neu4", false, ""));
        using var v = new DbfVerbund([new DbfTabelle(alt.Dbf, alt.Memo), new DbfTabelle(neu.Dbf, neu.Memo)],
            Zusammenfuehrung.Schluessel, ["NR"]);

        // NR 1 and 4 come from the newer table. NR 3 survives only in the older one. NR 2 is gone,
        // because its newest copy is deleted, which hides the live older row.
        Assert.Equal(["alt3", "neu1", "neu4"], v.Saetze().Select(s => s.Text("NAME")).ToList());
        Assert.Equal(3, v.AnzahlDatensaetze);

        using var p = new DbfVerbund([new DbfTabelle(alt.Dbf, alt.Memo)], Zusammenfuehrung.Positionen, ["NR"]);
        Assert.Equal(3, p.Saetze().Count());   // eine Tabelle: keine Zuordnung nötig
        // Positions mode cannot match records across two tables; the exception appears only when
        // ToList enumerates the records.
        using var p2 = new DbfVerbund([new DbfTabelle(alt.Dbf, alt.Memo), new DbfTabelle(neu.Dbf, neu.Memo)],
            Zusammenfuehrung.Positionen, ["NR"]);
        Assert.Throws<InvalidOperationException>(() => p2.Saetze().ToList());
    }
}
