using System.Buffers.Binary;
using System.Globalization;
using System.Text;

namespace NorbeVio.Dbf;

/// <summary>Eine Spalte einer .dbf-Tabelle: die Angaben aus der <c>Header</c>-Struktur.</summary>
/// <param name="Name">Spaltenname in Großbuchstaben.</param>
/// <param name="Typ">Datentyp: <c>C</c> Text, <c>D</c> Datum, <c>N</c> Zahl, <c>L</c> Ja/Nein, <c>M</c> Memo-Verweis, <c>I</c>/<c>B</c>/<c>Y</c> Binärzahlen, <c>T</c> Datum und Zeit, <c>W</c> Blob.</param>
/// <param name="Offset">Lage im Datensatz, eins für das Löschen-Zeichen.</param>
/// <param name="Laenge">Breite in der Tabelle.</param>
/// <param name="Dezimalen">Nachkommastellen bei <c>N</c>.</param>
public record DbfFeld(string Name, char Typ, int Offset, int Laenge, int Dezimalen);

/// <summary>Eine .dbf-Tabelle, mit oder ohne .fpt-Memodatei.</summary>
/// <remarks>
/// Gelöschte Sätze bleiben markiert in der Datei stehen. <see cref="Saetze"/> überspringt sie,
/// <see cref="AlleSaetze"/> nicht.
/// <br/>
/// Ohne Memodatei liest <see cref="DbfSatz.Text"/> in Memofeldern eine leere Zeichenkette.
/// </remarks>
public sealed class DbfTabelle : IDbfQuelle
{
    private readonly Stream _dbf;
    private readonly Stream? _memo;
    private readonly int _memoBlockGroesse;
    private readonly Dictionary<string, DbfFeld> _felder;

    /// <summary>
    /// The code-page provider must be registered before any call to Encoding.GetEncoding for 437,
    /// 850, 852 or 1250, since .NET only ships a few encodings by default. The static constructor
    /// runs before the first table is built.
    /// </summary>
    static DbfTabelle()
        => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

    public string Pfad { get; }
    public int AnzahlDatensaetze { get; }
    public int KopfLaenge { get; }
    public int SatzLaenge { get; }
    public Encoding Kodierung { get; }
    public IReadOnlyList<DbfFeld> Felder { get; }

    /// <summary>Eine Tabelle aus Bytes im Speicher, also ohne Dateinamen.</summary>
    public DbfTabelle(byte[] dbf, byte[]? memo, string name = "", Encoding? kodierung = null)
        : this(new MemoryStream(dbf, false), memo is null ? null : new MemoryStream(memo, false), name, kodierung)
    { }

    private DbfTabelle(Stream dbf, Stream? memo, string pfad, Encoding? kodierung)
    {
        Pfad = pfad;
        _dbf = dbf;

        // The table header is 32 bytes. The record count is at byte 4, the header length at byte 8
        // and the record length at byte 10, all little-endian. The code-page byte is at 29.
        Span<byte> kopf = stackalloc byte[32];
        _dbf.ReadExactly(kopf);
        AnzahlDatensaetze = BinaryPrimitives.ReadInt32LittleEndian(kopf[4..]);
        KopfLaenge = BinaryPrimitives.ReadUInt16LittleEndian(kopf[8..]);
        SatzLaenge = BinaryPrimitives.ReadUInt16LittleEndian(kopf[10..]);
        Kodierung = kodierung ?? KodierungAusCodepageKennung(kopf[29]);

        var felder = new List<DbfFeld>();
        // Byte 0 of every record is the deletion flag, so the first field starts at offset 1.
        int offset = 1;
        var feldKopf = new byte[32];
        // Field descriptors are 32 bytes each, up to a 0x0D terminator. Only one byte is read
        // first so the terminator can be recognised before the other 31 are read.
        while (_dbf.Read(feldKopf, 0, 1) == 1 && feldKopf[0] != 0x0D)
        {
            _dbf.ReadExactly(feldKopf, 1, 31);
            // The name takes 11 bytes, padded with NUL or spaces.
            string name = Encoding.ASCII.GetString(feldKopf, 0, 11).TrimEnd('\0', ' ');
            byte laenge = feldKopf[16];
            // The type is at byte 11, the width at 16 and the decimal count at 17. Each field's
            // offset is the sum of the widths before it.
            felder.Add(new DbfFeld(name.ToUpperInvariant(), (char)feldKopf[11], offset, laenge, feldKopf[17]));
            offset += laenge;
        }
        Felder = felder;
        // ToDictionary throws on two field names that differ only in case. Lookups ignore case.
        _felder = felder.ToDictionary(f => f.Name, StringComparer.OrdinalIgnoreCase);

        // Die Memodatei wird nur gebraucht, wenn es Memo-, General- oder Blob-Felder gibt.
        if (memo is not null && felder.Any(f => f.Typ is 'M' or 'G' or 'W'))
        {
            _memo = memo;
            Span<byte> memoKopf = stackalloc byte[8];
            _memo.ReadExactly(memoKopf);
            // The memo block size is stored big-endian in bytes 6 to 7 of the memo header. A block
            // size of zero makes every memo read empty.
            _memoBlockGroesse = BinaryPrimitives.ReadUInt16BigEndian(memoKopf[6..]);
        }
        else
            memo?.Dispose();
    }

    /// <summary>Ob die Tabelle ein Feld dieses Namens hat; Vergleich ohne Rücksicht auf Groß oder Klein.</summary>
    public bool HatFeld(string name) => _felder.ContainsKey(name);
    internal DbfFeld? Feld(string name) => _felder.GetValueOrDefault(name);

    /// <summary>Die nicht gelöschten Sätze.</summary>
    public IEnumerable<DbfSatz> Saetze() => Lesen(mitGeloeschten: false);

    /// <summary>Alle Sätze, auch die gelöschten.</summary>
    public IEnumerable<DbfSatz> AlleSaetze() => Lesen(mitGeloeschten: true);

    private IEnumerable<DbfSatz> Lesen(bool mitGeloeschten)
    {
        // One buffer is reused for every record, and each DbfSatz refers to that same array. A
        // record's values are only valid until the enumeration moves on, so collecting the records
        // first would leave them all holding the last one.
        byte[] puffer = new byte[SatzLaenge];
        // Every enumeration seeks back to the first record on the shared stream. Two enumerations
        // running at once move each other's position.
        _dbf.Seek(KopfLaenge, SeekOrigin.Begin);
        for (int i = 0; i < AnzahlDatensaetze; i++)
        {
            // A file shorter than its header count ends the enumeration early, without an error.
            if (_dbf.Read(puffer, 0, SatzLaenge) < SatzLaenge)
                yield break;
            // Records whose flag byte is '*' are deleted.
            if (puffer[0] != (byte)'*' || mitGeloeschten)
                yield return new DbfSatz(this, puffer, i + 1);
        }
    }

    internal string LiesMemo(int block)
    {
        if (_memo is null || block <= 0 || _memoBlockGroesse == 0)
            return "";
        // The position is the block number times the block size, widened to long so large files do
        // not overflow. For example, block 10 with 64-byte blocks starts at byte 640.
        _memo.Seek((long)block * _memoBlockGroesse, SeekOrigin.Begin);
        Span<byte> kopf = stackalloc byte[8];
        if (_memo.Read(kopf) < 8)
            return "";
        // Each memo block starts with 8 bytes, with the content length big-endian at byte 4.
        int laenge = BinaryPrimitives.ReadInt32BigEndian(kopf[4..]);
        // Lengths above 50 000 000 bytes, or not above zero, give an empty text instead of a huge
        // allocation.
        if (laenge <= 0 || laenge > 50_000_000)
            return "";
        var puffer = new byte[laenge];
        // Read may return fewer bytes than asked for. Only the bytes actually read are decoded.
        int gelesen = _memo.Read(puffer, 0, laenge);
        return Kodierung.GetString(puffer, 0, gelesen).TrimEnd('\0');
    }

    /// <summary>
    /// Die Memodatei zu einer Tabelle, wie VFP sie ablegt: <c>belege.dbf</c> zu <c>belege.fpt</c>.
    /// </summary>
    public static string? MemoPfad(string dbfPfad)
    {
        string ordner = Path.GetDirectoryName(dbfPfad) is { Length: > 0 } verzeichnis ? verzeichnis : ".";
        string stamm = Path.GetFileNameWithoutExtension(dbfPfad);
        string memoEndung = Path.GetExtension(dbfPfad).ToLowerInvariant() switch
        {
            ".pjx" => ".pjt",
            ".scx" => ".sct",
            ".vcx" => ".vct",
            ".frx" => ".frt",
            ".mnx" => ".mnt",
            ".dbc" => ".dct",
            ".lbx" => ".lbt",
            _ => ".fpt"
        };
        // The extension is compared without regard to case, so BELEGE.FPT is found even on
        // case-sensitive file systems. The result is null when no memo file exists.
        return Directory.EnumerateFiles(ordner, stamm + ".*")
            .FirstOrDefault(f => string.Equals(Path.GetExtension(f), memoEndung, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Unknown code-page bytes, including 0, fall back to code page 1252.
    /// </summary>
    private static Encoding KodierungAusCodepageKennung(byte kennung) => kennung switch
    {
        0x01 => Encoding.GetEncoding(437),
        0x02 => Encoding.GetEncoding(850),
        0x64 => Encoding.GetEncoding(852),
        0xC8 => Encoding.GetEncoding(1250),
        _ => Encoding.GetEncoding(1252)
    };

    public void Dispose()
    {
        _dbf.Dispose();
        _memo?.Dispose();
    }
}

/// <summary>Ein Satz einer Tabelle.</summary>
public readonly struct DbfSatz
{
    private readonly DbfTabelle _tabelle;
    private readonly byte[] _daten;

    /// <summary>Die laufende Nummer, wie sie ein <c>RECNO()</c> liefert.</summary>
    public int SatzNummer { get; }

    /// <summary>Der Satz ist in der Tabelle zum Löschen markiert, bleibt aber liegen.</summary>
    public bool Geloescht => _daten[0] == (byte)'*';

    internal DbfSatz(DbfTabelle tabelle, byte[] daten, int satzNummer)
    {
        _tabelle = tabelle;
        _daten = daten;
        SatzNummer = satzNummer;
    }

    private ReadOnlySpan<byte> Roh(DbfFeld f) => _daten.AsSpan(f.Offset, f.Laenge);

    /// <summary>Inhalt eines Feldes als Text; Memo, General und Blob aus der Memodatei.</summary>
    public string Text(string feld)
    {
        // An unknown field name reads as an empty string instead of throwing.
        if (_tabelle.Feld(feld) is not { } f)
            return "";
        if (f.Typ is 'M' or 'G' or 'W')
            return _tabelle.LiesMemo(MemoBlock(f)).TrimEnd();
        return _tabelle.Kodierung.GetString(Roh(f)).TrimEnd(' ', '\0');
    }

    /// <summary>Wie <see cref="Text"/>, doch ein leeres Feld wird zu <c>null</c>.</summary>
    public string? TextOderNull(string feld)
    {
        string wert = Text(feld).Trim();
        return wert.Length == 0 ? null : wert;
    }

    /// <summary>Zahl eines Feldes; <c>I</c>, <c>Y</c> und <c>B</c> sind Binärzahlen, den Rest lesen wir als Zeichen.</summary>
    public decimal Zahl(string feld)
    {
        if (_tabelle.Feld(feld) is not { } f)
            return 0m;
        ReadOnlySpan<byte> roh = Roh(f);
        switch (f.Typ)
        {
            case 'I':
                return BinaryPrimitives.ReadInt32LittleEndian(roh);
            case 'Y':
                // Currency is a 64-bit integer scaled by 10 000. For example, 123 450 000 reads as
                // 12 345.
                return BinaryPrimitives.ReadInt64LittleEndian(roh) / 10_000m;
            case 'B':
                return (decimal)BinaryPrimitives.ReadDoubleLittleEndian(roh);
            default:
                // A decimal comma is turned into a point so both spellings parse. Text that does
                // not parse gives 0.
                string t = Encoding.ASCII.GetString(roh).Trim().TrimEnd('\0').Replace(',', '.');
                return decimal.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal z) ? z : 0m;
        }
    }

    /// <summary>
    /// The cast truncates toward zero, so 3.9 becomes 3 and -3.9 becomes -3.
    /// </summary>
    public int Ganzzahl(string feld) => (int)Zahl(feld);

    public bool Logisch(string feld)
        => _tabelle.Feld(feld) is { } f && Roh(f)[0] is (byte)'T' or (byte)'Y' or (byte)'t' or (byte)'y';

    public DateTime? Datum(string feld)
    {
        if (_tabelle.Feld(feld) is not { } f)
            return null;
        ReadOnlySpan<byte> roh = Roh(f);
        if (f.Typ == 'T')
        {
            // The day part is a Julian day number. Zero or less means the value is empty.
            int tage = BinaryPrimitives.ReadInt32LittleEndian(roh);
            if (tage <= 0)
                return null;
            int millisekunden = BinaryPrimitives.ReadInt32LittleEndian(roh[4..]);
            // Subtracting 2415019 turns the Julian day into an OLE automation date. For example,
            // 2415021 becomes 2, which is 1900-01-01. The second int holds milliseconds since
            // midnight.
            return DateTime.FromOADate(tage - 2415019).AddMilliseconds(millisekunden);
        }
        // Blank dates, dates that do not parse and years outside 1900 to 2200 all give null.
        if (DateTime.TryParseExact(Encoding.ASCII.GetString(roh).Trim(), "yyyyMMdd",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d)
            && d.Year is >= 1900 and <= 2200)
            return d;
        return null;
    }

    /// <summary>Der Memo-Block eines Feldes; bei Breite vier als Binärzahl, sonst als Zeichen.</summary>
    private int MemoBlock(DbfFeld f)
    {
        ReadOnlySpan<byte> roh = Roh(f);
        // A width of 4 holds the block number as a binary int. Wider fields hold it as ASCII
        // digits, and those that do not parse give block 0, which reads as an empty memo.
        if (f.Laenge == 4)
            return BinaryPrimitives.ReadInt32LittleEndian(roh);
        return int.TryParse(Encoding.ASCII.GetString(roh).Trim(), out int z) ? z : 0;
    }
}
