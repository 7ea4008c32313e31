using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorbeVio.Data.Migrations
{
    /// <summary>
    /// Freitextfeld "KundenAuftragsNr" an Beleg ergaenzt; die Spalte wird nur angelegt,
    /// wenn sie noch nicht existiert.
    /// </summary>
    public partial class KundenAuftragsNr : Migration
    {
        /// <summary>
        /// Adds the column only when COL_LENGTH reports it missing, so running this against a
        /// database that already has it does nothing instead of failing.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.Sql(
                "IF COL_LENGTH('Beleg', 'KundenAuftragsNr') IS NULL ALTER TABLE [Beleg] ADD [KundenAuftragsNr] nvarchar(40) NULL;");
        }

        /// <summary>
        /// Drops the column unconditionally; if it was already there before Up, rollback removes it
        /// and its data anyway.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(name: "KundenAuftragsNr", table: "Beleg");
        }
    }
}
