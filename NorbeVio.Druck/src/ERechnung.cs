using System.Globalization;
using System.Text;
using NorbeVio.Domain;
using s2industries.ZUGFeRD;

namespace NorbeVio.Druck;

/// <summary>Schreibt die E-Rechnung als CII-XML (ZUGFeRD bzw. XRechnung).</summary>
public static class ERechnung
{
    /// <summary>Der verbindliche Hinweis im Gutschriftverfahren (§ 14 Abs. 2 Satz 2 UStG).</summary>
    public const string GutschriftverfahrenHinweis =
        "Gutschrift im Gutschriftverfahren (§ 14 Abs. 2 Satz 2 UStG).";

    public static bool IstRechnung(Belegart art) => Codes.IstRechnung(art);

    /// <summary>
    /// XRechnung-Profil statt ZUGFeRD: erkennbar an der Leitweg-ID in der Adresse des Kunden.
    /// Im Gutschriftverfahren nie.
    /// </summary>
    public static bool IstXRechnung(ERechnungDaten d)
    {
        // Self-billing is checked first, so a Leitweg-ID on the supplier's address never switches
        // on XRechnung.
        if (d.Beleg.Belegart == Belegart.GutschriftEinkauf)
            return false;
        return !string.IsNullOrWhiteSpace(d.Kaeufer?.LeitwegId);
    }

    public static byte[] Xml(ERechnungDaten d, bool xrechnung)
    {
        using var ms = new MemoryStream();
        // The version is fixed at 2.3. Only the profile changes between XRechnung and Basic.
        Beschreibung(d, xrechnung).Save(ms, ZUGFeRDVersion.Version23,
            xrechnung ? Profile.XRechnung : Profile.Basic);
        return ms.ToArray();
    }

    /// <summary>
    /// Prüft die im Vorfeld erkennbaren Pflichtangaben der E-Rechnung und liefert die Hinweise.
    /// </summary>
    public static List<string> Pruefen(ERechnungDaten d)
    {
        var f = d.Firma;
        var B  = d.Beleg;
        var hinweise = new List<string>();

        // Im Gutschriftverfahren trägt der Beleg die Anschrift des Lieferanten, die Steuer- und
        // Bankdaten des Lieferanten stehen in der Adresse. Eigener Prüfungszweig.
        if (B.Belegart == Belegart.GutschriftEinkauf)
        {
            if (string.IsNullOrWhiteSpace(B.Name1) || string.IsNullOrWhiteSpace(B.Plz) || string.IsNullOrWhiteSpace(B.Ort))
                hinweise.Add("Beleg: Anschrift des Lieferanten ist unvollständig.");
            if (string.IsNullOrWhiteSpace(d.Kaeufer?.UstIdNr) && string.IsNullOrWhiteSpace(d.Kaeufer?.SteuerNr))
                hinweise.Add("Adresse: Steuernummer oder USt-IdNr. des Lieferanten fehlt (Pflicht im Gutschriftverfahren).");
            if (string.IsNullOrWhiteSpace(d.Kaeufer?.IBAN))
                hinweise.Add("Adresse: keine Bankverbindung (IBAN) des Lieferanten – die Gutschrift enthält kein Zahlungskonto.");
            if (string.IsNullOrWhiteSpace(f.Strasse) || string.IsNullOrWhiteSpace(f.Plz) || string.IsNullOrWhiteSpace(f.Ort))
                hinweise.Add("Firmenstamm: Anschrift der Firma ist unvollständig.");
            if (!B.Positionen.Any(p => p.IstBerechnet))
                hinweise.Add("Beleg: keine berechneten Positionen.");
            // Self-billing returns early. Checks for the company's tax number, phone and bank, and
            // the reverse-charge checks, do not apply here.
            return hinweise;
        }

        var xr = IstXRechnung(d);

        // Pflichtangaben der Firma.
        if (string.IsNullOrWhiteSpace(f.UstIdNr) && string.IsNullOrWhiteSpace(f.SteuerNr))
            hinweise.Add("Firmenstamm: USt-IdNr. oder Steuernummer fehlt.");
        if (string.IsNullOrWhiteSpace(f.Strasse) || string.IsNullOrWhiteSpace(f.Plz) || string.IsNullOrWhiteSpace(f.Ort))
            hinweise.Add("Firmenstamm: Anschrift der Firma ist unvollständig.");
        if (string.IsNullOrWhiteSpace(VerkaeuferMail(f)))
            hinweise.Add("Firmenstamm: E-Mail der Firma fehlt (Pflicht bei XRechnung, für ZUGFeRD empfohlen).");
        if (xr && string.IsNullOrWhiteSpace(f.Telefon))
            hinweise.Add("Firmenstamm: Telefonnummer fehlt (Pflicht bei XRechnung).");
        if (!d.Banken.Any(x => !string.IsNullOrWhiteSpace(x.IBAN)))
            hinweise.Add("Firmenstamm: keine Bankverbindung (IBAN) hinterlegt.");
        if (string.IsNullOrWhiteSpace(B.Name1) || string.IsNullOrWhiteSpace(B.Plz) || string.IsNullOrWhiteSpace(B.Ort))
            hinweise.Add("Beleg: Anschrift des Kunden ist unvollständig.");
        // Die E-Mail des Kunden (elektronische Adresse, BT-49) ist nur bei XRechnung Pflicht.
        if (xr && string.IsNullOrWhiteSpace(KaeuferMail(d.Kaeufer)))
            hinweise.Add("Adresse: E-Mail des Kunden fehlt (Pflicht bei XRechnung).");
        // Reverse charge needs the VAT IDs of both sides. A tax number alone does not satisfy this
        // check.
        if (B.Steuerberechnung == Steuerfall.ReverseCharge && string.IsNullOrWhiteSpace(d.Kaeufer?.UstIdNr))
            hinweise.Add("§ 13b: Für die E-Rechnung wird die USt-IdNr. des Kunden benötigt (Adresse).");
        if (B.Steuerberechnung == Steuerfall.ReverseCharge && string.IsNullOrWhiteSpace(f.UstIdNr))
            hinweise.Add("§ 13b: Für die E-Rechnung wird die USt-IdNr. der Firma benötigt.");
        if (!B.Positionen.Any(p => p.IstBerechnet))
            hinweise.Add("Beleg: keine berechneten Positionen.");
        return hinweise;
    }

    /// <summary>Die Mailadresse der Firma: Rechnungs-E-Mail, sonst die allgemeine E-Mail.</summary>
    private static string? VerkaeuferMail(Domain.Firma f)
        => new[] { f.EmailRechnung, f.Email }.FirstOrDefault(e => !string.IsNullOrWhiteSpace(e))?.Trim();

    /// <summary>Die Mailadresse des Kunden: Rechnungs-E-Mail, sonst die allgemeine E-Mail.</summary>
    private static string? KaeuferMail(Domain.Adresse? a)
        => new[] { a?.EmailRechnung, a?.Email }.FirstOrDefault(e => !string.IsNullOrWhiteSpace(e))?.Trim();

    private static InvoiceDescriptor Beschreibung(ERechnungDaten d, bool xrechnung)
    {
        var B = d.Beleg; var f = d.Firma;
        // An unknown or missing currency code falls back to EUR. Amounts are not converted.
        var währung = Enum.TryParse<CurrencyCodes>(B.Waehrung?.Kurz, out var c) ? c : CurrencyCodes.EUR;
        var art = B.Belegart switch { Belegart.Gutschrift => InvoiceType.CreditNote,
                                      Belegart.Abschlagsrechnung => InvoiceType.PartialInvoice,
                                      Belegart.GutschriftEinkauf => InvoiceType.SelfBilledInvoice,
                                      _ => InvoiceType.Invoice };
        // The receipt number is passed as a string, so a numeric BelegNr is formatted with the
        // current culture.
        var r = InvoiceDescriptor.CreateInvoice($"{B.BelegNr}", B.Belegdatum, währung);
        r.Type = art;
        r.Name = BelegPdf.Titel(B);
        r.BusinessProcess = "urn:fdc:peppol.eu:2017:poacc:billing:01:1.0";

        var name = string.Join(" ", new[] { B.Name1, B.Name2 }.Where(t => !string.IsNullOrWhiteSpace(t)));
        if (B.Belegart == Belegart.GutschriftEinkauf)
        {
            // Gutschriftverfahren: der Rechnungsempfänger stellt die Gutschrift aus – Verkäufer und
            // Käufer tauschen die Rollen.
            Gutschriftverfahren(r, d, name);
        }
        else
        {
        // The seller's block is inside the else branch. Self-billing sets both parties in
        // Gutschriftverfahren instead.
        r.SetSeller(f.Name, f.Plz, f.Ort, f.Strasse, Land(f.LandIso), null,
                    legalOrganization: new LegalOrganization(null, f.Handelsregister, f.Name));
        if (!string.IsNullOrWhiteSpace(f.UstIdNr))
            r.AddSellerTaxRegistration(f.UstIdNr.Replace(" ", ""), TaxRegistrationSchemeID.VA);
        if (!string.IsNullOrWhiteSpace(f.SteuerNr))
            r.AddSellerTaxRegistration(f.SteuerNr.Trim(), TaxRegistrationSchemeID.FC);
        var verkaeuferMail = VerkaeuferMail(f);
        r.SetSellerContact(f.Geschaeftsfuehrer ?? f.Name, null, verkaeuferMail, f.Telefon, f.Fax);
        // An electronic address is set only when a mail exists. Pruefen reports the missing mail
        // beforehand.
        if (verkaeuferMail is not null)
            r.SetSellerElectronicAddress(verkaeuferMail, ElectronicAddressSchemeIdentifiers.EM);

        // The customer's address number serves as the buyer ID. It is null when the receipt has no
        // address number.
        r.SetBuyer(name, B.Plz, B.Ort, B.Strasse, Land(B.LandIso), B.AdrNr?.ToString());
        if (!string.IsNullOrWhiteSpace(d.Kaeufer?.UstIdNr))
            r.AddBuyerTaxRegistration(d.Kaeufer.UstIdNr.Replace(" ", ""), TaxRegistrationSchemeID.VA);
        var kaeuferMail = KaeuferMail(d.Kaeufer);
        if (kaeuferMail is not null)
            r.SetBuyerElectronicAddress(kaeuferMail, ElectronicAddressSchemeIdentifiers.EM);

        // XRechnung verlangt die Leitweg-ID als Käuferreferenz (BT-10); für ZUGFeRD darf sie fehlen –
        // es bleiben dann die Bestellnummer bzw. die Kundenreferenz des Belegs.
        r.ReferenceOrderNo = !string.IsNullOrWhiteSpace(d.Kaeufer?.LeitwegId) ? d.Kaeufer!.LeitwegId!.Trim()
                           : xrechnung ? "n/a"
                           : B.BestellNrKunde ?? B.Kundenreferenz;
        // The order reference document is written only if an order number exists. The order date
        // may be null.
        if (!string.IsNullOrWhiteSpace(B.BestellNrKunde))
            r.SetBuyerOrderReferenceDocument(B.BestellNrKunde, B.Bestelldatum);
        }

        // Bezug auf den ersten Lieferschein.
        if (B.Bezug.Lieferscheine.FirstOrDefault() is { } ls)
            r.SetDespatchAdviceReferencedDocument(ls.BelegNr.ToString(), ls.Belegdatum);

        // Abweichende Lieferanschrift.
        if (B.HatLieferanschrift)
        {
            r.ShipTo = new Party
            {
                Name = string.Join(" ", new[] { B.LiefName1, B.LiefName2 }.Where(t => !string.IsNullOrWhiteSpace(t))),
                Street = B.LiefStrasse, Postcode = B.LiefPlz, City = B.LiefOrt,
                Country = Land(B.LiefLandIso ?? B.LandIso),
            };
        }

        // Leistungszeitraum.
        var vonBis = B.Leistungsdatum is { } von && B.LeistungBis is { } bis && bis > von;
        // A separate delivery address always takes precedence. Otherwise the customer's address is
        // repeated as ship-to.
        if (!B.HatLieferanschrift && (vonBis || Kategorie(B, d.Kaeufer).kat == TaxCategoryCodes.K))
        {
            // Ohne abweichende Lieferanschrift wird bei Leistungszeitraum oder innergemeinschaftlicher
            // Lieferung (K) die Anschrift des Kunden als Lieferanschrift angegeben.
            r.ShipTo = new Party { Name = name, Street = B.Strasse, Postcode = B.Plz, City = B.Ort,
                                   Country = Land(B.LandIso) };
        }
        // A period is used only if its end is after its start. Otherwise one delivery date is
        // given, with the receipt date as fallback.
        if (vonBis) { r.BillingPeriodStart = B.Leistungsdatum; r.BillingPeriodEnd = B.LeistungBis; }
        else
            r.ActualDeliveryDate = B.Leistungsdatum ?? B.Belegdatum;

        var istGutschrift = B.Belegart == Belegart.GutschriftEinkauf;
        // Im Gutschriftverfahren entfällt der Rechnungshinweis des Firmenstamms – er widerspricht
        // der Selbstabrechnung.
        foreach (var text in new[] { B.Kopftext, B.Fusstext,
                     istGutschrift ? null : f.Rechnungshinweis }
                 .Where(t => !string.IsNullOrWhiteSpace(t)))
            r.AddNote(text!.Trim());
        // Pflichthinweis im Gutschriftverfahren.
        if (istGutschrift)
            r.AddNote(GutschriftverfahrenHinweis);

        if (B.Steuerberechnung == Steuerfall.Pauschal24)
            r.AddNote(Pauschal24Hinweis(B));

        // Positions come before tax and totals, matching the order the descriptor is built in.
        Positionen(r, d);
        Steuern(r, d, währung);
        // Die Gutschrift verweist auf die Rechnung bzw. Abschlagsrechnung, die sie korrigiert (BG-3).
        if (B.Belegart == Belegart.Gutschrift && d.Vorgaenger is { Belegart: Belegart.Rechnung or Belegart.Abschlagsrechnung } v)
            r.AddInvoiceReferencedDocument(v.BelegNr.ToString(), v.Belegdatum,
                v.Belegart == Belegart.Abschlagsrechnung ? InvoiceType.PartialInvoice : InvoiceType.Invoice);
        // Die Schlussrechnung weist jeden bereits berechneten Abschlag mit Rechnungsnummer und
        // ‑datum aus (§ 14 Abs. 5 Satz 2 Nr. 3 UStG): der letzte davon als Dokumentenbezug
        // (BT-25), alle genannt im Beleghinweis.
        if (B.IstSchlussrechnung && B.Abzuege.Count > 0)
        {
            // The last deposit is chosen by date, then number, so deposits on the same day still
            // give one definite result.
            var letzter = B.Abzuege.OrderBy(a => a.Belegdatum).ThenBy(a => a.BelegNr).Last();
            r.AddInvoiceReferencedDocument(letzter.BelegNr.ToString(), letzter.Belegdatum, InvoiceType.PartialInvoice);
            var de = CultureInfo.GetCultureInfo("de-DE");
            // Amounts use German formatting, for example "1.234,50". The currency text is always
            // EUR, regardless of the receipt's currency.
            r.AddNote("Abzüglich bereits berechneter Abschläge:\n" + string.Join("\n", B.Abzuege.Select(a =>
                $"{a.Bezeichnung}: netto {a.Netto.ToString("#,##0.00", de)} + MwSt. {a.MwSt.ToString("#,##0.00", de)} = {a.Brutto.ToString("#,##0.00", de)} EUR")));
        }

        // Beleg-Summen aus dem Belegrechner.
        var summen = BelegRechner.Summen(B.Positionen, B.BelegRabattProzent, B.Steuerberechnung);
        // The tax is recomputed per rate from that rate's net and rounded once. Example: 100.05 at
        // 19 % gives 19.01. Line-level tax sums may differ.
        var steuer = SteuernNachNorm(summen).Sum(s => s.Steuer);
        var sollBetrag = summen.Netto + steuer;
        // Die Differenz zum Brutto des Belegs geht als Rundungsbetrag (BT-114) in die Summen.
        var rundung = summen.Brutto - sollBetrag;

        // Zero rounding is passed as null so the element is left out. The amount due subtracts the
        // deposits already paid.
        r.SetTotals(summen.PositionenNetto, 0m, summen.Rabatt, summen.Netto, steuer, sollBetrag,
                    B.AbschlaegeBrutto, summen.Brutto - B.AbschlaegeBrutto, rundung != 0 ? rundung : null);

        Zahlung(r, d, xrechnung);
        return r;
    }

    /// <summary>Der Hinweis auf den Durchschnittssatz nach § 24 UStG mit den Sätzen der berechneten Positionen.</summary>
    public static string Pauschal24Hinweis(Beleg b)
    {
        // Only billed positions count. Each rate appears once, in ascending order, for example
        // "5,5 %, 10,7 %".
        var sätze = string.Join(", ", b.Positionen.Where(p => p.IstBerechnet).Select(p => p.Steuersatz)
            .Distinct().Order().Select(s => s.ToString("0.##", CultureInfo.GetCultureInfo("de-DE")) + " %"));
        return $"Durchschnittssatz nach § 24 UStG ({sätze}).";
    }

    /// <summary>
    /// Parteien im Gutschriftverfahren: der Lieferant aus der Belegadresse ist Verkäufer, die Firma
    /// stellt die Gutschrift aus und ist Käufer.
    /// </summary>
    private static void Gutschriftverfahren(InvoiceDescriptor r, ERechnungDaten d, string name)
    {
        var B = d.Beleg; var f = d.Firma; var k = d.Kaeufer;
        // Verkäufer: der Lieferant aus der Belegadresse.
        r.SetSeller(name, B.Plz, B.Ort, B.Strasse, Land(B.LandIso), B.AdrNr?.ToString(),
                    legalOrganization: new LegalOrganization(null, null, name));
        if (!string.IsNullOrWhiteSpace(k?.UstIdNr))
            r.AddSellerTaxRegistration(k.UstIdNr.Replace(" ", ""), TaxRegistrationSchemeID.VA);
        if (!string.IsNullOrWhiteSpace(k?.SteuerNr))
            r.AddSellerTaxRegistration(k.SteuerNr.Trim(), TaxRegistrationSchemeID.FC);
        var lieferantMail = KaeuferMail(k);
        // Contact and electronic address are set only together, and only when the supplier has a
        // mail.
        if (lieferantMail is not null)
        {
            r.SetSellerContact(name, null, lieferantMail, k?.Telefon, null);
            r.SetSellerElectronicAddress(lieferantMail, ElectronicAddressSchemeIdentifiers.EM);
        }
        // Käufer: die Firma aus den Stammdaten.
        r.SetBuyer(f.Name, f.Plz, f.Ort, f.Strasse, Land(f.LandIso),
                   legalOrganization: new LegalOrganization(null, f.Handelsregister, f.Name));
        if (!string.IsNullOrWhiteSpace(f.UstIdNr))
            r.AddBuyerTaxRegistration(f.UstIdNr.Replace(" ", ""), TaxRegistrationSchemeID.VA);
        var firmaMail = VerkaeuferMail(f);
        if (firmaMail is not null)
            r.SetBuyerElectronicAddress(firmaMail, ElectronicAddressSchemeIdentifiers.EM);
        // In self-billing the customer reference takes priority over the order number, which is
        // the reverse of the normal case.
        r.ReferenceOrderNo = B.Kundenreferenz ?? B.BestellNrKunde;
        if (!string.IsNullOrWhiteSpace(B.BestellNrKunde))
            r.SetBuyerOrderReferenceDocument(B.BestellNrKunde, B.Bestelldatum);
    }

    private static void Positionen(InvoiceDescriptor r, ERechnungDaten d)
    {
        var B = d.Beleg;
        // Eine Steuerkategorie für alle Positionen des Belegs.
        var kat = Kategorie(B, d.Kaeufer);
        // Die berechneten Positionen, jede mit ihrem Langtext; Artikeltext-Zeilen hängen an der
        // vorigen Position, vor der ersten Position gehen sie in den Beleghinweis.
        var positionen = new List<(BelegPosition P, List<string> Texte)>();
        var freitext = new List<string>();
        // Positions are sorted by number so text lines attach to the billed position right before
        // them. Text lines that come before the first billed position end up in freitext.
        foreach (var p in B.Positionen.OrderBy(p => p.PosNr))
        {
            if (p.IstBerechnet)
                positionen.Add((p, string.IsNullOrWhiteSpace(p.Langtext) ? [] : [p.Langtext.Trim()]));
            else if (p.Zeilenart == PositionsArt.Text && !string.IsNullOrWhiteSpace(p.ArtText))
                (positionen.Count > 0 ? positionen[^1].Texte : freitext).Add(p.ArtText.Trim());
        }
        if (freitext.Count > 0)
            r.AddNote(string.Join("\n", freitext));
        // Netto je Zeile – dasselbe wie in den Steuersummen.
        var netto = ZeilenNetto(B);
        var bruttoPreise = B.Steuerberechnung == Steuerfall.Brutto;
        var i = 1;
        foreach (var (p, texte) in positionen)
        {
            // Bei Bruttopreisen wird der Einzelpreis netto gerechnet; der Nettopreis nach
            // Zeilenrabatt ist auf 4 Stellen gerundet.
            var basis = bruttoPreise ? p.Einzelpreis * 100 / (100 + p.Steuersatz) : p.Einzelpreis;
            var nach = BelegRechner.Runden4(basis * (1 - p.RabattProz / 100));
            // The line number is counted only over billed positions, starting at 1, independent of
            // PosNr.
            r.AddTradeLineItem(
                $"{i++}",
                // BT-153: der Artikeltext auf einer Zeile, ohne Text „Position".
                Einzeilig(p.ArtText) is { Length: > 0 } art ? art : "Position",
                nach,                                                // BT-146 Preis nach Zeilenrabatt
                Einheit(p, d.Einheiten),
                Beschreibung(p, texte),
                null,
                // BT-148 der Preis vor Zeilenrabatt, wenn einer gewährt ist.
                p.RabattProz != 0 ? BelegRechner.Runden4(basis) : nach,
                p.Berechnungsmenge,
                netto[p],                                            // 2 Stellen
                TaxTypes.VAT, kat.kat, kat.pct ?? p.Steuersatz,
                null, null,
                string.IsNullOrWhiteSpace(p.ArtNr) ? null : p.ArtNr.Trim());
        }
    }

    /// <summary>Die Beschreibung der Position: Langtext, darüber das Gewicht.</summary>
    private static string? Beschreibung(BelegPosition p, List<string> texte)
    {
        var zeilen = new List<string>(texte);
        if (GewichtText(p) is { } gew)
            zeilen.Insert(0, gew);
        return zeilen.Count > 0 ? string.Join("\n", zeilen) : null;
    }

    /// <summary>Das Positionsgewicht als Text, mit der Menge, wenn eine angegeben ist.</summary>
    public static string? GewichtText(BelegPosition p)
    {
        // A missing weight and a weight of zero both give no text. The line description then holds
        // only the long texts.
        if (p.Gewicht is not { } g || g == 0)
            return null;
        var de = CultureInfo.GetCultureInfo("de-DE");
        var menge = "Menge " + p.Menge.ToString("#,##0.###", de)
                  + (string.IsNullOrWhiteSpace(p.EinheitText) ? "" : " " + p.EinheitText.Trim());
        var gewicht = "Gewicht " + g.ToString("#,##0.###", de)
                    + (string.IsNullOrWhiteSpace(p.GewEinheitText) ? "" : " " + p.GewEinheitText.Trim());
        // Without a quantity, only the weight is shown. Example: "Menge 2 Stk × Gewicht 1,5 kg".
        return p.Menge != 0 ? $"{menge} × {gewicht}" : gewicht;
    }

    /// <summary>Ein Text auf eine Zeile – Leerraum und Zeilenumbrüche werden zu einem Leerzeichen.</summary>
    private static string? Einzeilig(string? text)
        => System.Text.RegularExpressions.Regex.Replace(text ?? "", @"\s+", " ").Trim();

    private static void Steuern(InvoiceDescriptor r, ERechnungDaten d, CurrencyCodes waehrung)
    {
        var B = d.Beleg;
        var kat = Kategorie(B, d.Kaeufer).kat;
        var (code, grund) = Befreiung(kat);

        var nettoJeZeile = ZeilenNetto(B);
        var mitSatz = Codes.MitSteuersatz(B.Steuerberechnung);
        foreach (var s in SteuernNachNorm(BelegRechner.Summen(B.Positionen, B.BelegRabattProzent, B.Steuerberechnung)))
        {
            // If the tax case has no rate distinction, every line net counts towards each tax sum.
            // The difference from the discounted net is the receipt discount for that rate.
            var vorRabatt = nettoJeZeile.Where(z => !mitSatz || z.Key.Steuersatz == s.Steuersatz)
                                        .Sum(z => z.Value); // vor Belegrabatt
            // Der Belegrabatt je Steuersatz als Nachlass auf Belegebene.
            var rabatt = vorRabatt - s.Netto;
            // A discount entry is added only where the receipt discount changed the net of that
            // rate.
            if (rabatt != 0)
                r.AddTradeAllowance(vorRabatt, waehrung, rabatt, B.BelegRabattProzent, "Rabatt",
                                    TaxTypes.VAT, kat, s.Steuersatz);
            r.AddApplicableTradeTax(s.Netto, s.Steuersatz, s.Steuer, // Steuer je Steuersatz auf 2 Stellen
                TaxTypes.VAT, kat, null,
                code, grund);
        }
    }

    /// <summary>
    /// Die Steuer je Steuersatz, aus dem Netto des Steuersatzes gerundet.
    /// </summary>
    private static IEnumerable<SteuerSumme> SteuernNachNorm(BelegSummen summen)
        => summen.Steuern.Select(s => s with { Steuer = BelegRechner.Runden(s.Netto * s.Steuersatz / 100) });

    /// <summary>
    /// Das Netto je berechneter Position. Bei Bruttopreisen wird es aus dem Brutto herausgerechnet;
    /// die Rundungsdifferenz je Steuersatz geht an die betragsgrößte Position des Steuersatzes.
    /// </summary>
    private static Dictionary<BelegPosition, decimal> ZeilenNetto(Beleg b)
    {
        var zeilen = b.Positionen.Where(p => p.IstBerechnet).ToList();
        if (b.Steuerberechnung != Steuerfall.Brutto)
            // Nettopreise: der Gesamtbetrag der Position ist das Netto.
            return zeilen.ToDictionary(p => p, p => p.Gesamtbetrag);
        // Each line's net is first rounded on its own. The loop below then corrects each rate's
        // total.
        var netto = zeilen.ToDictionary(p => p, p => BelegRechner.AusBrutto(p.Gesamtbetrag, p.Steuersatz));
        foreach (var korb in zeilen.GroupBy(p => p.Steuersatz))
        {
            // The gross-derived nets of a basket can sum to a different amount than the net of the
            // basket's gross total. The gap goes to the position with the largest absolute amount,
            // so line nets per rate add up to the tax basis. Example: three lines of 10.00 gross
            // at 19 % give 8.40 each, 25.20 in total, but 30.00 gross gives 25.21, so 0.01 goes to
            // one line.
            var diff = BelegRechner.AusBrutto(korb.Sum(p => p.Gesamtbetrag), korb.Key) - korb.Sum(p => netto[p]);
            if (diff != 0)
                netto[korb.MaxBy(p => Math.Abs(p.Gesamtbetrag))!] += diff;
        }
        return netto;
    }

    private static void Zahlung(InvoiceDescriptor r, ERechnungDaten d, bool xrechnung)
    {
        var B = d.Beleg;
        if (B.Belegart == Belegart.GutschriftEinkauf)
        {
            // Im Gutschriftverfahren zahlt die Firma den Lieferanten: Gutschriftbetrag auf die
            // Bankverbindung des Lieferanten.
            var iban = d.Kaeufer?.IBAN?.Replace(" ", "");
            if (string.IsNullOrWhiteSpace(iban))
                r.SetPaymentMeans(PaymentMeansTypeCodes.NotDefined, "Zahlung");
            else
            {
                r.SetPaymentMeans(PaymentMeansTypeCodes.SEPACreditTransfer, "Überweisung");
                r.AddCreditorFinancialAccount(iban,
                    string.IsNullOrWhiteSpace(d.Kaeufer!.BIC) ? null : d.Kaeufer.BIC.Trim(),
                    null, null, d.Kaeufer.Bankname,
                    string.Join(" ", new[] { B.Name1, B.Name2 }.Where(t => !string.IsNullOrWhiteSpace(t))));
            }
            // The payment reference is the receipt's abbreviation plus its number, the same as in
            // the normal branch.
            r.PaymentReference = $"{BelegPdf.Kuerzel(B.Belegart)} {B.BelegNr}";
            r.AddTradePaymentTerms(string.IsNullOrWhiteSpace(iban)
                ? "Der Betrag wird Ihnen gutgeschrieben." : "Der Betrag wird auf Ihr Konto überwiesen.",
                B.FaelligAm);
            return;
        }

        r.SetPaymentMeans(PaymentMeansTypeCodes.SEPACreditTransfer, "Überweisung");
        // Every company bank account with an IBAN is listed. Accounts without one are skipped.
        foreach (var bank in d.Banken.Where(x => !string.IsNullOrWhiteSpace(x.IBAN)))
            r.AddCreditorFinancialAccount(bank.IBAN.Replace(" ", ""),
                string.IsNullOrWhiteSpace(bank.BIC) ? null : bank.BIC.Trim(), null, null, bank.Bankname, d.Firma.Name);
        r.PaymentReference = $"{BelegPdf.Kuerzel(B.Belegart)} {B.BelegNr}";

        // A credit note returns after the payment means and reference, so it carries no terms.
        if (B.Belegart == Belegart.Gutschrift)
        {
            // Die Gutschrift erhält keine Zahlungsbedingungen.
            return;
        }

        // Zahlungstext aus der Vorlage; Skonto im strukturierten Format.
        var text = new StringBuilder(ZahlungsText.Fuellen(d.ZahlungsVorlage, B).Trim());
        if (B.Skonto1Proz is > 0 && B.Skonto1Tage is > 0)
        {
            if (text.Length > 0) text.Append('\n');
            // Invariant culture keeps the decimal point required by the SKONTO syntax. Example:
            // "#SKONTO#TAGE=14#PROZENT=2.00#".
            text.Append(FormattableString.Invariant($"#SKONTO#TAGE={B.Skonto1Tage}#PROZENT={B.Skonto1Proz:0.00}#"));
            // A base amount is stated only when deposits or shipping make the payable amount
            // differ from the discount base. Shipping is subtracted from the amount due.
            if (B.AbschlaegeBrutto != 0 || (B.Versandbetrag ?? 0) != 0)
                // Skontobasis ist der Zahlbetrag ohne Versandkosten.
                text.Append(FormattableString.Invariant($"BASISBETRAG={B.Zahlbetrag - (B.Versandbetrag ?? 0):0.00}#"));
            // The skonto line ends with a line break, as the structured format expects.
            text.Append('\n');
        }
        // With an empty template and no skonto, XRechnung gets a fixed text. ZUGFeRD gets an empty
        // string.
        r.AddTradePaymentTerms(text.Length > 0 ? text.ToString() : xrechnung ? "Zahlbar ohne Abzug" : "", B.FaelligAm);
    }

    /// <summary>
    /// Steuerkategorie und gegebenenfalls fester Steuersatz je Steuerfall: S mit dem Satz der
    /// Position, AE bei § 13b, K bei EU-Kunden mit USt-IdNr., G bei Drittland, sonst E.
    /// </summary>
    private static (TaxCategoryCodes kat, decimal? pct) Kategorie(Beleg b, Adresse? kaeufer) => b.Steuerberechnung switch
    {
        Steuerfall.Normal or Steuerfall.Brutto or Steuerfall.Pauschal24 => (TaxCategoryCodes.S, null),
        Steuerfall.ReverseCharge => (TaxCategoryCodes.AE, 0),
        _ when kaeufer is { LandArt: LandArt.EU } && !string.IsNullOrWhiteSpace(kaeufer.UstIdNr) => (TaxCategoryCodes.K, 0),
        _ when kaeufer is { LandArt: LandArt.Ausland } => (TaxCategoryCodes.G, 0),
        _ => (TaxCategoryCodes.E, 0),
    };

    private static (TaxExemptionReasonCodes? code, string? text) Befreiung(TaxCategoryCodes k) => k switch
    {
        TaxCategoryCodes.AE => (TaxExemptionReasonCodes.ReverseCharge,
                                "Steuerschuldnerschaft des Leistungsempfängers (§ 13b UStG)"),
        TaxCategoryCodes.K => (TaxExemptionReasonCodes.IntraCommunitySupply, "Steuerfreie innergemeinschaftliche Lieferung"),
        TaxCategoryCodes.G => (TaxExemptionReasonCodes.ExportOutsideTheEU, "Steuerfreie Ausfuhrlieferung"),
        TaxCategoryCodes.E => (null, "Steuerfrei"),
        _ => (null, null)
    };

    /// <summary>
    /// An empty or unknown country code gives DE. The code is trimmed and upper-cased before
    /// parsing.
    /// </summary>
    private static CountryCodes Land(string? iso) =>
        Enum.TryParse<CountryCodes>((string.IsNullOrWhiteSpace(iso) ? "DE" : iso.Trim().ToUpperInvariant()), out var c)
            ? c : CountryCodes.DE;

    /// <summary>
    /// Die Mengeneinheit aus dem Einheitentext, wenn die Einheit keinen Code zugeordnet hat.
    /// </summary>
    private static readonly Dictionary<string, QuantityCodes> EinheitAusText =
        new(StringComparer.OrdinalIgnoreCase)
    {
        ["Std"] = QuantityCodes.HUR, ["Std."] = QuantityCodes.HUR, ["h"] = QuantityCodes.HUR, ["Stunde"] = QuantityCodes.HUR,
        ["m²"] = QuantityCodes.MTK, ["qm"] = QuantityCodes.MTK, ["m2"] = QuantityCodes.MTK,
        ["m"] = QuantityCodes.MTR, ["lfm"] = QuantityCodes.MTR, ["lfdm"] = QuantityCodes.MTR, ["lfd.m"] = QuantityCodes.MTR,
        ["m³"] = QuantityCodes.MTQ, ["cbm"] = QuantityCodes.MTQ,
        ["kg"] = QuantityCodes.KGM, ["l"] = QuantityCodes.LTR, ["Ltr"] = QuantityCodes.LTR,
        ["t"] = QuantityCodes.TNE, ["to"] = QuantityCodes.TNE, ["to."] = QuantityCodes.TNE,
        ["g"] = QuantityCodes.GRM, ["Gramm"] = QuantityCodes.GRM,
        ["psch"] = QuantityCodes.LS, ["psch."] = QuantityCodes.LS, ["pauschal"] = QuantityCodes.LS, ["Pausch."] = QuantityCodes.LS,
        ["Tag"] = QuantityCodes.DAY, ["Tage"] = QuantityCodes.DAY, ["Satz"] = QuantityCodes.SET, ["Paar"] = QuantityCodes.PR,
        ["Stk"] = QuantityCodes.H87, ["Stk."] = QuantityCodes.H87, ["St."] = QuantityCodes.H87, ["Stück"] = QuantityCodes.H87,
    };

    private static QuantityCodes Einheit(BelegPosition p, IReadOnlyDictionary<int, string> einheiten)
    {
        // The weight unit replaces the quantity unit only when a nonzero weight and a weight unit
        // (number or text) are both present.
        var nachGewicht = p.Gewicht is not (null or 0) && (p.GewichteinheitNr is not null || !string.IsNullOrWhiteSpace(p.GewEinheitText));
        var nr = nachGewicht ? p.GewichteinheitNr : p.MengeneinheitNr;
        var text = nachGewicht ? p.GewEinheitText : p.EinheitText;
        // Ein zugeordnetes C62 gilt als unbestimmt – dann zählt der Einheitentext.
        if (nr is { } e && einheiten.TryGetValue(e, out var code) && code != "C62"
            && Enum.TryParse<QuantityCodes>(code, out var parsed))
            return parsed;
        // The lookup trims the text and ignores case. Text that is not in the table falls through
        // to C62.
        if (!string.IsNullOrWhiteSpace(text) && EinheitAusText.TryGetValue(text.Trim(), out var qc))
            return qc;
        return QuantityCodes.C62;
    }
}
