// VORLÄUFIG: wird durch den SQLite-Ersatz aus stubs/ ersetzt.
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using NorbeVio.Data;

namespace NorbeVio.Tests.Mandanten;

internal static class TestDatenbank
{
    public static FakturaDbContext Faktura()
    {
        var cn = new SqliteConnection("Data Source=:memory:");
        cn.Open();
        var db = new FakturaDbContext(new DbContextOptionsBuilder<FakturaDbContext>().UseSqlite(cn)
            .ConfigureWarnings(w => w.Ignore(RelationalEventId.PendingModelChangesWarning)).Options);
        var skript = Regex.Replace(db.Database.GenerateCreateScript(), "\"RowVer\" BLOB NOT NULL", "\"RowVer\" BLOB NOT NULL DEFAULT (randomblob(8))");
        db.Database.ExecuteSqlRaw(skript);
        return db;
    }
}
