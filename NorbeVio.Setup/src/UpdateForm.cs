/*
 * Window for updating an existing installation described by Bestand. The constructor builds the
 * layout and shows installed against new version; Starten handles every click on the main button
 * and serves the first run, a retry after failure and finishing after success. A run builds
 * InstallOptions with Aktualisieren set, executes Installer.Ausfuehren on a pool thread and brings
 * the result back through BeginInvoke, while Log and Fortschritt, handed to the installer, re-post
 * themselves to the UI thread. The flags _laeuft, _fertig and _erfolg are shared by the button
 * handler, the closing guard and the worker. NeuInstallation tells the caller that a full new
 * installation was chosen instead.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace NorbeVio.Setup
{
    /// <summary>Fenster des Update-Modus (bestehende Installation wird aktualisiert).</summary>
    public sealed class UpdateForm : Form
    {
        private readonly string _setupOrdner;
        private readonly Bestand _bestand;
        private readonly bool _test;
        /// <summary>
        /// _laeuft blocks closing while the worker runs and _fertig turns the main button into a
        /// finish button; _erfolg is written on the worker thread and read on the UI thread inside
        /// the posted delegate.
        /// </summary>
        private bool _laeuft, _fertig, _erfolg;
        /// <summary>
        /// Set only after the user confirms the dialog, and readable by the caller once the window
        /// has closed.
        /// </summary>
        public bool NeuInstallation { get; private set; }

        private readonly Label _info = new Label { AutoSize = false, Location = new Point(24, 84), Size = new Size(760, 132) };
        private readonly CheckBox _datenbank = new CheckBox { Text = "Datenbanken aktualisieren (Mandantenliste und alle Mandanten, vorher je eine Sicherung auf dem SQL Server)", Checked = true, AutoSize = true, Location = new Point(24, 222) };
        private readonly CheckBox _starten = new CheckBox { Text = "NorbeVio#2 danach starten", Checked = true, AutoSize = true, Location = new Point(24, 250) };
        private readonly TextBox _log = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Font = new Font("Consolas", 9f), Location = new Point(24, 284), Size = new Size(772, 228) };
        private readonly ProgressBar _fortschritt = new ProgressBar { Location = new Point(24, 522), Size = new Size(772, 18), Style = ProgressBarStyle.Continuous };
        private readonly Button _start = new Button { Text = "Aktualisieren", Width = 160, Height = 32 };
        private readonly Button _neu = new Button { Text = "Neu installieren ...", Width = 150, Height = 32 };
        private readonly Button _abbrechen = new Button { Text = "Abbrechen", Width = 140, Height = 32 };

        public UpdateForm(string setupOrdner, Bestand bestand, bool test)
        {
            _setupOrdner = setupOrdner;
            _bestand = bestand;
            _test = test;
            Text = "NorbeVio#2 - Update";
            Font = new Font("Segoe UI", 9.5f);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(820, 640);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            HandleCreated += delegate { Fensterfarbe.Setzen(this); };
            // If no icon can be extracted, the error is ignored and the default icon stays.
            try { Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch (Exception) { }

            var kopf = new Panel { Dock = DockStyle.Top, Height = 64, BackColor = Color.FromArgb(0, 150, 136) };
            kopf.Controls.Add(new Label { Text = "Aktualisierung", ForeColor = Color.White, Font = new Font("Segoe UI", 15f, FontStyle.Bold), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(20, 0, 0, 0) });

            var knoepfe = new Panel { Dock = DockStyle.Bottom, Height = 58 };
            // Buttons are placed from the right edge: Abbrechen 160 px from the right, Start 175
            // px left of it, Neu at the left margin.
            _abbrechen.Location = new Point(ClientSize.Width - 160, 13);
            _start.Location = new Point(_abbrechen.Left - 175, 13);
            _neu.Location = new Point(24, 13);
            knoepfe.Controls.AddRange(new Control[] { _neu, _start, _abbrechen });

            string versionNeu = Installer.Version;
            bool gleich = bestand.Version.ToString(3) == versionNeu;
            _info.Text =
                "Auf diesem Computer ist NorbeVio#2 bereits installiert.\n\n" +
                "Installierte Version:  " + bestand.Version.ToString(3) + "\n" +
                "Neue Version:  " + versionNeu + (gleich ? "   (gleicher Stand - das Programm wird neu eingespielt)" : "") + "\n\n" +
                "Programmordner:  " + bestand.Ordner + "      SQL Server:  " + bestand.Server + "\n" +
                "Einstellungen, Datenordner und alle Daten bleiben unverändert.";

            Controls.AddRange(new Control[] { _info, _datenbank, _starten, _log, _fortschritt, knoepfe, kopf });

            _start.Click += delegate { Starten(); };
            _abbrechen.Click += delegate { Close(); };
            _neu.Click += delegate
            {
                if (MessageBox.Show(this, "Mit einer Neuinstallation starten Sie den vollständigen Installationsassistenten (neue Datenbank, neue Einstellungen).\n\nNur wählen, wenn kein Update gewollt ist. Fortfahren?",
                        "NorbeVio#2", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    NeuInstallation = true;
                    Close();
                }
            };
            // Closing is refused while an update runs, whichever way the window is closed.
            FormClosing += delegate(object sender, FormClosingEventArgs e)
            {
                if (_laeuft)
                {
                    MessageBox.Show(this, "Das Update läuft noch. Bitte warten Sie, bis es abgeschlossen ist.", "NorbeVio#2", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    e.Cancel = true;
                }
            };
        }

        private void Starten()
        {
            // After a successful run the button only launches NorbeVio.exe from the installation
            // folder when requested and then closes; a launch error is just shown.
            if (_fertig)
            {
                if (_erfolg && _starten.Checked)
                {
                    try { Process.Start(new ProcessStartInfo(Path.Combine(_bestand.Ordner, "NorbeVio.exe")) { UseShellExecute = true, WorkingDirectory = _bestand.Ordner }); }
                    catch (Exception ex) { MessageBox.Show(this, ex.Message); }
                }
                Close();
                return;
            }

            // Sources are checked before anything changes; a non-null message aborts with a
            // warning and leaves the window ready for another try.
            string fehler = Installer.QuellenPruefen(_setupOrdner);
            if (fehler != null)
            {
                MessageBox.Show(this, fehler, "NorbeVio#2", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            var o = new InstallOptions
            {
                Aktualisieren = true,
                Test = _test,
                InstallDir = _bestand.Ordner,
                DatenbankAktualisieren = _datenbank.Checked
            };
            // Running instances in the installation folder must end first; if the user declines,
            // nothing starts, otherwise LaufendeBeenden asks the installer to end them.
            if (Installer.LaufendeInstanzen(_bestand.Ordner) > 0)
            {
                if (MessageBox.Show(this, "NorbeVio#2 läuft noch und muss für das Update beendet werden.\n\nNicht gespeicherte Eingaben gehen verloren. Programm jetzt beenden?",
                        "NorbeVio#2", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                    return;
                o.LaufendeBeenden = true;
            }

            _laeuft = true;
            // Disabling the buttons and the database checkbox prevents a second run or a close
            // during the update; _starten stays usable.
            _start.Enabled = _neu.Enabled = _datenbank.Enabled = _abbrechen.Enabled = false;
            Task.Run(delegate
            {
                string meldung = null;
                // _erfolg is set only if Ausfuehren returns without an exception; the full
                // exception text goes to the log, the short message to the info label.
                try { new Installer(o, _setupOrdner, Log, Fortschritt).Ausfuehren(); _erfolg = true; }
                catch (Exception ex) { meldung = ex.Message; Log("FEHLER: " + ex); }

                // The final state update is queued to the UI thread after any Log and Fortschritt
                // calls the worker posted earlier.
                BeginInvoke(new Action(delegate
                {
                    _laeuft = false;
                    _fertig = true;
                    _abbrechen.Enabled = true;
                    _abbrechen.Text = "Schließen";
                    _start.Enabled = true;
                    _start.Text = "Fertigstellen";
                    _starten.Visible = _erfolg;
                    _info.ForeColor = _erfolg ? Color.SeaGreen : Color.Firebrick;
                    _info.Text = _erfolg
                        ? "Das Update auf Version " + Installer.Version + " wurde erfolgreich abgeschlossen."
                        : "Das Update konnte nicht abgeschlossen werden:\n\n" + meldung + "\n\nAlles bis zum Fehler bleibt erhalten; nach der Fehlerbehebung kann das Update wiederholt werden.";
                    // On failure _fertig is reset, so the next click reruns the whole update with
                    // freshly built options and the current checkbox state.
                    if (!_erfolg) { _start.Text = "Wiederholen"; _fertig = false; _datenbank.Enabled = _neu.Enabled = true; }
                }));
            });
        }

        private void Log(string text)
        {
            // Called from the worker thread; posting itself to the UI thread keeps control access
            // on the owning thread and lines in call order.
            if (InvokeRequired) { BeginInvoke(new Action<string>(Log), text); return; }
            _log.AppendText(text + Environment.NewLine);
        }

        private void Fortschritt(int prozent)
        {
            if (InvokeRequired) { BeginInvoke(new Action<int>(Fortschritt), prozent); return; }
            // Values are clamped to 0..100 because ProgressBar.Value throws outside its range;
            // e.g. the installer's -1 shows as 0.
            _fortschritt.Value = Math.Max(0, Math.Min(100, prozent));
        }
    }
}
