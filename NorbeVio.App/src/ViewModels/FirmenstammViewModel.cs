/*
 * Edits the company master record in one form: company data, three bank rows, one number range per
 * document type, the lookup tables and the mail settings. LadenAsync reads everything without
 * change tracking from a fresh context, fills in defaults and then stores a JSON snapshot in
 * _geladen. DarfVerlassen compares a new snapshot against that one to detect unsaved edits.
 * SpeichernAsync validates the bank directory, writes every table and the company row through one
 * StammdatenService, and then calls LadenAsync again so the saved state becomes the new snapshot.
 * TestMailAsync sends a test message using the current, unsaved form values.
 */
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.App.Services;
using NorbeVio.Data;
using NorbeVio.Domain;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// Firmenstamm: Firmendaten, Bankverbindungen, Nummernkreise und die Tabellen.
/// </summary>
public partial class FirmenstammViewModel : SeiteViewModel
{
    /// <summary>
    /// Supplies the database session and receives the company name and the stock-keeping switch
    /// after a save.
    /// </summary>
    private readonly MainViewModel _main;
    /// <summary>
    /// Snapshot taken at the end of LadenAsync; while it is still empty, DarfVerlassen lets the
    /// user leave without asking.
    /// </summary>
    private string _geladen = "";

    [ObservableProperty]
    private Firma _firma = new();

    /// <summary>Genau drei Zeilen – die unausgefüllten dienen nur der Eingabe.</summary>
    public IReadOnlyList<FirmaBank> Banken { get; private set; } = [];
    /// <summary>
    /// One editable row per document type; rebuilt on every load, so the list is replaced rather
    /// than changed in place.
    /// </summary>
    public IReadOnlyList<NummernkreisZeile> Nummernkreise { get; private set; } = [];

    // --- E-Mail-Versand ---

    public IReadOnlyList<Land> Laender { get; } = global::NorbeVio.App.ViewModels.Laender.Europa;

    public IReadOnlyList<Auswahl<MailVersandArt>> MailVersandarten { get; } =
        Texte.Liste<MailVersandArt>(Texte.MailVersand);

    /// <summary>Die verfügbaren Platzhalter – im Text des Firmenstamms zeigen.</summary>
    public string MailPlatzhalter { get; } = string.Join("\n",
        MailVorlage.Platzhalter.Select(p => $"{p.Platzhalter}  –  {p.Bedeutung}"));

    /// <summary>Kennwort-Hinweis: gespeichert (verschlüsselt) oder nicht.</summary>
    public string KennwortStatus => MailVersand.KennwortLaden(Firma) != null
        ? "Kennwort ist auf diesem PC für Ihren Windows-Benutzer verschlüsselt gespeichert."
        : "Kein Kennwort auf diesem PC gespeichert (wird beim ersten Senden abgefragt).";

    /// <summary>Nach Eingabe/Speichern des Kennworts den Hinweis auffrischen.</summary>
    public void KennwortGeaendert() => OnPropertyChanged(nameof(KennwortStatus));

    // --- Stammdaten-Tabellen ---

    public Tabelle<Zahlungskondition> Zahlungskonditionen { get; } = new(
        "Zahlungskonditionen",
        z => new Zahlungskondition
        {
            Nr = NaechsteNr(z, x => x.Nr),
            Bezeichnung = "Neue Zahlungskondition",
            NettoTage = 30,
        });

    /// <summary>
    /// Each table gets a title, used in the save calls, and a factory for new rows that is given
    /// the current rows so NaechsteNr can continue the numbering.
    /// </summary>
    public Tabelle<Versandart> Versandarten { get; } = new(
        "Versandarten",
        z => new Versandart { Nr = NaechsteNr(z, x => x.Nr), Bezeichnung1 = "Neue Versandart" });

    public Tabelle<Makler> Vertreter { get; } = new(
        "Vertreter",
        z => new Makler { Nr = NaechsteNr(z, x => x.Nr), Name1 = "Neuer Vertreter" });

    /// <summary>
    /// A new currency starts with rate 1.
    /// </summary>
    public Tabelle<Waehrung> Waehrungen { get; } = new(
        "Währungen",
        z =>
        {
            return new Waehrung
            {
                Nr = NaechsteNr(z, x => x.Nr),
                Bezeichnung = "Neue Währung",
                Kurs = 1,
            };
        });

    public Tabelle<Lieferbedingung> Lieferbedingungen { get; } = new(
        "Lieferbedingungen",
        z => new Lieferbedingung { Nr = NaechsteNr(z, x => x.Nr), Bezeichnung = "" });

    public Tabelle<Mengeneinheit> Mengeneinheiten { get; } = new(
        "Mengeneinheiten",
        z => new Mengeneinheit { Nr = NaechsteNr(z, x => x.Nr), Bezeichnung = "", UneceCode = "C62" });

    public Tabelle<Steuerschluessel> Steuerschluessel { get; } = new(
        "Steuerschlüssel",
        z => new Steuerschluessel { Nr = NaechsteNr(z, x => x.Nr), Bezeichnung = "", Steuersatz = 19m });

    public Tabelle<Adressgruppe> Adressgruppen { get; } = new(
        "Adressgruppen",
        z => new Adressgruppe { Nr = NaechsteNr(z, x => x.Nr), Bezeichnung = "" });

    /// <summary>
    /// Warengruppe numbers are strings, so the numeric value is parsed first and a non-numeric
    /// number counts as 0. With "10" and "A" present, the new row gets "11"; with only "A" present,
    /// it gets "1".
    /// </summary>
    public Tabelle<Warengruppe> Warengruppen { get; } = new(
        "Warengruppen",
        z => new Warengruppe
        {
            Nr = NaechsteNr(z, x => int.TryParse(x.Nr, out var n) ? n : 0).ToString(),
            Bezeichnung = "",
        });

    /// <summary>Das nur per Eingabe gepflegte Bankverzeichnis (BLZ ↔ BIC).</summary>
    public Tabelle<Bank> Bankverzeichnis { get; } = new(
        "Banken",
        z => new Bank { Nr = NaechsteNr(z, x => x.Nr), Land = "DE", Name = "" })
    {
        // Rows in the bank directory are filtered with BankVerzeichnis.Passt.
        Filter = BankVerzeichnis.Passt,
    };

    /// <summary>Die nächste Zeilennummer: die größte vorhandene +1, mindestens 1.</summary>
    private static int NaechsteNr<T>(IReadOnlyList<T> zeilen, Func<T, int> nr) =>
        zeilen.Count == 0 ? 1 : zeilen.Max(nr) + 1;

    /// <summary>
    /// Only sets fields; the data arrives through LadenAsync.
    /// </summary>
    public FirmenstammViewModel(MainViewModel main)
    {
        _main = main;
        Titel = "Firmenstamm";
    }

    /// <summary>
    /// Also serves as the discard action and runs again after each save, so it must leave the form
    /// and the snapshot consistent.
    /// </summary>
    public override async Task LadenAsync()
    {
        await using FakturaDbContext db = _main.Sitzung.Db();

        // Höchstens eine Firmenzeile.
        Firma firma = await db.Firma.AsNoTracking().FirstOrDefaultAsync() ?? new Firma();
        // Die Vorgabe der E-Mail-Vorlage ist die Platzhalter-Fassung – ein Leerwert
        // macht sie unbrauchbar, also die Vorgabe ergänzen.
        if (string.IsNullOrWhiteSpace(firma.MailBetreff))
        {
            // Only a blank subject is replaced; any text the user entered stays as it is.
            firma.MailBetreff = "{Belegart} Nr. {Nr} vom {Datum}";
        }
        if (string.IsNullOrWhiteSpace(firma.MailText))
        {
            // The template uses \n and is converted to the platform line break, so the text box
            // shows real line breaks.
            firma.MailText = "{Anrede}\n\nanbei erhalten Sie {unsere Belegart} Nr. {Nr} vom {Datum} als PDF.\n\nMit freundlichen Grüßen\n{Firma}"
                .Replace("\n", Environment.NewLine);
        }
        Firma = firma;
        // KennwortStatus is computed from Firma and gets no notification of its own when Firma
        // changes, so it is raised here.
        OnPropertyChanged(nameof(KennwortStatus));

        // Genau drei Bankzeilen: unausgefüllte Zeilen ergänzen.
        List<FirmaBank> banken = await db.FirmaBanken.AsNoTracking()
            .OrderBy(b => b.Reihenfolge).ToListAsync();
        // One stored row gets two empty rows added after it; five stored rows are cut to the first
        // three by Reihenfolge.
        while (banken.Count < 3)
        {
            banken.Add(new FirmaBank());
        }
        Banken = banken.Take(3).ToList();

        // Ein Nummernkreis je Belegart; die Abschlagsrechnung teilt den der Rechnung.
        Dictionary<Belegart, int> kreise = await db.Nummernkreise.AsNoTracking()
            .ToDictionaryAsync(n => n.Belegart, n => n.NaechsteNr);
        // Every document type except Abschlagsrechnung gets a row; a type without a stored range starts
        // at 1.
        Nummernkreise = Codes.AlleBelegarten.Keys
            .Where(a => a != Belegart.Abschlagsrechnung)
            .Select(a => new NummernkreisZeile { Belegart = a, NaechsteNr = kreise.GetValueOrDefault(a, 1) })
            .ToList();

        // Banken and Nummernkreise are plain properties, so the view has to be told about the new
        // lists.
        OnPropertyChanged(nameof(Banken));
        OnPropertyChanged(nameof(Nummernkreise));

        Zahlungskonditionen.Fuellen(await db.Zahlungskonditionen.AsNoTracking().OrderBy(x => x.Nr).ToListAsync());
        Versandarten.Fuellen(await db.Versandarten.AsNoTracking().OrderBy(x => x.Nr).ToListAsync());
        Vertreter.Fuellen(await db.Makler.AsNoTracking().OrderBy(x => x.Nr).ToListAsync());
        Waehrungen.Fuellen(await db.Waehrungen.AsNoTracking().OrderBy(x => x.Nr).ToListAsync());
        Lieferbedingungen.Fuellen(await db.Lieferbedingungen.AsNoTracking().OrderBy(x => x.Nr).ToListAsync());
        // Deutsche Banken zuerst, dann nach Name.
        Bankverzeichnis.Fuellen(await db.Banken.AsNoTracking()
            .OrderBy(x => x.Land != "DE").ThenBy(x => x.Name).ToListAsync());
        Mengeneinheiten.Fuellen(await db.Mengeneinheiten.AsNoTracking().OrderBy(x => x.Nr).ToListAsync());
        Steuerschluessel.Fuellen(await db.Steuerschluessel.AsNoTracking().OrderBy(x => x.Nr).ToListAsync());
        Adressgruppen.Fuellen(await db.Adressgruppen.AsNoTracking().OrderBy(x => x.Nr).ToListAsync());
        // Warengruppen numerisch sortiert, nicht numerische Nummern ans Ende.
        Warengruppen.Fuellen((await db.Warengruppen.AsNoTracking().ToListAsync())
            .OrderBy(x => int.TryParse(x.Nr, out var n) ? n : int.MaxValue)
            .ThenBy(x => x.Nr));

        // Taken last, after every table has been filled; an earlier snapshot would report
        // unchanged data as edited.
        _geladen = Stand();
    }

    /// <summary>
    /// The number ranges contribute only NaechsteNr, because the document types in them are fixed.
    /// </summary>
    private string Stand() => JsonSerializer.Serialize(new object[]
    {
        Firma, Banken, Nummernkreise.Select(n => n.NaechsteNr),
        Zahlungskonditionen.Zeilen, Versandarten.Zeilen, Vertreter.Zeilen,
        Waehrungen.Zeilen, Lieferbedingungen.Zeilen, Mengeneinheiten.Zeilen,
        Steuerschluessel.Zeilen, Adressgruppen.Zeilen, Warengruppen.Zeilen,
        Bankverzeichnis.Zeilen,
    });

    /// <summary>
    /// Leaving is allowed when nothing was loaded, when the snapshot is unchanged, or when the user
    /// confirms discarding.
    /// </summary>
    public override bool DarfVerlassen()
    {
        // Runs before the comparison so the snapshot reflects what is on screen.
        Dialoge.EingabeUebernehmen();
        return _geladen.Length == 0 || Stand() == _geladen
            || Dialoge.VerwerfenFrage("Die Änderungen am Firmenstamm sind nicht gespeichert. Trotzdem verlassen?");
    }

    [RelayCommand]
    private async Task SpeichernAsync()
    {
        // Runs before the name check so that check sees what is on screen.
        Dialoge.EingabeUebernehmen();

        if (string.IsNullOrWhiteSpace(Firma.Name))
        {
            Dialoge.Info("Bitte den Firmennamen eingeben.");
            return;
        }

        try
        {
            // Validates before the context is opened; an incomplete bank row stops the save before
            // anything is written.
            var banken = BankenBereinigt();

            await using var db = _main.Sitzung.Db();
            var dienst = new StammdatenService(db);
            // All tables pass through the same context and service instance.
            await dienst.TabelleAbgleichenAsync(Steuerschluessel.Zeilen, Steuerschluessel.Titel);
            await dienst.TabelleAbgleichenAsync(Mengeneinheiten.Zeilen, Mengeneinheiten.Titel);
            await dienst.TabelleAbgleichenAsync(Warengruppen.Zeilen, Warengruppen.Titel);
            await dienst.TabelleAbgleichenAsync(Adressgruppen.Zeilen, Adressgruppen.Titel);
            await dienst.TabelleAbgleichenAsync(Zahlungskonditionen.Zeilen, Zahlungskonditionen.Titel);
            await dienst.TabelleAbgleichenAsync(Versandarten.Zeilen, Versandarten.Titel);
            await dienst.TabelleAbgleichenAsync(Vertreter.Zeilen, Vertreter.Titel);
            await dienst.TabelleAbgleichenAsync(Waehrungen.Zeilen, Waehrungen.Titel);
            // Lieferbedingungen with a blank Bezeichnung are not saved; new rows start with an
            // empty Bezeichnung, so rows left unfilled disappear on save.
            await dienst.TabelleAbgleichenAsync(
                Lieferbedingungen.Zeilen.Where(l => !string.IsNullOrWhiteSpace(l.Bezeichnung)).ToList(),
                Lieferbedingungen.Titel);
            // Only the cleaned, non-empty bank rows are saved, not the full contents of
            // Bankverzeichnis.
            await dienst.TabelleAbgleichenAsync(banken, Bankverzeichnis.Titel);
            BankVerzeichnis.Zuruecksetzen();

            // Die Lagerverwaltung beginnt an dem Tag, an dem sie eingeschaltet wird.
            bool lagerNeu = Firma.Lagerverwaltung && Firma.LagerverwaltungAb == null;
            // An existing start date is kept; switching stock keeping off clears the date, so
            // switching it on again starts a new date and triggers the recalculation again.
            Firma.LagerverwaltungAb = Firma.Lagerverwaltung
                ? Firma.LagerverwaltungAb ?? DateTime.Now
                : null;

            // All three bank rows are passed, including empty ones.
            await dienst.FirmaSpeichernAsync(Firma, [.. Banken],
                [.. Nummernkreise.Select(n => new Nummernkreis { Belegart = n.Belegart, NaechsteNr = n.NaechsteNr })]);
            _main.Firmenname = Firma.Name;

            // The stock recalculation runs only when stock keeping was just switched on in this
            // save.
            if (lagerNeu)
            {
                // Beim Einschalten den Auftragsbestand aus den erfassten Aufträgen rechnen.
                await new Lagerbuchung(db).AuftragsbestandAsync();
            }

            _main.LagerverwaltungSetzen(Firma.Lagerverwaltung);

            // Den aktuellen Stand erneut ins Formular ziehen – nach dem Speichern ist er bestätigt.
            await LadenAsync();
            Dialoge.Info("Der Firmenstamm wurde gespeichert.");
        }
        catch (DbUpdateConcurrencyException)
        {
            Dialoge.Info(
                "Der Firmenstamm wurde inzwischen an einem anderen Arbeitsplatz geändert.\n" +
                "Bitte „Verwerfen“ und die Änderung erneut eingeben.");
        }
        catch (InvalidOperationException e)
        {
            Dialoge.Info(e.Message);
        }
        catch (Exception e)
        {
            Dialoge.Fehler("Speichern fehlgeschlagen.\n\n" + Dialoge.Meldung(e));
        }
    }

    /// <summary>Nur die Bankzeilen, in denen etwas steht – bereinigt und geprüft.</summary>
    private List<Bank> BankenBereinigt()
    {
        // A row counts as filled when Name, BIC or BLZ holds text; a row with only Land "DE" is
        // dropped.
        var buchbar = Bankverzeichnis.Zeilen
            .Where(b => !string.IsNullOrWhiteSpace(b.Name) || !string.IsNullOrWhiteSpace(b.Bic)
                || !string.IsNullOrWhiteSpace(b.Blz))
            .ToList();
        foreach (var b in buchbar)
        {
            // Rows are cleaned in place, so the trimmed values also appear in the form.
            b.Name = b.Name?.Trim() ?? "";
            b.Land = (b.Land ?? "").Trim().ToUpperInvariant();
            b.Bic = string.IsNullOrWhiteSpace(b.Bic) ? null : b.Bic.Trim().ToUpperInvariant();
            b.Blz = string.IsNullOrWhiteSpace(b.Blz) ? null : Iban.Normalisieren(b.Blz);
            if (b.Name.Length == 0)
            {
                throw new InvalidOperationException($"Banken: Bei Nr. {b.Nr} fehlt der Name.");
            }
            // " at" becomes "AT" and passes; "D" or "D1" fails.
            if (b.Land.Length != 2 || !b.Land.All(char.IsAsciiLetterUpper))
            {
                throw new InvalidOperationException(
                    $"Banken: „{b.Name}“ – Land bitte als Ländercode eingeben (z. B. DE, AT, CZ).");
            }
        }
        return buchbar;
    }

    /// <summary>
    /// Reloading discards all edits and resets the snapshot.
    /// </summary>
    [RelayCommand]
    private Task VerwerfenAsync() => LadenAsync();

    /// <summary>
    /// Schickt eine Test-Mail – so lässt sich der Versand aus dem Firmenstamm
    /// prüfen, ohne erst einen Beleg anzulegen.
    /// </summary>
    [RelayCommand]
    private async Task TestMailAsync()
    {
        Dialoge.EingabeUebernehmen();
        // The test mail goes to the sender address itself; without one there is no recipient.
        var an = MailVersand.Absender(Firma);
        if (an == null)
        {
            Dialoge.Info("Bitte zuerst eine Absenderadresse bzw. die E-Mail der Firma eintragen.");
            return;
        }

        // Eine kleine Textdatei als Anhang – Ausgang und Anhang lassen sich so
        // getrennt prüfen.
        var anhang = Path.Combine(Path.GetTempPath(), "NorbeVio Test-Mail.txt");
        await File.WriteAllTextAsync(anhang,
            $"Test-Mail aus NorbeVio vom {DateTime.Now:dd.MM.yyyy HH:mm}.");
        var entwurf = new MailEntwurf(an, "Test-Mail aus NorbeVio",
            "Diese Mail wurde zum Test der E-Mail-Einstellungen im Firmenstamm verschickt.", anhang);

        try
        {
            // For Outlook, a draft is opened instead of sent, so no success message follows.
            if (Firma.MailVersand == MailVersandArt.Outlook)
            {
                MailVersand.OutlookOeffnen(entwurf);
            }
            else
            {
                // Mit SMTP-Benutzer braucht der Versand ein gespeichertes Kennwort.
                if (!string.IsNullOrWhiteSpace(Firma.SmtpBenutzer)
                    && MailVersand.KennwortLaden(Firma) == null)
                {
                    Dialoge.Info("Bitte zuerst das Kennwort eingeben und „Kennwort speichern“ klicken.");
                    return;
                }
                // The wait cursor is cleared after a successful send and again in the catch, so a
                // failure does not leave it set.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                await MailVersand.SmtpSendenAsync(entwurf, Firma, MailVersand.KennwortLaden(Firma));
                System.Windows.Input.Mouse.OverrideCursor = null;
                Dialoge.Info($"Die Test-Mail wurde an {an} gesendet.");
            }
        }
        catch (Exception e)
        {
            System.Windows.Input.Mouse.OverrideCursor = null;
            Dialoge.Fehler("Test-Mail fehlgeschlagen.\n\n" + Dialoge.Meldung(e));
        }
    }
}
