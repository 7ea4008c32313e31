/*
 * Adds three columns with EF Core: a nullable nvarchar(500) AgbPfad on Firma and a non-null
 * tinyint AgbVersand on both Beleg and Adresse. Down drops those same three columns again.
 */
#pragma warning disable CA1861 // Avoid constant arrays as arguments

using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorbeVio.Data.Migrations
{
    /// <inheritdoc />
    public partial class Agb : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "AgbPfad",
                table: "Firma",
                type: "nvarchar(500)",
                maxLength: 500,
                nullable: true);

            // The column is non-nullable, so existing rows need a value when it is added; each
            // gets 0 through defaultValue.
            migrationBuilder.AddColumn<byte>(
                name: "AgbVersand",
                table: "Beleg",
                type: "tinyint",
                nullable: false,
                defaultValue: (byte)0);

            migrationBuilder.AddColumn<byte>(
                name: "AgbVersand",
                table: "Adresse",
                type: "tinyint",
                nullable: false,
                defaultValue: (byte)0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping discards the stored values, so running Up again leaves AgbPfad null and
            // AgbVersand 0.
            migrationBuilder.DropColumn(
                name: "AgbPfad",
                table: "Firma");

            migrationBuilder.DropColumn(
                name: "AgbVersand",
                table: "Beleg");

            migrationBuilder.DropColumn(
                name: "AgbVersand",
                table: "Adresse");
        }
    }
}
