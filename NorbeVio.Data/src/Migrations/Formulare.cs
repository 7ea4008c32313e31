/*
 * Creates three standalone SQL Server tables, each with an identity key that starts at 1 and steps
 * by 1, and a unique index on each; Down drops the tables again. FormularZuordnung names its
 * Formular only through a 60-character column as wide as Formular.Name, and no foreign key exists,
 * so the database does not check that the named Formular exists.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorbeVio.Data.Migrations
{
    /// <inheritdoc />
    public partial class Formulare : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Frx is required and Frt may be null, and both store whole byte arrays in
            // varbinary(max). ImportiertAm is non-null, so every insert must supply a date.
            migrationBuilder.CreateTable(
                name: "Formular",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: false),
                    Bezeichnung = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true),
                    Frx = table.Column<byte[]>(type: "varbinary(max)", nullable: false),
                    Frt = table.Column<byte[]>(type: "varbinary(max)", nullable: true),
                    Herkunft = table.Column<string>(type: "nvarchar(260)", maxLength: 260, nullable: true),
                    ImportiertAm = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Formular", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "FormularBild",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(260)", maxLength: 260, nullable: false),
                    Daten = table.Column<byte[]>(type: "varbinary(max)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FormularBild", x => x.Id);
                });

            // Reihenfolge and Exemplare are tinyint, which limits them to 0 through 255. Belegart
            // holds at most three non-Unicode characters.
            migrationBuilder.CreateTable(
                name: "FormularZuordnung",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Belegart = table.Column<string>(type: "varchar(3)", nullable: false),
                    AdrNr = table.Column<int>(type: "int", nullable: true),
                    Reihenfolge = table.Column<byte>(type: "tinyint", nullable: false),
                    Formular = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: false),
                    Exemplare = table.Column<byte>(type: "tinyint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FormularZuordnung", x => x.Id);
                });

            // Name is unique within each table, so importing a second Formular under an existing
            // Name fails with a key violation rather than adding a row.
            migrationBuilder.CreateIndex(
                name: "IX_Formular_Name",
                table: "Formular",
                column: "Name",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_FormularBild_Name",
                table: "FormularBild",
                column: "Name",
                unique: true);

            // The filter leaves rows with a null AdrNr out of the index, so uniqueness applies
            // only when AdrNr is set. Two rows ("RE", 5, 1) collide, but two rows ("RE", null, 1)
            // are both accepted.
            migrationBuilder.CreateIndex(
                name: "IX_FormularZuordnung_Belegart_AdrNr_Reihenfolge",
                table: "FormularZuordnung",
                columns: new[] { "Belegart", "AdrNr", "Reihenfolge" },
                unique: true,
                filter: "[AdrNr] IS NOT NULL");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // No foreign keys link the three tables, so the drop order does not matter, and each
            // index goes with its table.
            migrationBuilder.DropTable(
                name: "Formular");

            migrationBuilder.DropTable(
                name: "FormularBild");

            migrationBuilder.DropTable(
                name: "FormularZuordnung");
        }
    }
}
