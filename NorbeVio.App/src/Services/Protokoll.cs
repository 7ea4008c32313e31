namespace NorbeVio.App.Services;

using System.Diagnostics;

/// <summary>
/// Schreibt Laufzeiten und Meldungen nach %LocalAppData%\NorbeVio\protokoll.txt.
/// Fehler werden verschluckt – das Protokoll darf niemals den Betrieb stören.
/// </summary>
public static class Protokoll
{
    private static readonly object Sperre = new();

    /// <summary>Die tatsächlich beschriebene Datei (%LocalAppData%\NorbeVio\protokoll.txt).</summary>
    public static string Datei { get; } = System.IO.Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NorbeVio", "protokoll.txt");

    public static void Schreibe(string text)
    {
        // The empty catch keeps logging from ever throwing into the caller, including on a full
        // disk or locked file.
        try
        {
            lock (Sperre)
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Datei)!);
                var info = new System.IO.FileInfo(Datei);
                // Past about 2 MB the file is deleted and restarted rather than rotated, so older
                // entries are lost.
                if (info.Exists && info.Length > 2_000_000) info.Delete(); // Selbstreinigung
                // The directory check, size check and append run under one lock so parallel
                // callers neither interleave lines nor delete during a write.
                System.IO.File.AppendAllText(Datei, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}  {text}{Environment.NewLine}");
            }
        }
        catch { }
    }

    /// <summary>Misst die verstrichene Zeit – protokolliert wird beim Dispose.</summary>
    public static IDisposable Messe(string was) => new Messung(was);

    private sealed class Messung : IDisposable
    {
        private readonly string _was;
        private readonly Stopwatch _uhr;
        public Messung(string was) { _was = was; _uhr = Stopwatch.StartNew(); }
        /// <summary>
        /// The time is only written when the object is disposed; without a using the measurement
        /// never appears.
        /// </summary>
        public void Dispose() => Schreibe($"{_was}: {_uhr.ElapsedMilliseconds} ms");
    }
}
