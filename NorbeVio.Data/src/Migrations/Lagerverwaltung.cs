/*
 * Up adds a stock-management switch and start date to Firma, a storage location to Artikel, and a
 * Lagerbewegung table of stock movements per article. The movement table gets an identity key, a
 * cascading foreign key to Artikel, and two indexes. Down reverses this by dropping the table
 * first and then the three columns.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorbeVio.Data.Migrations
{
    /// <inheritdoc />
    public partial class Lagerverwaltung : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of false fills existing Firma rows, so this non-nullable column can be
            // added to a table that already holds data.
            migrationBuilder.AddColumn<bool>(
                name: "Lagerverwaltung",
                table: "Firma",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<DateTime>(
                name: "LagerverwaltungAb",
                table: "Firma",
                type: "datetime2",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "Lagerort",
                table: "Artikel",
                type: "nvarchar(30)",
                maxLength: 30,
                nullable: true);

            // Menge and Bestand use decimal(12,3), so values up to 999,999,999.999 fit, with three
            // decimal places.
            migrationBuilder.CreateTable(
                name: "Lagerbewegung",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ArtNr = table.Column<string>(type: "nvarchar(25)", maxLength: 25, nullable: false),
                    Datum = table.Column<DateTime>(type: "datetime2", nullable: false),
                    Art = table.Column<string>(type: "char(1)", nullable: false),
                    Menge = table.Column<decimal>(type: "decimal(12,3)", precision: 12, scale: 3, nullable: false),
                    Bestand = table.Column<decimal>(type: "decimal(12,3)", precision: 12, scale: 3, nullable: false),
                    BelegId = table.Column<int>(type: "int", nullable: true),
                    Text = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true),
                    BenutzerNr = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Lagerbewegung", x => x.Id);
                    // Deleting an Artikel row also deletes all of its Lagerbewegung rows. An
                    // insert needs an ArtNr that already exists in Artikel.
                    table.ForeignKey(
                        name: "FK_Lagerbewegung_Artikel_ArtNr",
                        column: x => x.ArtNr,
                        principalTable: "Artikel",
                        principalColumn: "ArtNr",
                        onDelete: ReferentialAction.Cascade);
                });

            // The composite index leads with ArtNr, so it serves queries for one article filtered
            // or ordered by Datum.
            migrationBuilder.CreateIndex(
                name: "IX_Lagerbewegung_ArtNr_Datum",
                table: "Lagerbewegung",
                columns: new[] { "ArtNr", "Datum" });

            // BelegId is indexed but has no foreign key, so deleting a Beleg neither checks nor
            // removes these rows.
            migrationBuilder.CreateIndex(
                name: "IX_Lagerbewegung_BelegId",
                table: "Lagerbewegung",
                column: "BelegId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "Lagerbewegung");

            // Dropping the column discards its values. Running Up again restores false, not the
            // earlier settings.
            migrationBuilder.DropColumn(
                name: "Lagerverwaltung",
                table: "Firma");

            migrationBuilder.DropColumn(
                name: "LagerverwaltungAb",
                table: "Firma");

            migrationBuilder.DropColumn(
                name: "Lagerort",
                table: "Artikel");
        }
    }
}
