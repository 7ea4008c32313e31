using System.IO;
using System.Security.Cryptography;
using System.Text;
using NorbeVio.Domain;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace NorbeVio.App.Services;

/// <summary>
/// E-Mail-Versand für Rechnungen: standardmäßig über Outlook mit vorbelegtem Entwurf zur
/// Kontrolle, optional direkt über einen im Firmenstamm hinterlegten SMTP-Server.
/// SMTP-Kennwörter liegen nie in der appsettings.json, sondern verschlüsselt im
/// Windows-Benutzerprofil (DPAPI, je Rechner und Windows-Konto).
/// </summary>
public static class MailVersand
{
    /// <summary>Absenderadresse einer Firma: SMTP-Absender, sonst Empfangsadresse des Rechnungswesens.</summary>
    public static string? Absender(Firma f) =>
        new[] { f.SmtpAbsender, f.EmailRechnung, f.Email }
        .FirstOrDefault(e => !string.IsNullOrWhiteSpace(e))?.Trim();

    /// <summary>Öffnet Outlook mit dem vorbereiteten Entwurf (kein automatischer Versand).</summary>
    public static void OutlookOeffnen(MailEntwurf m)
    {
        // Ohne IDispatch-Kenntnis der Typbibliothek kein Early Binding – darum per Late Binding.
        dynamic outlook = Activator.CreateInstance(Type.GetTypeFromProgID("Outlook.Application")
                ?? throw new InvalidOperationException("Outlook ist auf diesem Arbeitsplatz nicht installiert. " +
                    "Im Firmenstamm (Reiter „E-Mail“) kann der Versand auf SMTP umgestellt werden."))!;
        // The constant 0 selects a mail item; late binding has no access to the Outlook enum
        // names.
        dynamic mail = outlook.CreateItem(0); // 0 = olMailItem
        mail.To = m.An;
        mail.Subject = m.Betreff;
        foreach (var anhang in m.AlleAnhaenge)
            mail.Attachments.Add(anhang);
        // Display(false) opens the draft non-modally, so this method returns while the user still
        // edits and nothing is ever sent automatically.
        mail.Display(false);

        // Erst nach dem Anzeigen enthält der Textkörper die Signatur des Arbeitsplatzes;
        // die Nachricht wird direkt darüber eingefügt.
        string html = mail.HTMLBody ?? "";
        // The body is read and rewritten only after Display, otherwise the workstation signature
        // would not yet be present and would be lost.
        mail.HTMLBody = TextVorSignatur(html, m.Text);
    }

    /// <summary>Fügt den Nachrichtentext an die passende Stelle im Outlook-Standardkörper ein.</summary>
    public static string TextVorSignatur(string html, string text)
    {
        // The text is HTML-encoded before newlines become <br>, so characters like < or & in the
        // message stay literal text.
        string block = "<div style=\"font-family:Calibri,Arial,sans-serif;font-size:11pt\">" +
            System.Net.WebUtility.HtmlEncode(text).Replace("\n", "<br>") + "<br><br></div>";
        // The search covers "<body" with any attributes; the text goes right after the closing '>'
        // of that tag. Example: "<body lang=de>" with '>' at index 13 inserts at index 14.
        int body = html.IndexOf("<body", StringComparison.OrdinalIgnoreCase);
        int open = body < 0 ? -1 : html.IndexOf('>', body);
        // Without a body tag, as with an empty HTMLBody, the block is simply placed in front.
        return open >= 0 ? html.Insert(open + 1, block) : block + html;
    }

    /// <summary>
    /// Sendet über den hinterlegten SMTP-Server; die Rechnung liegt als normaler Anhang bei.
    /// </summary>
    public static async Task SmtpSendenAsync(MailEntwurf m, Firma f, string? kennwort)
    {
        if (string.IsNullOrWhiteSpace(f.SmtpServer))
            throw new InvalidOperationException("Im Firmenstamm (Reiter „E-Mail“) ist kein SMTP-Server eingetragen.");
        // Falls back through SmtpAbsender, EmailRechnung and Email; the first non-blank one is
        // used trimmed, so a blank SMTP sender still sends.
        string absender = Absender(f) ?? throw new InvalidOperationException("Im Firmenstamm ist keine Absenderadresse eingetragen.");

        var nachricht = new MimeMessage();
        nachricht.From.Add(new MailboxAddress(f.Name, absender));
        // Komma und Semikolon gelten gemeinsam als Trennzeichen einer Empfängerliste – wie in anderen Mailprogrammen.
        nachricht.To.AddRange(InternetAddressList.Parse(m.An.Replace(';', ',')));
        // The copy goes as Bcc so recipients do not see the sender's own address among them.
        if (f.MailKopieAnAbsender)
            nachricht.Bcc.Add(MailboxAddress.Parse(absender));
        nachricht.Subject = m.Betreff;

        var inhalt = new BodyBuilder { TextBody = m.Text };
        foreach (var anhang in m.AlleAnhaenge)
            await inhalt.Attachments.AddAsync(anhang);
        nachricht.Body = inhalt.ToMessageBody();

        using var smtp = new SmtpClient { Timeout = 30_000 };
        // Without an explicit port, 587 is used with SSL and 25 without.
        var port = f.SmtpPort ?? (f.SmtpSsl ? 587 : 25);
        // With SSL, port 465 uses implicit TLS and every other port requires STARTTLS; None never encrypts.
        await smtp.ConnectAsync(f.SmtpServer.Trim(), port, f.SmtpSsl
            ? (port == 465 ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTls)
            : SecureSocketOptions.None);
        // Sign-in happens only when a user is set; a missing password is sent as an empty string.
        if (!string.IsNullOrWhiteSpace(f.SmtpBenutzer))
            await smtp.AuthenticateAsync(f.SmtpBenutzer.Trim(), kennwort ?? "");
        await smtp.SendAsync(nachricht);
        // Disconnect(true) sends QUIT so the server ends the session cleanly.
        await smtp.DisconnectAsync(true);
    }

    /// <summary>
    /// Kennwörter für SMTP-Postfächer liegen nur im DPAPI-Paket des Windows-Profils.
    /// Ein Kennwort gehört zum Postfach (Server + Benutzer).
    /// </summary>
    private static string KennwortDatei(Firma f)
    {
        // Server and user are lowercased before hashing, so differing case maps to the same file;
        // the first 16 hex characters, 8 bytes of the hash, name it.
        var schluessel = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(
            (f.SmtpServer + "|" + f.SmtpBenutzer).ToLowerInvariant())))[..16];
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "NorbeVio", "smtp-" + schluessel + ".dat");
    }

    /// <summary>Das gemerkte SMTP-Kennwort – null, wenn keines gemerkt ist oder es unlesbar wurde.</summary>
    public static string? KennwortLaden(Firma f)
    {
        try
        {
            var datei = KennwortDatei(f);
            // CurrentUser scope means another Windows account or machine cannot decrypt the file;
            // that case lands in the catch and yields null.
            return File.Exists(datei)
                ? Encoding.UTF8.GetString(ProtectedData.Unprotect(File.ReadAllBytes(datei), null, DataProtectionScope.CurrentUser))
                : null;
        }
        catch (CryptographicException) { return null; }
    }

    /// <summary>Merkt das Kennwort verschlüsselt im Windows-Profil des angemeldeten Benutzers.</summary>
    public static void KennwortSpeichern(Firma f, string kennwort)
    {
        var datei = KennwortDatei(f);
        // The NorbeVio folder under AppData may not exist yet on first save.
        Directory.CreateDirectory(Path.GetDirectoryName(datei)!);
        File.WriteAllBytes(datei, ProtectedData.Protect(Encoding.UTF8.GetBytes(kennwort), null, DataProtectionScope.CurrentUser));
    }

    public static void KennwortLoeschen(Firma f)
    {
        // Deleting a missing file is not an error, so this can be called without checking first.
        var datei = KennwortDatei(f);
        if (File.Exists(datei)) File.Delete(datei);
    }
}
