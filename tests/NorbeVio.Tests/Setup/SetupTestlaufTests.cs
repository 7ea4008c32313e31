/*
 * Runs the built Setup.exe under Mono inside xvfb-run as a silent test install into a temporary
 * folder. It then checks the installed files, the data folders, the connection string written to
 * appsettings.json and the setup log. Gebaut locates the build outputs by walking up from the
 * test's base directory. Everything lives under one temporary directory that is deleted in
 * finally.
 */
using System.Diagnostics;
using System.Reflection;

namespace NorbeVio.Tests.Setup;

/// <summary>
/// Setup.exe (net48) läuft unter Mono: Testlauf-Installation ohne Datenbankschritt in einen
/// Ordner, den der Test anlegt. Setup.exe und NorbeVio.dll baut der Test-Build mit (ProjectReference ohne
/// Assembly-Verweis) nach NorbeVio.Setup/bin/&lt;Konfiguration&gt;/net48/Setup.exe bzw. NorbeVio.App/bin/….
/// </summary>
public class SetupTestlaufTests
{
    /// <summary>
    /// Walks up from AppContext.BaseDirectory until a folder contains the project folder teil. From
    /// that folder's Debug and Release outputs it takes the file written most recently, and fails
    /// with a build hint if neither exists.
    /// </summary>
    private static string Gebaut(string teil, string tfm, string datei)
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, teil)))
            dir = dir.Parent;
        Assert.NotNull(dir);
        var exe = new[] { "Debug", "Release" }
            .Select(k => new FileInfo(Path.Combine(dir!.FullName, teil, "bin", k, tfm, datei)))
            .Where(f => f.Exists).OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault();
        Assert.True(exe != null, datei + " fehlt: zuerst dotnet build " + teil);
        return exe!.FullName;
    }

    [Fact]
    public async Task Testlauf_installiert_Programm_Datenordner_Einstellungen_und_Protokoll()
    {
        var basis = Directory.CreateTempSubdirectory("norbevio-setup-").FullName;
        try
        {
            // Setup-Ordner wie ihn Layout.sh anlegt (Inhalte hier nur Platzhalter)
            var setup = Path.Combine(basis, "setup");
            Directory.CreateDirectory(Path.Combine(setup, "Programm", "de"));
            Directory.CreateDirectory(Path.Combine(setup, "Sql"));
            // The path is kept for the version comparison after the install.
            var setupExe = Gebaut("NorbeVio.Setup", "net48", "Setup.exe");
            File.Copy(setupExe, Path.Combine(setup, "Setup.exe"));
            File.Copy(Gebaut("NorbeVio.App", "net10.0-windows10.0.19041.0", "NorbeVio.dll"), Path.Combine(setup, "Programm", "NorbeVio.dll"));
            // Placeholder contents let the test recognise the copied files after installation.
            File.WriteAllText(Path.Combine(setup, "Programm", "NorbeVio.exe"), "Programm");
            File.WriteAllText(Path.Combine(setup, "Programm", "de", "NorbeVio.resources.dll"), "Ressourcen");
            File.WriteAllText(Path.Combine(setup, "Programm", "appsettings.json"), "{ \"Zentrale\": \"\" }");
            File.WriteAllText(Path.Combine(setup, "Sql", "Mandantenliste.sql"), "-- nicht benutzt");
            File.WriteAllText(Path.Combine(setup, "Sql", "Mandant.sql"), "-- nicht benutzt");
            var inst = Path.Combine(basis, "inst");
            var daten = Path.Combine(basis, "daten");

            // Redirecting both streams requires UseShellExecute = false.
            var psi = new ProcessStartInfo("xvfb-run")
            {
                RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
            };
            // ArgumentList passes each argument unquoted and whole, so paths with spaces survive.
            // /server=localhost,1 reappears in the expected connection string.
            foreach (var a in new[] { "-a", "mono", Path.Combine(setup, "Setup.exe"), "/test", "/silent",
                                      "/dir=" + inst, "/datadir=" + daten, "/server=localhost,1", "/nodb", "/noshortcuts" })
                psi.ArgumentList.Add(a);
            using var p = Process.Start(psi)!;
            // Both streams are read before waiting, so a full pipe buffer cannot stall the
            // process.
            var aus = p.StandardOutput.ReadToEndAsync();
            var fehler = p.StandardError.ReadToEndAsync();
            // Gives up after 120 s instead of hanging the test run.
            Assert.True(p.WaitForExit(120_000), "Setup.exe endet nicht");
            Assert.True(p.ExitCode == 0, "Exit " + p.ExitCode + ": " + await aus + await fehler);

            Assert.Equal("Programm", File.ReadAllText(Path.Combine(inst, "NorbeVio.exe")));
            Assert.True(File.Exists(Path.Combine(inst, "de", "NorbeVio.resources.dll")));
            // The installed NorbeVio.dll must carry the same assembly version as Setup.exe.
            Assert.Equal(AssemblyName.GetAssemblyName(setupExe).Version, AssemblyName.GetAssemblyName(Path.Combine(inst, "NorbeVio.dll")).Version);
            Assert.True(Directory.Exists(Path.Combine(daten, "PDF")));
            Assert.True(Directory.Exists(Path.Combine(daten, "E-Rechnung")));
            // The server from /server and integrated security form the Zentrale connection string,
            // replacing the empty placeholder.
            Assert.Contains("\"Zentrale\": \"Server=localhost,1;Database=NorbeVio-Mandanten;Trusted_Connection=True",
                            File.ReadAllText(Path.Combine(inst, "appsettings.json")));
            var log = File.ReadAllText(Path.Combine(inst, "Setup-Protokoll.log"));
            Assert.Contains("TESTLAUF", log);
            Assert.Contains("Datenbanken werden nicht eingerichtet", log);
            Assert.Contains("Installation abgeschlossen.", log);
        }
        finally
        {
            // Recursive delete removes setup, installation and data folders even when an assertion
            // failed.
            Directory.Delete(basis, true);
        }
    }
}
