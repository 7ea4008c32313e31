/*
 * Adds a required boolean column EkInArtikellisten to the Firma table and drops it again when the
 * migration is rolled back.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorbeVio.Data.Migrations;

/// <inheritdoc />
public partial class FirmaEkInArtikellisten : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Because the column is not nullable, rows already in Firma are filled with the default
        // true.
        migrationBuilder.AddColumn<bool>(
            name: "EkInArtikellisten",
            table: "Firma",
            type: "bit",
            nullable: false,
            defaultValue: true);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Rolling back discards the stored values, and re-applying Up sets every row to true
        // again.
        migrationBuilder.DropColumn(
            name: "EkInArtikellisten",
            table: "Firma");
    }
}
