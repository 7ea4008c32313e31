/*
 * Handles selection changes on the document view model. Picking a customer copies address and
 * terms into the document, after confirmation if one is already set. Picking a delivery address
 * sets the delivery block, and typing a search term refreshes the article hits. While _ladeVorgang
 * is set, these handlers do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using NorbeVio.App.Services;
using NorbeVio.Data;
using NorbeVio.Domain;

namespace NorbeVio.App.ViewModels;

public partial class BelegViewModel : SeiteViewModel
{
    [ObservableProperty] private string artikelSuche = "";

    // Kunde wählen → Anschrift und Konditionen aus den Adressdaten übernehmen
    partial void OnKundeChanged(Adresse? value)
    {
        // Skips while loading, when the selection is cleared, or when the document's own customer
        // is picked again.
        if (_ladeVorgang || value == null || value.AdrNr == Beleg.AdrNr) return;
        if (Beleg.AdrNr != null && !Dialoge.Frage($"Anschrift und Konditionen von „{value.Name1}“ übernehmen?", "Bitte bestätigen"))
        {
            // On refusal, the selection is reset to the document's customer once this change has
            // finished. The flag stops that reset from re-entering this handler.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                _ladeVorgang = true;
                Kunde = Kunden.FirstOrDefault(k => k.AdrNr == Beleg.AdrNr);
                _ladeVorgang = false;
            });
            return;
        }
        BelegService.KundeUebernehmen(Beleg, value, value.Zahlungskondition);
        Beleg.Adresse = value;
        OnPropertyChanged(nameof(Beleg));
        OnPropertyChanged(nameof(WaehrungText));
        AktualisiereLieferadressen();
        KopfGeaendert();
    }

    partial void OnLieferadresseWahlChanged(int value)
    {
        if (_ladeVorgang) return;
        // If no customer is chosen or the id has no match, null is passed on.
        var l = Kunde?.Lieferadressen.FirstOrDefault(x => x.Id == value);
        Beleg.LieferanschriftVon(l);
        OnPropertyChanged(nameof(LieferanschriftText));
        KopfGeaendert();
    }

    partial void OnArtikelSucheChanged(string value)
    {
        // Blank or whitespace input clears the hits without searching. The first hit is
        // preselected, or null if there are none.
        ArtikelTreffer = string.IsNullOrWhiteSpace(value) ? Array.Empty<Artikel>() : ArtikelSuchen(value);
        GewaehlterTreffer = ArtikelTreffer.FirstOrDefault();
    }
}
