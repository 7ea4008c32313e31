/*
 * Adds a non-null bit column IstRechnungskorrektur to the Beleg table, and Down removes it again.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorbeVio.Data.Migrations
{
    /// <inheritdoc />
    public partial class Rechnungskorrektur : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so every existing row gets false.
            migrationBuilder.AddColumn<bool>(
                name: "IstRechnungskorrektur",
                table: "Beleg",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards the stored flags, and a later Up brings them back only
            // as false.
            migrationBuilder.DropColumn(
                name: "IstRechnungskorrektur",
                table: "Beleg");
        }
    }
}
