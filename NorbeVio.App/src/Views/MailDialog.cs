/*
 * Shows a prepared mail draft for review, lets the user edit recipient, subject and body, and
 * sends it over SMTP using the company's sender settings. The constructor fills the fields from
 * the draft and the company record. It shows a password row only when an SMTP user is set but no
 * stored password exists. Senden builds a new draft from the edited fields and awaits the send. It
 * then saves, clears or re-requests the password depending on how the server answered.
 */
using System.Windows;
using System.IO;
using System.Windows.Input;
using Microsoft.Win32;

using NorbeVio.App.Services;
using NorbeVio.Domain;

namespace NorbeVio.App.Views;

/// <summary>Dialog zum Bestätigen und Versenden einer E-Mail.</summary>
public partial class MailDialog : Window
{
    private readonly Firma _firma;
    private readonly string _anhang;
    private readonly IReadOnlyList<string> _weitere;

    public MailDialog(Firma firma, MailEntwurf entwurf)
    {
        InitializeComponent();
        _firma = firma;
        _anhang = entwurf.Anhang;

        // Absender can yield null, in which case a notice is shown instead of an address.
        Von.Text = MailVersand.Absender(firma) ?? "(keine Absenderadresse im Firmenstamm)";
        if (firma.MailKopieAnAbsender) Von.Text += "   · Kopie an den Absender";
        An.Text = entwurf.An;
        Betreff.Text = entwurf.Betreff;
        // The draft uses bare "\n" line breaks, which are widened for the multi-line text box; the
        // edited text is sent back as typed.
        Text.Text = entwurf.Text.Replace("\n", Environment.NewLine);
        Anhang.Text = Path.GetFileName(entwurf.Anhang);
        if (entwurf.WeitereAnhaenge is { Count: > 0 } weitere)
            AnhangWeitere.Text = "  + " + string.Join(", ", weitere.Select(Path.GetFileName));
        _weitere = entwurf.WeitereAnhaenge;

        // The password row is only needed when a user name is configured and nothing was stored
        // for it.
        if (!string.IsNullOrWhiteSpace(firma.SmtpBenutzer) && MailVersand.KennwortLaden(firma) == null)
            KennwortAbfragen("Kennwort für " + (firma.SmtpBenutzer) + ":");

        // Focus starts on the recipient when it is empty, otherwise on the body.
        Loaded += (_, _) => (string.IsNullOrWhiteSpace(An.Text) ? An : Text).Focus();
    }

    private void KennwortAbfragen(string text)
    {
        KennwortText.Text = text;
        KennwortZeile.Visibility = Visibility.Visible;
    }

    private void AnhangOeffnen(object sender, RoutedEventArgs e)
    {
        // Shell execution opens the attachment with whatever program is associated with its file
        // type.
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(_anhang) { UseShellExecute = true });
    }

    private async void Senden(object sender, RoutedEventArgs e)
    {
        Hinweis.Text = "";
        if (string.IsNullOrWhiteSpace(An.Text))
        {
            Hinweis.Text = "Bitte einen Empfänger eingeben.";
            An.Focus();
            return;
        }

        // A visible password row means the user typed the password, so that takes precedence over
        // the stored one.
        var kennwort = KennwortZeile.Visibility == Visibility.Visible ? Kennwort.Password
                                                                      : MailVersand.KennwortLaden(_firma);
        var mail = new MailEntwurf(An.Text.Trim(), Betreff.Text.Trim(), Text.Text, _anhang, _weitere);

        // Disabling the button for the duration of the await keeps a second click from sending the
        // mail twice; finally re-enables it on every outcome.
        SendenKnopf.IsEnabled = false;
        Mouse.OverrideCursor = Cursors.Wait;
        try
        {
            await MailVersand.SmtpSendenAsync(mail, _firma, kennwort);
            // The password is stored only after the server accepted it, and only when it was typed
            // here and "remember" is ticked.
            if (KennwortZeile.Visibility == Visibility.Visible && Merken.IsChecked == true && !string.IsNullOrEmpty(kennwort))
                MailVersand.KennwortSpeichern(_firma, kennwort);
            Protokoll.Schreibe("Mail gesendet an " + mail.An + ": " + mail.Betreff);
            DialogResult = true;
        }
        catch (MailKit.Security.AuthenticationException)
        {
            // A rejected login discards the stored password and reopens the password row, so the
            // next click sends with a freshly typed one.
            MailVersand.KennwortLoeschen(_firma);
            Kennwort.Clear();
            KennwortAbfragen("Anmeldung abgelehnt – Kennwort für " + _firma.SmtpBenutzer + ":");
            Hinweis.Text = "Der Mailserver hat Benutzer oder Kennwort abgelehnt.";
            Kennwort.Focus();
        }
        catch (Exception ex)
        {
            Hinweis.Text = "Senden fehlgeschlagen: " + ex.Message;
            Protokoll.Schreibe($"Mail an {mail.An} fehlgeschlagen: {ex}");
        }
        finally
        {
            Mouse.OverrideCursor = null;
            SendenKnopf.IsEnabled = true;
        }
    }
}
