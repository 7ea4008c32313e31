namespace NorbeVio.Dbf;

/// <summary>
/// Mehrere .dbf-Tabellen derselben Art: die aktuelle zusammen mit ihren Vorjahren, die jüngste zuletzt.
/// </summary>
/// <remarks>
/// Welcher Satz eines Schlüssels der gültige ist, entscheidet die <see cref="Zusammenfuehrung"/>.
/// </remarks>
public sealed class DbfVerbund : IDbfQuelle
{
    private readonly IReadOnlyList<DbfTabelle> _tabellen;
    private readonly Zusammenfuehrung _art;
    private readonly string[] _felder;
    private readonly Func<IReadOnlyDictionary<string, int>>? _belegGewinner;

    public const int Geloescht = -1;

    public DbfVerbund(IReadOnlyList<DbfTabelle> tabellen, Zusammenfuehrung art, string[] felder,
        Func<IReadOnlyDictionary<string, int>>? belegGewinner = null)
    {
        if (tabellen.Count == 0)
            throw new ArgumentException("Keine Tabelle.", nameof(tabellen));
        _tabellen = tabellen;
        _art = art;
        _felder = felder;
        _belegGewinner = belegGewinner;
    }

    /// <summary>
    /// Only the newest table is asked, so a field that exists only in older tables counts as
    /// absent.
    /// </summary>
    public bool HatFeld(string name) => _tabellen[^1].HatFeld(name);

    /// <summary>
    /// Every mode except Neuestes has to enumerate and merge all tables just to count.
    /// </summary>
    public int AnzahlDatensaetze
        => _art == Zusammenfuehrung.Neuestes ? _tabellen[^1].AnzahlDatensaetze : Saetze().Count();

    /// <summary>Der steuernde Wert eines Satzes: eines seiner Felder, bei zusammengesetztem Schlüssel verkettet.</summary>
    public static string Schluessel(DbfSatz s, string[] felder)
        => felder.Length == 1 ? s.Text(felder[0]).Trim() : string.Join("|", felder.Select(f => s.Text(f).Trim()));

    /// <summary>
    /// Für jeden Schlüsselwert, der in einer der Tabellen je lebt, die Nummer der Tabelle, deren Satz gilt.
    /// Schlüsselwerte, die in einer Tabelle nur gelöscht stehen, stehen mit <see cref="Geloescht"/> darin, damit
    /// ein lebender Satz aus einer älteren Tabelle nicht doch noch herauskommt.
    /// </summary>
    public static Dictionary<string, int> Gewinner(IReadOnlyList<DbfTabelle> tabellen, string[] felder)
    {
        var g = new Dictionary<string, int>();
        for (int i = 0; i < tabellen.Count; i++)
        {
            // A key that is both live and deleted within one table counts as live there.
            var aktiv = new HashSet<string>();
            var tot = new HashSet<string>();
            foreach (DbfSatz s in tabellen[i].AlleSaetze())
                (s.Geloescht ? tot : aktiv).Add(Schluessel(s, felder));
            // A key found only deleted in table i hides every live record of that key in older
            // tables. A later table that has the key live overrides this again.
            foreach (string k in tot.Where(k => !aktiv.Contains(k)))
                g[k] = Geloescht;
            // Die jüngere Tabelle überschreibt die älteren.
            foreach (string k in aktiv)
                g[k] = i;
        }
        return g;
    }

    public IEnumerable<DbfSatz> Saetze()
    {
        if (_art == Zusammenfuehrung.Neuestes || _tabellen.Count == 1)
        {
            foreach (DbfSatz s in _tabellen[^1].Saetze())
                yield return s;
            yield break;
        }

        // For Positionen, the missing mapping only throws once enumeration starts.
        IReadOnlyDictionary<string, int> gewinner = _art == Zusammenfuehrung.Positionen
            ? _belegGewinner?.Invoke() ?? throw new InvalidOperationException("Belegzuordnung fehlt.")
            : Gewinner(_tabellen, _felder);
        // Output goes table by table, oldest first, not in key order.
        for (int i = 0; i < _tabellen.Count; i++)
            foreach (DbfSatz s in _tabellen[i].Saetze())
                // Schlüssel ohne Zuordnung gelten in der jüngsten Tabelle.
                if ((gewinner.TryGetValue(Schluessel(s, _felder), out int g) ? g : _tabellen.Count - 1) == i)
                    yield return s;
    }

    public void Dispose()
    {
        foreach (DbfTabelle t in _tabellen)
            t.Dispose();
    }
}
