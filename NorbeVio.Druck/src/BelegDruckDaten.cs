using NorbeVio.Domain;

namespace NorbeVio.Druck;

/// <summary>
/// Alles, was <see cref="BelegPdf"/> für einen Beleg druckt: Beleg, Firma, Zahlungstext-Vorlage,
/// Briefpapier, Formulare, Demo-Kennzeichen, Abschlagskontext, der Kunde bzw. Lieferant und die
/// beigefügten AGB.
/// </summary>
public sealed record BelegDruckDaten
{
    public BelegDruckDaten(Beleg beleg, Firma firma, string zahlungsVorlage, bool mitBriefpapier,
        FormularDruck? formular = null, bool demo = false, AbschlagKontext? abschlag = null,
        Adresse? kunde = null, string? agbDatei = null)
    {
        Beleg = beleg;
        Firma = firma;
        ZahlungsVorlage = zahlungsVorlage;
        MitBriefpapier = mitBriefpapier;
        Formulare = formular;
        Demo = demo;
        Abschlag = abschlag;
        Partner = kunde;
        Agb = agbDatei;
    }

    public Beleg Beleg { get; init; }
    public Firma Firma { get; init; }
    /// <summary>Die Vorlage des Zahlungstexts (Zahlungskondition).</summary>
    public string ZahlungsVorlage { get; init; }
    /// <summary>Das Briefpapier der Firma bzw. des Formulars als Hintergrund.</summary>
    public bool MitBriefpapier { get; init; }
    /// <summary>Druckvorlage bzw. FoxPro-Formulare; ohne sie das eingebaute Layout.</summary>
    public FormularDruck? Formulare { get; init; }
    /// <summary>Demoversion: „DEMOVERSION" quer über jede Seite.</summary>
    public bool Demo { get; init; }
    public AbschlagKontext? Abschlag { get; init; }
    /// <summary>Die Adresse des Kunden bzw. im Gutschriftverfahren des Lieferanten.</summary>
    public Adresse? Partner { get; init; }
    /// <summary>Pfad der AGB-PDF, die hinter den Beleg kommt.</summary>
    public string? Agb { get; init; }
}
