/*
 * Creates the Banken table of bank entries keyed by a number, with optional postal code, town, BIC
 * and BLZ and lookup indexes on BIC and BLZ; Down drops the table again.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace NorbeVio.Data.Migrations
{
    /// <inheritdoc />
    public partial class Banken : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only Name is required; Nr has no identity setting, so each insert must supply its
            // own number.
            migrationBuilder.CreateTable(
                name: "Banken",
                columns: table => new
                {
                    Nr = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: false),
                    Plz = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true),
                    Ort = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: true),
                    Bic = table.Column<string>(type: "nvarchar(11)", maxLength: 11, nullable: true),
                    Blz = table.Column<string>(type: "nvarchar(8)", maxLength: 8, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Banken", x => x.Nr);
                });

            // Both indexes are non-unique, so several rows may share a BIC or BLZ, and nulls are
            // allowed.
            migrationBuilder.CreateIndex(
                name: "IX_Banken_Bic",
                table: "Banken",
                column: "Bic");

            migrationBuilder.CreateIndex(
                name: "IX_Banken_Blz",
                table: "Banken",
                column: "Blz");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also drops both indexes, so no separate DropIndex calls are
            // needed.
            migrationBuilder.DropTable(
                name: "Banken");
        }
    }
}
