using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorbeVio.Data.Migrations
{
    public partial class Erstanlage : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // SQL Server refuses to drop a table while a foreign key from another table still
            // points at it, so tables that reference others are dropped first and the referenced
            // ones later. Moving a drop earlier can make the rollback fail partway.
            migrationBuilder.DropTable(
                name: "Ansprechpartner");

            migrationBuilder.DropTable(
                name: "ArtikelPreis");

            migrationBuilder.DropTable(
                name: "ArtikelSet");

            migrationBuilder.DropTable(
                name: "Belegart");

            migrationBuilder.DropTable(
                name: "BelegPosition");

            migrationBuilder.DropTable(
                name: "BelegSteuer");

            migrationBuilder.DropTable(
                name: "BelegVerknuepfung");

            migrationBuilder.DropTable(
                name: "BelegZahlung");

            migrationBuilder.DropTable(
                name: "Benutzer");

            migrationBuilder.DropTable(
                name: "Firma");

            migrationBuilder.DropTable(
                name: "FirmaBank");

            migrationBuilder.DropTable(
                name: "Nummernkreis");

            // Artikel is dropped only after ArtikelPreis and ArtikelSet are gone.
            migrationBuilder.DropTable(
                name: "Artikel");

            // Beleg is dropped only after its position, tax, link and payment tables are gone.
            migrationBuilder.DropTable(
                name: "Beleg");

            migrationBuilder.DropTable(
                name: "Mengeneinheit");

            migrationBuilder.DropTable(
                name: "Warengruppe");

            migrationBuilder.DropTable(
                name: "Lieferadresse");

            // Adresse is dropped only after Lieferadresse and Ansprechpartner are gone.
            migrationBuilder.DropTable(
                name: "Adresse");

            migrationBuilder.DropTable(
                name: "Adressgruppe");

            migrationBuilder.DropTable(
                name: "Makler");

            migrationBuilder.DropTable(
                name: "Versandart");

            migrationBuilder.DropTable(
                name: "Waehrung");

            migrationBuilder.DropTable(
                name: "Zahlungskondition");

            migrationBuilder.DropTable(
                name: "Steuerschluessel");
        }
    }
}
