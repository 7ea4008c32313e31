/*
 * Creates the first schema of this database. Up builds the Arbeitsplatz, Lizenz and Mandant
 * tables, then adds a unique index over Mandant's Server and Datenbank columns. Down drops the
 * three tables again. None of the tables references another, so the only order that matters is
 * that Mandant exists before its index is created. Dropping Mandant also removes that index, so
 * Down needs no separate DropIndex.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorbeVio.Data.Migrations.Mandanten
{
    /// <inheritdoc />
    public partial class Erstanlage : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The Guid key has no default value in the database, so every row must arrive with its
            // Id already set by the inserting code.
            migrationBuilder.CreateTable(
                name: "Arbeitsplatz",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Computer = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Benutzer = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Gestartet = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LetzteMeldung = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Arbeitsplatz", x => x.Id);
                });

            // Id is a plain int key without an identity annotation, so the inserting code chooses
            // its value. Schluessel and the EingetragenAm/EingetragenVon pair may stay null, while
            // TestBeginn, Testtage and LetzterStart must always be filled.
            migrationBuilder.CreateTable(
                name: "Lizenz",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false),
                    Installation = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Schluessel = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    TestBeginn = table.Column<DateTime>(type: "datetime2", nullable: false),
                    Testtage = table.Column<int>(type: "int", nullable: false),
                    LetzterStart = table.Column<DateTime>(type: "datetime2", nullable: false),
                    EingetragenAm = table.Column<DateTime>(type: "datetime2", nullable: true),
                    EingetragenVon = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Lizenz", x => x.Id);
                });

            // Nr is also an int key without identity, so the caller assigns each number and SQL
            // Server does not generate it.
            migrationBuilder.CreateTable(
                name: "Mandant",
                columns: table => new
                {
                    Nr = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Datenbank = table.Column<string>(type: "nvarchar(128)", maxLength: 128, nullable: false),
                    Server = table.Column<string>(type: "nvarchar(128)", maxLength: 128, nullable: true),
                    Aktiv = table.Column<bool>(type: "bit", nullable: false),
                    Notiz = table.Column<string>(type: "nvarchar(1000)", maxLength: 1000, nullable: true),
                    ImportQuelle = table.Column<string>(type: "nvarchar(260)", maxLength: 260, nullable: true),
                    ImportiertAm = table.Column<DateTime>(type: "datetime2", nullable: true),
                    AngelegtAm = table.Column<DateTime>(type: "datetime2", nullable: false),
                    AngelegtVon = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Mandant", x => x.Nr);
                });

            // The filter leaves rows with a null Server out of the index. Two rows (S1, A) and
            // (S1, A) are rejected as duplicates, while two rows (null, A) and (null, A) are both
            // accepted.
            migrationBuilder.CreateIndex(
                name: "IX_Mandant_Server_Datenbank",
                table: "Mandant",
                columns: new[] { "Server", "Datenbank" },
                unique: true,
                filter: "[Server] IS NOT NULL");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down undoes Up table by table; with no foreign keys between the tables, the order of
            // the drops is free.
            migrationBuilder.DropTable(
                name: "Arbeitsplatz");

            migrationBuilder.DropTable(
                name: "Lizenz");

            migrationBuilder.DropTable(
                name: "Mandant");
        }
    }
}
