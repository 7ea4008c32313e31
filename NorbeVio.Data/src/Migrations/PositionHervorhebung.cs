/*
 * Adds five columns to the BelegPosition table: three bit flags (SchriftFett, SchriftKursiv,
 * SchriftUnterstrichen) and two optional strings (Schriftart, Schriftfarbe). Down drops the same
 * five columns. The target model in the designer already lists them with matching types.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorbeVio.Data.Migrations
{
    /// <inheritdoc />
    public partial class PositionHervorhebung : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is NOT NULL, so the default of false is what lets SQL Server add it to a
            // table that already has rows; each existing row gets 0.
            migrationBuilder.AddColumn<bool>(
                name: "SchriftFett",
                table: "BelegPosition",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "SchriftKursiv",
                table: "BelegPosition",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "SchriftUnterstrichen",
                table: "BelegPosition",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Nullable with no default, so existing rows keep NULL; the width of 60 matches the
            // model's HasMaxLength(60).
            migrationBuilder.AddColumn<string>(
                name: "Schriftart",
                table: "BelegPosition",
                type: "nvarchar(60)",
                maxLength: 60,
                nullable: true);

            // Non-Unicode varchar(7), as the model declares with IsUnicode(false); SQL Server
            // rejects writes longer than seven characters.
            migrationBuilder.AddColumn<string>(
                name: "Schriftfarbe",
                table: "BelegPosition",
                type: "varchar(7)",
                unicode: false,
                maxLength: 7,
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns discards their stored values, so running Down and then Up again
            // resets every row to false or NULL.
            migrationBuilder.DropColumn(
                name: "SchriftFett",
                table: "BelegPosition");

            migrationBuilder.DropColumn(
                name: "SchriftKursiv",
                table: "BelegPosition");

            migrationBuilder.DropColumn(
                name: "SchriftUnterstrichen",
                table: "BelegPosition");

            migrationBuilder.DropColumn(
                name: "Schriftart",
                table: "BelegPosition");

            migrationBuilder.DropColumn(
                name: "Schriftfarbe",
                table: "BelegPosition");
        }
    }
}
