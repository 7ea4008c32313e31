/*
 * Creates the Lieferbedingung lookup table, with an integer key Nr and a required Bezeichnung of
 * up to 50 characters, and seeds it with six fixed rows. Down drops the table, and the seeded rows
 * go with it.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorbeVio.Data.Migrations
{
    /// <inheritdoc />
    public partial class Lieferbedingungen : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nr is not an identity column, so every insert must supply its own key, as the seeded
            // rows do.
            migrationBuilder.CreateTable(
                name: "Lieferbedingung",
                columns: table => new
                {
                    Nr = table.Column<int>(type: "int", nullable: false),
                    Bezeichnung = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Lieferbedingung", x => x.Nr);
                });

            // This must run after CreateTable. The rows mirror the HasData seed in the target
            // model, so keep both in step.
            migrationBuilder.InsertData(
                table: "Lieferbedingung",
                columns: new[] { "Nr", "Bezeichnung" },
                values: new object[,]
                {
                    { 1, "frei Baustelle" },
                    { 2, "frei Haus" },
                    { 3, "ab Werk" },
                    { 4, "ab Lager" },
                    { 5, "unfrei" },
                    { 6, "Abholung durch Kunden" }
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "Lieferbedingung");
        }
    }
}
