using System.Text.Json;
using System.Text.Json.Serialization;

namespace NorbeVio.Druck.Vorlagen;

/// <summary>Eine Variable der Vorlage.</summary>
public sealed record VorlageVariable(string Name, string Formel, int Summenart, string Startwert = "",
    bool JeSeite = false);

/// <summary>
/// Das gespeicherte Layout eines Formulars, als JSON.
/// </summary>
public sealed class Vorlage
{
    /// <summary>Woher der Hintergrund kommt.</summary>
    public HintergrundArt Hintergrund { get; set; }

    /// <summary>Datei des Hintergrunds, sofern <see cref="Hintergrund"/> <c>Eigenes</c> ist.</summary>
    public string? HintergrundPfad { get; set; }

    /// <summary>Datei des Hintergrunds ab Seite 2.</summary>
    public string? HintergrundFolgePfad { get; set; }

    /// <summary>
    /// Values equal to their C# default are omitted on save; Version and the margins are always
    /// written, so a zero is read back as zero and not as these initializer values.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public int Version { get; set; } = 1;

    // Ränder in mm
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public double RandLinks { get; set; } = 4;
    /// <summary>
    /// Margins are in millimetres.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public double RandOben { get; set; } = 4;
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public double RandUnten { get; set; } = 4;

    /// <summary>
    /// The lists are initialised so that they are never null after construction, even when the JSON
    /// omits them.
    /// </summary>
    public List<VorlageBereich> Bereiche { get; set; } = new();
    public List<VorlageElement> Elemente { get; set; } = new();
    public List<VorlageVariable> Variablen { get; set; } = new();

    /// <summary>Das Briefpapier, das für diese Vorlage gilt.</summary>
    public Briefpapier? Briefpapier(Briefpapier? firmenstamm) => Hintergrund switch
    {
        HintergrundArt.Eigenes => NorbeVio.Druck.Briefpapier.Von(HintergrundPfad, HintergrundFolgePfad),
        HintergrundArt.Keiner => null,
        _ => firmenstamm
    };

    /// <summary>
    /// If several areas share the same Art, only the first one counts. A missing area has height 0.
    /// </summary>
    public VorlageBereich? Bereich(BereichArt art) => Bereiche.FirstOrDefault(b => b.Art == art);
    public double Hoehe(BereichArt art) => Bereich(art)?.Hoehe ?? 0;
    public IEnumerable<VorlageElement> ElementeIn(BereichArt art) => Elemente.Where(e => e.Bereich == art);

    private static readonly JsonSerializerOptions Json = new()
    {
        WriteIndented = false,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingDefault,
        Converters = { new JsonStringEnumConverter() }
    };

    public string Speichern() => JsonSerializer.Serialize(this, Json);
    public static Vorlage Lesen(string json) => JsonSerializer.Deserialize<Vorlage>(json, Json)
        ?? throw new InvalidDataException("Das Formular ist leer.");

    /// <summary>
    /// A deep copy made by a JSON round trip, so it contains only what the serializer writes and
    /// reads.
    /// </summary>
    public Vorlage Kopie() => Lesen(Speichern());
}

/// <summary>Ein Abschnitt des Formulars mit seiner Höhe.</summary>
public sealed class VorlageBereich
{
    public BereichArt Art { get; set; }
    /// <summary>Höhe in mm.</summary>
    public double Hoehe { get; set; }
}

/// <summary>Ein Gegenstand des Formulars — Text, Bild oder Linie.</summary>
public sealed class VorlageElement
{
    public ElementArt Art { get; set; }
    public BereichArt Bereich { get; set; }

    // Geometrie in mm, relativ zum Rand
    public double X { get; set; }
    public double Y { get; set; }
    public double Breite { get; set; }
    public double Hoehe { get; set; }

    // Text
    public string Inhalt { get; set; } = "";
    public string? Formel { get; set; }
    public string? FormelFormat { get; set; }
    public string Schrift { get; set; } = "Arial";
    public double Groesse { get; set; } = 10;
    public string Farbe { get; set; } = "#000000"; // "#RRGGBB"
    public bool Fett { get; set; }
    public bool Kursiv { get; set; }
    public bool Unterstrichen { get; set; }
    public Ausrichtung Ausrichtung { get; set; }
    public bool Mehrzeilig { get; set; }
    public bool Abschneiden { get; set; }

    // Linie und Rand
    public double Strich { get; set; }             // Strichstärke in mm
    public string? Fuellung { get; set; }          // Fläche, leer = keine
    public int Rundung { get; set; }

    // Bild
    public string? Bild { get; set; }
    public BildModus BildModus { get; set; }

    // Wann ein Element erscheint
    public ExemplarBedingung Exemplar { get; set; }
    public AusgabeBedingung Ausgabe { get; set; }
    public SeitenBedingung Seite { get; set; }
    public string? NurWenn { get; set; }
    public string? FormelBedingung { get; set; }

    /// <summary>Flache Kopie des Elements.</summary>
    public VorlageElement Kopie() => (VorlageElement)MemberwiseClone();
}
