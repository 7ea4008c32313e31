using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace NorbeVio.Setup
{
    /// <summary>Eine vorhandene Installation: Programmordner, Version und SQL Server aus der appsettings.json.</summary>
    public sealed class Bestand
    {
        public string Ordner { get; private set; }
        public Version Version { get; private set; }
        /// <summary>Server der Verbindung „Zentrale“; null, wenn sie nicht lesbar ist.</summary>
        public string Server { get; private set; }

        /// <summary>Installation im Ordner, oder null, wenn dort kein NorbeVio.exe liegt.</summary>
        public static Bestand Ermitteln(string ordner)
        {
            if (string.IsNullOrWhiteSpace(ordner)) return null;
            string exe = Path.Combine(ordner, Installer.AnwendungExe);
            if (!File.Exists(exe)) return null;
            // dreistellig wie Installer.Version, damit der Vergleich alt > neu bei gleichem Stand nicht anschlägt
            var v = VersionVon(ordner, exe);
            return new Bestand { Ordner = ordner, Version = new Version(v.Major, v.Minor, Math.Max(0, v.Build)), Server = ServerVon(ordner) };
        }

        private static Version VersionVon(string ordner, string exe)
        {
            // Das Programm zeigt die Version seiner Assembly (NorbeVio.dll neben dem Startprogramm)
            string dll = Path.Combine(ordner, Path.ChangeExtension(Installer.AnwendungExe, ".dll"));
            try
            {
                if (File.Exists(dll)) return AssemblyName.GetAssemblyName(dll).Version;
            }
            catch (Exception) { }
            try
            {
                var v = FileVersionInfo.GetVersionInfo(exe);
                return new Version(v.FileMajorPart, v.FileMinorPart, v.FileBuildPart, v.FilePrivatePart);
            }
            catch (Exception)
            {
                return new Version(0, 0, 0, 0);
            }
        }

        private static string ServerVon(string ordner)
        {
            try
            {
                string json = File.ReadAllText(Path.Combine(ordner, "appsettings.json"));
                var m = Regex.Match(json, "\"Zentrale\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"");
                if (!m.Success) return null;
                string verbindung = Regex.Unescape(m.Groups[1].Value);
                string server = new SqlConnectionStringBuilder(verbindung).DataSource;
                return string.IsNullOrWhiteSpace(server) ? null : server;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
