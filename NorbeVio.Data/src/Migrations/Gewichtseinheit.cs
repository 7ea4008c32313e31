/*
 * Adds a weight unit to document positions. Up adds a text column and a nullable unit number to
 * BelegPosition, indexes the number and links it to Mengeneinheit.Nr. Down removes these in
 * reverse order.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorbeVio.Data.Migrations
{
    /// <inheritdoc />
    public partial class Gewichtseinheit : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing position rows stay valid without a value.
            migrationBuilder.AddColumn<string>(
                name: "GewEinheitText",
                table: "BelegPosition",
                type: "nvarchar(10)",
                maxLength: 10,
                nullable: true);

            // Nullable, so a position may have no weight unit and existing rows need no backfill.
            migrationBuilder.AddColumn<int>(
                name: "GewichteinheitNr",
                table: "BelegPosition",
                type: "int",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_BelegPosition_GewichteinheitNr",
                table: "BelegPosition",
                column: "GewichteinheitNr");

            // Restrict blocks deleting a Mengeneinheit row while any position still uses it as
            // weight unit.
            migrationBuilder.AddForeignKey(
                name: "FK_BelegPosition_Mengeneinheit_GewichteinheitNr",
                table: "BelegPosition",
                column: "GewichteinheitNr",
                principalTable: "Mengeneinheit",
                principalColumn: "Nr",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key is dropped first, because the index and column it relies on cannot
            // go while it exists.
            migrationBuilder.DropForeignKey(
                name: "FK_BelegPosition_Mengeneinheit_GewichteinheitNr",
                table: "BelegPosition");

            migrationBuilder.DropIndex(
                name: "IX_BelegPosition_GewichteinheitNr",
                table: "BelegPosition");

            migrationBuilder.DropColumn(
                name: "GewEinheitText",
                table: "BelegPosition");

            migrationBuilder.DropColumn(
                name: "GewichteinheitNr",
                table: "BelegPosition");
        }
    }
}
