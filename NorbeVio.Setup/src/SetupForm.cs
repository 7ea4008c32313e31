/*
 * Runs a seven-page setup wizard (welcome, database, company data, folders, summary, progress,
 * finish) by swapping one panel from _seiten at a time into _inhalt through Gehe. Weiter_Click
 * first passes the current page to Uebernehmen, which copies its controls into the shared
 * InstallOptions _o and validates them, and moves on only if that succeeds. So _o holds each
 * page's values as they were when the page was last left with Weiter. The database page also
 * counts the Mandanten already on the target server, and through _firmaNoetig that count decides
 * whether the company page is shown. From the summary page, Installieren runs the Installer on a
 * worker thread, which reports back through Log and Fortschritt, and then the form switches to the
 * finish page on the UI thread.
 */
namespace NorbeVio.Setup
{
  public sealed class SetupForm : System.Windows.Forms.Form
  {
    /// <summary>
    /// Setup source folder from the caller; it is passed unchanged to Installer.QuellenPruefen and
    /// to the Installer itself.
    /// </summary>
    private readonly string _setupOrdner;
    /// <summary>
    /// Index into _seiten, clamped by Gehe to 0..6; pages 5 (progress) and 6 (finish) are reached
    /// only through Installieren.
    /// </summary>
    private int _seite;
    /// <summary>
    /// _laeuft is true from the start of the background install until its completion callback, and
    /// Schliessen vetoes closing while it is set; _erfolg is set by the worker only after
    /// Ausfuehren returns without an exception.
    /// </summary>
    private bool _laeuft, _erfolg;
    /// <summary>
    /// Mandanten counted on the chosen server during the database-page check; it is reset to 0
    /// before every check and stays 0 when no check runs.
    /// </summary>
    private int _vorhandeneMandanten;

    private readonly InstallOptions _o = new InstallOptions();
    /// <summary>
    /// Insertion order is the page index used by _seite, Gehe and Uebernehmen.
    /// </summary>
    private readonly System.Collections.Generic.List<System.Windows.Forms.Panel> _seiten = new System.Collections.Generic.List<System.Windows.Forms.Panel>();

    // gemeinsame Bedienelemente
    private readonly System.Windows.Forms.Label _titel = new System.Windows.Forms.Label();
    private readonly System.Windows.Forms.Panel _inhalt = new System.Windows.Forms.Panel();
    private readonly System.Windows.Forms.Button _zurueck = new System.Windows.Forms.Button { Text = "< Zurück", Width = 130, Height = 32 };
    private readonly System.Windows.Forms.Button _weiter = new System.Windows.Forms.Button { Text = "Weiter >", Width = 150, Height = 32 };
    private readonly System.Windows.Forms.Button _abbrechen = new System.Windows.Forms.Button { Text = "Abbrechen", Width = 140, Height = 32 };

    // Seite 2 - Datenbank
    private readonly System.Windows.Forms.RadioButton _expressNeu = new System.Windows.Forms.RadioButton { Text = "Neue SQL-Server-Express-Instanz auf diesem Computer installieren (empfohlen)", Checked = true, AutoSize = true };
    private readonly System.Windows.Forms.RadioButton _vorhanden = new System.Windows.Forms.RadioButton { Text = "Vorhandenen SQL Server verwenden (dieser Computer oder ein anderer im Netzwerk)", AutoSize = true };
    /// <summary>
    /// MaxLength 16 matches the upper bound of the instance-name pattern checked in Uebernehmen.
    /// </summary>
    private readonly System.Windows.Forms.TextBox _instanz = new System.Windows.Forms.TextBox { Text = "NORBEVIO", Width = 200, MaxLength = 16 };
    private readonly System.Windows.Forms.TextBox _server = new System.Windows.Forms.TextBox { Width = 330 };
    private readonly System.Windows.Forms.Button _testen = new System.Windows.Forms.Button { Text = "Verbindung testen", Width = 150, Height = 28 };
    private readonly System.Windows.Forms.Label _testErgebnis = new System.Windows.Forms.Label { AutoSize = false, Width = 640, Height = 40 };
    /// <summary>
    /// Besides the install option, this box controls whether _alleBenutzer is enabled and feeds
    /// into _firmaNoetig.
    /// </summary>
    private readonly System.Windows.Forms.CheckBox _dbAnlegen = new System.Windows.Forms.CheckBox { Text = "Mandantenliste anlegen und - falls noch keiner existiert - den ersten Mandanten mit Firmenstamm", Checked = true, AutoSize = true };
    private readonly System.Windows.Forms.CheckBox _alleBenutzer = new System.Windows.Forms.CheckBox { Text = "Allen Windows-Benutzern im Netzwerk Zugriff auf die Datenbanken geben", Checked = true, AutoSize = true };

    // Seite 3 - Firmendaten (nur wenn der Mandant angelegt wird)
    private readonly System.Windows.Forms.TextBox _firma = new System.Windows.Forms.TextBox { Width = 400, MaxLength = 60 };
    private readonly System.Windows.Forms.TextBox _strasse = new System.Windows.Forms.TextBox { Width = 400, MaxLength = 60 };
    private readonly System.Windows.Forms.TextBox _plz = new System.Windows.Forms.TextBox { Width = 90, MaxLength = 10 };
    private readonly System.Windows.Forms.TextBox _ort = new System.Windows.Forms.TextBox { Width = 300, MaxLength = 60 };
    private readonly System.Windows.Forms.TextBox _telefon = new System.Windows.Forms.TextBox { Width = 250, MaxLength = 30 };
    private readonly System.Windows.Forms.TextBox _email = new System.Windows.Forms.TextBox { Width = 400, MaxLength = 60 };
    private readonly System.Windows.Forms.TextBox _ust = new System.Windows.Forms.TextBox { Width = 250, MaxLength = 20 };

    // Seite 4 - Ordner
    private readonly System.Windows.Forms.TextBox _installDir = new System.Windows.Forms.TextBox { Width = 400 };
    private readonly System.Windows.Forms.TextBox _dataDir = new System.Windows.Forms.TextBox { Width = 400 };
    private readonly System.Windows.Forms.CheckBox _verknuepfungen = new System.Windows.Forms.CheckBox { Text = "Verknüpfungen auf dem Desktop und im Startmenü anlegen", Checked = true, AutoSize = true };

    // Seite 5 - Zusammenfassung und Fortschritt
    private readonly System.Windows.Forms.Label _zusammenfassung = new System.Windows.Forms.Label { AutoSize = false, Dock = System.Windows.Forms.DockStyle.Fill };
    private readonly System.Windows.Forms.TextBox _log = new System.Windows.Forms.TextBox { Multiline = true, ReadOnly = true, ScrollBars = System.Windows.Forms.ScrollBars.Vertical, Dock = System.Windows.Forms.DockStyle.Fill, Font = new System.Drawing.Font("Consolas", 9F) };
    /// <summary>
    /// Starts as a marquee and becomes a percentage bar only once Fortschritt receives a
    /// non-negative value.
    /// </summary>
    private readonly System.Windows.Forms.ProgressBar _fortschritt = new System.Windows.Forms.ProgressBar { Dock = System.Windows.Forms.DockStyle.Bottom, Height = 22, Style = System.Windows.Forms.ProgressBarStyle.Marquee };
    private readonly System.Windows.Forms.Label _fertigText = new System.Windows.Forms.Label { AutoSize = false, Dock = System.Windows.Forms.DockStyle.Top, Height = 150 };
    private readonly System.Windows.Forms.CheckBox _starten = new System.Windows.Forms.CheckBox { Text = "NorbeVio#2 jetzt starten", Checked = true, AutoSize = true, Dock = System.Windows.Forms.DockStyle.Top };

    /// <summary>
    /// Starts true because that matches the defaults: _dbAnlegen is checked and no Mandanten have
    /// been counted yet.
    /// </summary>
    private bool _firmaNoetig = true;

    public SetupForm(string setupOrdner, bool test)
    {
      _setupOrdner = setupOrdner;
      // In test mode, Uebernehmen skips the server probe and the rule that a Mandantenliste must
      // already exist.
      _o.Test = test;

      Text = "NorbeVio#2 - Setup";
      Font = new System.Drawing.Font("Segoe UI", 9.5F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      ClientSize = new System.Drawing.Size(820, 600);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      HandleCreated += delegate { Fensterfarbe.Setzen(this); };
      // The icon is taken from the running executable; any failure leaves the default form icon.
      try { Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath); } catch { }
      // The folder boxes start with the defaults that InstallOptions provides, so Uebernehmen(3)
      // reads them back unchanged if the user edits nothing.
      _installDir.Text = _o.InstallDir;
      _dataDir.Text = _o.DataDir;

      // Kopfzeile
      var top = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Top, Height = 64, BackColor = System.Drawing.Color.FromArgb(0, 150, 136) };
      _titel.ForeColor = System.Drawing.Color.White;
      _titel.Font = new System.Drawing.Font("Segoe UI", 15F, System.Drawing.FontStyle.Bold);
      _titel.AutoSize = false; _titel.Dock = System.Windows.Forms.DockStyle.Fill;
      _titel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      _titel.Padding = new System.Windows.Forms.Padding(20, 0, 0, 0);
      top.Controls.Add(_titel);
      // Schaltflaechenleiste
      var leiste = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Bottom, Height = 58, BackColor = System.Drawing.SystemColors.Control };
      // With a client width of 820: Abbrechen at 660 (ends 800), Weiter at 660-165=495 (ends 645),
      // Zurueck at 495-140=355 (ends 485), leaving a gap of 10 or 15 between the buttons.
      _abbrechen.Location = new System.Drawing.Point(ClientSize.Width - 160, 13);
      _weiter.Location = new System.Drawing.Point(_abbrechen.Left - 155 - 10, 13);
      _zurueck.Location = new System.Drawing.Point(_weiter.Left - 140, 13);
      // Back always asks for the previous index; Gehe redirects it around the company page when
      // that page is not needed.
      _zurueck.Click += delegate { Gehe(_seite - 1); };
      _weiter.Click += Weiter_Click;
      _abbrechen.Click += delegate { Close(); };
      leiste.Controls.AddRange(new System.Windows.Forms.Control[] { _zurueck, _weiter, _abbrechen });
      _inhalt.Dock = System.Windows.Forms.DockStyle.Fill;
      _inhalt.Padding = new System.Windows.Forms.Padding(24, 16, 24, 8);

      // Docked controls are laid out from the last added to the first, so the header and button
      // bar claim their strips first and the Fill panel added first gets the remaining space.
      Controls.Add(_inhalt);
      Controls.Add(leiste);
      Controls.Add(top);

      BaueSeiten();

      _testen.Click += Testen_Click;
      // _vorhanden needs no handler of its own: both radio buttons share a container, so checking
      // one unchecks _expressNeu and raises this event.
      _expressNeu.CheckedChanged += delegate { AktualisiereDatenbankSeite(); };
      _dbAnlegen.CheckedChanged += delegate { AktualisiereDatenbankSeite(); };
      // Sets the initial enabled state to match the default selection before the first page is
      // shown.
      AktualisiereDatenbankSeite();
      Gehe(0);
    }

    /// <summary>
    /// With hoehe 0 the label sizes itself, and MaximumSize limits only its width, so text wraps at
    /// breite and grows downward; with hoehe &gt; 0 it gets a fixed breite x hoehe box.
    /// </summary>
    private static System.Windows.Forms.Label Absatz(string text, int breite = 740, int hoehe = 0, bool fett = false)
    {
      var l = new System.Windows.Forms.Label
      {
        Text = text,
        AutoSize = hoehe == 0,
        MaximumSize = new System.Drawing.Size(breite, 0),
        Margin = new System.Windows.Forms.Padding(0, 0, 0, 8)
      };
      if (hoehe > 0)
      {
        l.AutoSize = false;
        l.Size = new System.Drawing.Size(breite, hoehe);
      }
      // The bold font is built from the label's font before the label has a parent and is then set
      // explicitly, so it no longer follows the form's font.
      if (fett) l.Font = new System.Drawing.Font(l.Font, System.Drawing.FontStyle.Bold);
      return l;
    }

    /// <summary>
    /// A top-down, non-wrapping stack with AutoScroll, so a page whose content is too tall scrolls
    /// instead of being clipped.
    /// </summary>
    private static System.Windows.Forms.FlowLayoutPanel Stapel()
    {
      return new System.Windows.Forms.FlowLayoutPanel
      {
        Dock = System.Windows.Forms.DockStyle.Fill,
        FlowDirection = System.Windows.Forms.FlowDirection.TopDown,
        WrapContents = false,
        AutoScroll = true
      };
    }

    /// <summary>
    /// The fixed 190-pixel caption makes fields on consecutive rows start at the same x; zusatz
    /// adds an optional third control on the same line, such as Ort next to PLZ or a browse button.
    /// </summary>
    private static System.Windows.Forms.Control Zeile(string beschriftung,
      System.Windows.Forms.Control feld, System.Windows.Forms.Control zusatz = null)
    {
      var reihe = new System.Windows.Forms.FlowLayoutPanel
      {
        AutoSize = true,
        FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight,
        WrapContents = false,
        Margin = new System.Windows.Forms.Padding(0, 0, 0, 6)
      };
      reihe.Controls.Add(new System.Windows.Forms.Label { Text = beschriftung, Width = 190, Height = 24, TextAlign = System.Drawing.ContentAlignment.MiddleLeft });
      reihe.Controls.Add(feld);
      if (zusatz != null) reihe.Controls.Add(zusatz);
      return reihe;
    }

    /// <summary>
    /// The page title is stored in Tag, and Gehe copies it into the header; each call appends to
    /// _seiten, so call order fixes page numbers.
    /// </summary>
    private System.Windows.Forms.Panel NeueSeite(string titel, System.Action<System.Windows.Forms.FlowLayoutPanel> fuellen)
    {
      var s = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Fill, Tag = titel };
      var f = Stapel();
      fuellen(f);
      s.Controls.Add(f);
      _seiten.Add(s);
      return s;
    }

    /// <summary>
    /// Pages 0..4 come from NeueSeite in call order; pages 5 and 6 are built directly because they
    /// use docked controls instead of a scrolling stack.
    /// </summary>
    private void BaueSeiten()
    {
      // Seite 0 - Willkommen
      NeueSeite("Willkommen", s =>
      {
        s.Controls.Add(Absatz("Dieser Assistent installiert NorbeVio#2 auf diesem Computer.", 740, 0, true));
        s.Controls.Add(Absatz("Er erledigt der Reihe nach:", 740, 0, false));
        s.Controls.Add(Absatz(
          "•  Auf Wunsch eine neue, kostenlose SQL-Server-Express-Instanz installieren\n" +
          "•  Die zentrale Mandantenliste \"NorbeVio-Mandanten\" anlegen\n" +
          "•  Den ersten Mandanten mit eigener Datenbank, allen Tabellen und Standard-Stammdaten anlegen\n" +
          "   (Lieferbedingungen, Steuerschlüssel, Mengeneinheiten ...)\n" +
          "•  Den Firmenstamm mit Ihren Firmendaten anlegen\n" +
          "•  Das Programm kopieren und Verknüpfungen erstellen", 740, 0, false));
        s.Controls.Add(Absatz("Die Anmeldung an der Datenbank erfolgt ausschließlich über Ihr Windows-Konto " +
          "(Windows-Authentifizierung) - es werden keine Kennwörter gespeichert.", 740, 0, false));
        s.Controls.Add(Absatz("Bereits vorhandene Datenbanken, Tabellen und Daten werden nie verändert oder " +
          "gelöscht - der Assistent kann deshalb auch für einen weiteren Arbeitsplatz erneut ausgeführt werden.", 740, 0, false));
        s.Controls.Add(Absatz("Klicken Sie auf \"Weiter\", um fortzufahren.", 740, 0, false));
      });

      // Seite 1 - Datenbank
      NeueSeite("Datenbank", s =>
      {
        s.Controls.Add(Absatz("Wo soll die Datenbank liegen?", 740, 0, true));
        s.Controls.Add(_expressNeu);
        var instanzReihe = new System.Windows.Forms.FlowLayoutPanel
        {
          AutoSize = true,
          Margin = new System.Windows.Forms.Padding(24, 2, 0, 10)
        };
        instanzReihe.Controls.Add(new System.Windows.Forms.Label { Text = "Name der Instanz:", Width = 130, TextAlign = System.Drawing.ContentAlignment.MiddleLeft, Height = 24 });
        instanzReihe.Controls.Add(_instanz);
        instanzReihe.Controls.Add(new System.Windows.Forms.Label { Text = "  (ca. 280 MB Download, dauert einige Minuten)", AutoSize = true, Height = 24, TextAlign = System.Drawing.ContentAlignment.MiddleLeft });
        s.Controls.Add(instanzReihe);
        s.Controls.Add(_vorhanden);
        var serverReihe = new System.Windows.Forms.FlowLayoutPanel
        {
          AutoSize = true,
          Margin = new System.Windows.Forms.Padding(24, 2, 0, 4)
        };
        serverReihe.Controls.Add(new System.Windows.Forms.Label { Text = "SQL Server:", Width = 130, TextAlign = System.Drawing.ContentAlignment.MiddleLeft, Height = 24 });
        serverReihe.Controls.Add(_server);
        serverReihe.Controls.Add(_testen);
        s.Controls.Add(serverReihe);
        s.Controls.Add(_testErgebnis);
        s.Controls.Add(Absatz("Hinweis: SQL Server Express kann nur auf dem Computer installiert werden, auf dem dieser " +
          "Assistent läuft. Soll die Datenbank auf einem anderen Computer liegen, führen Sie den Assistenten zuerst dort " +
          "aus. An allen weiteren Arbeitsplätzen wählen Sie dann \"Vorhandenen SQL Server verwenden\" (z. B. " +
          "SERVER\\NORBEVIO) - eine vorhandene Mandantenliste wird erkannt und nur verwendet.", 740, 0, false));
        s.Controls.Add(_dbAnlegen);
        s.Controls.Add(_alleBenutzer);
      });

      // Seite 2 - Firmendaten
      NeueSeite("Firmendaten", s =>
      {
        s.Controls.Add(Absatz("Diese Angaben bilden den Firmenstamm des ersten Mandanten " +
          "(Briefkopf, Rechnungen, E-Rechnung). Bankverbindung, Nummernkreise, Mail-Versand " +
          "und alle weiteren Vorgaben ergänzen Sie später im Programm unter „Firmenstamm“. " +
          "Weitere Mandanten legen Sie im Programm unter „Mandanten“ an.", 740, 0, false));
        s.Controls.Add(Zeile("Firmenname: *", _firma));
        s.Controls.Add(Zeile("Straße:", _strasse));
        s.Controls.Add(Zeile("PLZ / Ort:", _plz, _ort));
        s.Controls.Add(Zeile("Telefon:", _telefon));
        s.Controls.Add(Zeile("E-Mail:", _email));
        s.Controls.Add(Zeile("USt-IdNr.:", _ust));
        s.Controls.Add(Absatz("Die Benutzer werden beim ersten Programmstart automatisch mit ihrem Windows-Konto angelegt.", 740, 0, false));
      });

      // Seite 3 - Ordner
      NeueSeite("Ordner", s =>
      {
        s.Controls.Add(Absatz("Wohin soll das Programm installiert werden?", 740, 0, true));
        s.Controls.Add(Zeile("Programmordner:", _installDir, DurchsuchenButton(_installDir)));
        s.Controls.Add(Absatz("In welchem Ordner sollen die Programmdaten liegen (abgelegte PDF-Belege, E-Rechnungen)? " +
          "Für mehrere Arbeitsplätze empfiehlt sich ein gemeinsamer Netzwerkordner. Die Ordner lassen sich später im " +
          "Firmenstamm ändern.", 740, 0, false));
        s.Controls.Add(Zeile("Datenordner:", _dataDir, DurchsuchenButton(_dataDir)));
        s.Controls.Add(_verknuepfungen);
      });

      // Seite 4 - Zusammenfassung
      NeueSeite("Zusammenfassung", s =>
      {
        s.Controls.Add(Absatz("Bitte prüfen Sie die Angaben. Mit \"Installieren\" beginnt die Einrichtung.", 740, 0, false));
        _zusammenfassung.Size = new System.Drawing.Size(740, 380);
        s.Controls.Add(_zusammenfassung);
      });

      // Seite 5 - Fortschritt
      var fortschrittSeite = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Fill, Tag = "Installation" };
      fortschrittSeite.Controls.Add(_log);
      // The log is added before the Bottom-docked bar, so the bar is docked first and the log
      // fills what remains.
      fortschrittSeite.Controls.Add(_fortschritt);
      _seiten.Add(fortschrittSeite);

      // Seite 6 - Fertig
      var fertigSeite = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Fill, Tag = "Fertig" };
      fertigSeite.Controls.Add(_starten);
      // Both are Top-docked; the text, added last, is docked first and sits above the start
      // checkbox.
      fertigSeite.Controls.Add(_fertigText);
      _seiten.Add(fertigSeite);
    }

    /// <summary>
    /// The dialog opens at the box's current path; only OK writes the chosen folder back, and
    /// Cancel leaves the text unchanged.
    /// </summary>
    private System.Windows.Forms.Control DurchsuchenButton(System.Windows.Forms.TextBox ziel)
    {
      var b = new System.Windows.Forms.Button { Text = "Durchsuchen ...", Width = 120, Height = 28, Margin = new System.Windows.Forms.Padding(8, 0, 0, 0) };
      b.Click += delegate
      {
        using (var dlg = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = ziel.Text, Description = "Ordner wählen" })
        {
          if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) ziel.Text = dlg.SelectedPath;
        }
      };
      return b;
    }

    private void AktualisiereDatenbankSeite()
    {
      _instanz.Enabled = _expressNeu.Checked;
      // The server box and test button are usable only for an existing server, and the instance
      // name only for a new Express install.
      _server.Enabled = _testen.Enabled = !_expressNeu.Checked;
      _alleBenutzer.Enabled = _dbAnlegen.Checked;
      // Firmendaten werden nur beim ersten Mandanten gebraucht
      _firmaNoetig = _dbAnlegen.Checked && _vorhandeneMandanten == 0;
    }

    private void Gehe(int nach)
    {
      // Skips the company page in the current direction: from page 1 a request for 2 becomes 3,
      // and from page 3 going back it becomes 1.
      if (nach == 2 && !_firmaNoetig) nach = nach > _seite ? 3 : 1;
      _seite = System.Math.Max(0, System.Math.Min(_seiten.Count - 1, nach));
      _inhalt.Controls.Clear();
      _inhalt.Controls.Add(_seiten[_seite]);
      _titel.Text = (string)_seiten[_seite].Tag;
      // Back is hidden on the welcome page and on the progress and finish pages; Installieren
      // re-shows it on failure after calling Gehe(6).
      _zurueck.Visible = _seite > 0 && _seite < 5;
      _weiter.Text = _seite == 4 ? "Installieren" : (_seite == 6 ? "Fertigstellen" : "Weiter >");
      _weiter.Visible = _seite != 5;                 // während der Installation
      _abbrechen.Visible = _seite < 5;
      // The summary is rebuilt on every visit, so it reflects _o as Uebernehmen last filled it.
      if (_seite == 4) _zusammenfassung.Text = ZusammenfassungText();
    }

    private void Weiter_Click(object sender, System.EventArgs e)
    {
      // On the finish page the button only optionally starts the installed program and then
      // closes; a start failure is shown but does not stop the close.
      if (_seite == 6)
      {
        if (_erfolg && _starten.Checked)
        {
          try
          {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
              FileName = System.IO.Path.Combine(_o.InstallDir, "NorbeVio.exe"),
              UseShellExecute = true,
              WorkingDirectory = _o.InstallDir
            });
          }
          catch (System.Exception ex)
          {
            System.Windows.Forms.MessageBox.Show(ex.Message);
          }
        }
        Close();
        return;
      }

      // Validation runs before any navigation, so Gehe(2) below already sees the _firmaNoetig
      // computed from this page's server check.
      if (!Uebernehmen(_seite)) return;
      // Uebernehmen(4) has no checks of its own and returns true, so the summary page always leads
      // to Installieren.
      if (_seite == 4)
      {
        Installieren();
        return;
      }
      Gehe(_seite + 1);
    }

    /// <summary>Speichert die Eingaben der Seite und prüft sie.</summary>
    private bool Uebernehmen(int seite)
    {
      if (seite == 1)
      {
        _o.Modus = _expressNeu.Checked ? DatenbankModus.ExpressNeu : DatenbankModus.Vorhanden;
        _o.InstanzName = _instanz.Text.Trim();
        _o.Server = _server.Text.Trim();
        _o.DatenbankEinrichten = _dbAnlegen.Checked;
        _o.AlleBenutzerZulassen = _alleBenutzer.Checked;
        if (_o.Modus == DatenbankModus.Vorhanden && string.IsNullOrWhiteSpace(_o.Server))
          return Meldung("Bitte den SQL Server angeben, z. B. SERVER\\SQLEXPRESS.");
        // Same limit as MaxLength 16: one letter followed by at most 15 letters, digits or
        // underscores, e.g. "NORBEVIO" passes, "1ABC" does not.
        if (_o.Modus == DatenbankModus.ExpressNeu &&
            !System.Text.RegularExpressions.Regex.IsMatch(_o.InstanzName, @"^[A-Za-z][A-Za-z0-9_]{0,15}$"))
          return Meldung("Der Instanzname darf nur Buchstaben, Ziffern und _ enthalten und muss mit einem Buchstaben beginnen.");

        // Gibt es dort schon eine Mandantenliste und Mandanten?
        _vorhandeneMandanten = 0;
        // Not in test mode, the probe runs for an existing server, or for a new Express install
        // when the named instance already exists on this machine; that way a rerun reuses a local
        // instance's Mandanten.
        if ((_o.Modus == DatenbankModus.Vorhanden || (!_o.Test && SqlExpressInstaller.InstanzVorhanden(_o.InstanzName))) && !_o.Test)
        {
          Cursor = System.Windows.Forms.Cursors.WaitCursor;
          // A null result means the connection succeeded; the probe runs on the UI thread, so the
          // wait cursor is the only feedback until it returns.
          string fehler = DatenbankSetup.Testen(_o.ServerAdresse);
          if (fehler == null)
          {
            try { _vorhandeneMandanten = DatenbankSetup.Mandanten(_o.ServerAdresse).Count; }
            catch (System.Exception ex) { fehler = ex.Message; }
          }
          Cursor = System.Windows.Forms.Cursors.Default;
          // A failed probe blocks only in Vorhanden mode; for an existing Express instance the
          // error is ignored and the count stays 0.
          if (fehler != null && _o.Modus == DatenbankModus.Vorhanden)
            return Meldung("Der SQL Server \"" + _o.ServerAdresse + "\" ist nicht erreichbar:\n\n" + fehler);
        }
        // Without setup and without existing Mandanten the program would have no list to use, so
        // this combination is rejected unless in test mode.
        if (!_o.DatenbankEinrichten && _vorhandeneMandanten == 0 && !_o.Test)
          return Meldung("Auf \"" + _o.ServerAdresse + "\" gibt es noch keine Mandantenliste. " +
                         "Bitte das Häkchen \"Mandantenliste anlegen ...\" setzen.");
        // This is only information and does not block; with Mandanten present, _firmaNoetig
        // becomes false and the company page is skipped.
        if (_vorhandeneMandanten > 0 && _o.DatenbankEinrichten)
          System.Windows.Forms.MessageBox.Show(this,
            "Auf \"" + _o.ServerAdresse + "\" gibt es bereits eine Mandantenliste mit " +
            _vorhandeneMandanten + " Mandant(en).\n\n" +
            "Sie wird verwendet und nur um fehlende Tabellen ergänzt - es wird kein neuer Mandant angelegt.",
            "NorbeVio#2", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        AktualisiereDatenbankSeite();
      }
      else if (seite == 2)                      // Firmendaten des ersten Mandanten
      {
        _o.Firmenname = _firma.Text.Trim();
        _o.Strasse = _strasse.Text.Trim();
        _o.Plz = _plz.Text.Trim();
        _o.Ort = _ort.Text.Trim();
        _o.Telefon = _telefon.Text.Trim();
        _o.Email = _email.Text.Trim();
        _o.UstIdNr = _ust.Text.Trim();
        // Only the company name is required; the other company fields may stay empty.
        if (_o.Firmenname.Length == 0) return Meldung("Bitte den Firmennamen angeben.");
      }
      else if (seite == 3)
      {
        _o.InstallDir = _installDir.Text.Trim();
        _o.DataDir = _dataDir.Text.Trim();
        _o.Verknuepfungen = _verknuepfungen.Checked;
        // Pruefen receives _firmaNoetig so it knows whether the company fields matter; a non-null
        // result is the message to show.
        string fehler = _o.Pruefen(_firmaNoetig);
        if (fehler != null) return Meldung(fehler);
      }
      return true;
    }

    /// <summary>
    /// Always returns false, so validation branches can end with return Meldung(...).
    /// </summary>
    private bool Meldung(string text)
    {
      System.Windows.Forms.MessageBox.Show(this, text, "NorbeVio#2",
        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
      return false;
    }

    private void Testen_Click(object sender, System.EventArgs e)
    {
      string server = _server.Text.Trim();
      // An empty box is reported in the result label without trying a connection.
      if (server.Length == 0)
      {
        _testErgebnis.ForeColor = System.Drawing.Color.Firebrick;
        _testErgebnis.Text = "Bitte einen Server eingeben.";
        return;
      }
      Cursor = System.Windows.Forms.Cursors.WaitCursor;
      string fehler = DatenbankSetup.Testen(server);
      Cursor = System.Windows.Forms.Cursors.Default;
      _testErgebnis.ForeColor = fehler == null ? System.Drawing.Color.SeaGreen : System.Drawing.Color.Firebrick;
      // Shows Testen's message text on failure, in the same way that Uebernehmen reports it for
      // the Vorhanden mode.
      _testErgebnis.Text = fehler == null ? "Verbindung erfolgreich." : fehler;
    }

    private string ZusammenfassungText()
    {
      var sb = new System.Text.StringBuilder();
      sb.AppendLine("Datenbank");
      // A new Express instance is always local, so the machine name stands in for the server.
      sb.AppendLine(_o.Modus == DatenbankModus.ExpressNeu
        ? "   Neue SQL-Server-Express-Instanz \"" + _o.InstanzName + "\" auf " + System.Environment.MachineName + " (Download und Installation)"
        : "   Vorhandener SQL Server: " + _o.Server);
      sb.AppendLine("   Mandantenliste: NorbeVio-Mandanten" +
        (_o.DatenbankEinrichten ? "  (wird angelegt bzw. ergänzt)" : "  (wird nur verwendet)"));
      // The company lines appear only when a first Mandant will be created; otherwise the existing
      // count is shown if one was found.
      if (_firmaNoetig)
      {
        sb.AppendLine("   Erster Mandant: " + _o.Firmenname + "   ·   Datenbank " + _o.MandantDatenbank);
        // Example: Strasse "Musterstr. 1", Plz "12345", Ort "Ulm" gives "Musterstr. 1, 12345 Ulm";
        // with an empty Plz the Trim drops the leading space, giving "Ulm".
        sb.AppendLine("   Anschrift: " + string.Join(", ",
          new[] { _o.Strasse, (_o.Plz + " " + _o.Ort).Trim() }));
      }
      else if (_vorhandeneMandanten > 0)
      {
        sb.AppendLine("   Vorhandene Mandanten: " + _vorhandeneMandanten + " (kein neuer Mandant)");
      }
      // Mirrors AktualisiereDatenbankSeite, where the all-users option is enabled only when the
      // database is set up.
      if (_o.DatenbankEinrichten && _o.AlleBenutzerZulassen) sb.AppendLine("   Zugriff für alle Windows-Benutzer");
      sb.AppendLine();
      sb.AppendLine("Programmordner");
      sb.AppendLine("   " + _o.InstallDir);
      sb.AppendLine("Datenordner");
      sb.AppendLine("   " + _o.DataDir);
      return sb.ToString();
    }

    private void Installieren()
    {
      // Sources are checked before leaving the summary page, so an error keeps the user there with
      // the inputs intact.
      string quellenFehler = Installer.QuellenPruefen(_setupOrdner);
      if (quellenFehler != null) { Meldung(quellenFehler); return; }
      Gehe(5);
      _laeuft = true;
      // The close guard is attached only now; before installation starts, Abbrechen and the window
      // close button close freely.
      FormClosing += Schliessen;
      // The install runs on a pool thread; the Log and Fortschritt callbacks marshal themselves
      // onto the UI thread.
      System.Threading.Tasks.Task.Run(() =>
      {
        string meldung = null;
        try
        {
          new Installer(_o, _setupOrdner, Log, Fortschritt).Ausfuehren();
          _erfolg = true;
        }
        catch (System.Exception ex)
        {
          meldung = ex.Message;
          // The full exception goes to the log, while only its Message is kept for the finish
          // text.
          Log("FEHLER: " + ex.ToString());
        }
        // The completion runs on the UI thread through BeginInvoke, after the log lines the worker
        // posted earlier.
        BeginInvoke(new System.Action(() =>
        {
          _laeuft = false;
          _fertigText.Text = _erfolg
            ? "Die Installation wurde erfolgreich abgeschlossen.\n\n" +
              "Sie können NorbeVio#2 jetzt über die Verknüpfung auf dem Desktop oder im Startmenü starten."
            : "Die Installation konnte nicht abgeschlossen werden:\n\n" + meldung +
              "\n\nDas Protokoll finden Sie auf der vorherigen Seite und in der Datei Setup-Protokoll.log im Programmordner. " +
              "Bereits angelegte Teile bleiben erhalten; der Assistent kann nach der Fehlerbehebung erneut gestartet werden.";
          _fertigText.ForeColor = _erfolg ? System.Drawing.SystemColors.ControlText : System.Drawing.Color.Firebrick;
          // The start checkbox is hidden after a failure, and Weiter_Click also checks _erfolg
          // before starting anything.
          _starten.Visible = _erfolg;
          Gehe(6);
          // This must follow Gehe(6), because Gehe hides Back on the finish page.
          if (!_erfolg)
          {
            _zurueck.Visible = true;
            _zurueck.Text = "< Protokoll";
            // Removing before adding keeps at most one Gehe5 subscription; together with the
            // constructor's Gehe(_seite - 1), both handlers lead to page 5.
            _zurueck.Click -= Gehe5; _zurueck.Click += Gehe5;
          }
        }));
      });
    }

    private void Gehe5(object sender, System.EventArgs e) { Gehe(5); }

    private void Log(string text)
    {
      // Calls from the worker are reposted to the UI thread with the same text, so lines appear in
      // the order they were posted.
      if (InvokeRequired) { BeginInvoke(new System.Action<string>(Log), text); return; }
      _log.AppendText(text + System.Environment.NewLine);
    }

    private void Fortschritt(int prozent)
    {
      if (InvokeRequired) { BeginInvoke(new System.Action<int>(Fortschritt), prozent); return; }
      // A negative value switches back to the indeterminate marquee.
      if (prozent < 0) _fortschritt.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
      else
      {
        _fortschritt.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
        // Values above 100 are capped, so 150 shows as 100.
        _fortschritt.Value = System.Math.Min(100, prozent);
      }
    }

    private void Schliessen(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
      if (_laeuft)
      {
        System.Windows.Forms.MessageBox.Show(this,
          "Die Installation läuft noch. Bitte warten Sie, bis sie abgeschlossen ist.",
          "NorbeVio#2", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        // Cancelling keeps the window open while _laeuft is true; once the completion callback
        // clears it, closing proceeds normally.
        e.Cancel = true;
      }
    }
  }
}
