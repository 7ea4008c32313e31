/*
 * An EF Core migration that adds two non-nullable bit columns to the Firma table and drops them
 * again on rollback.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace NorbeVio.Data.Migrations
{
    /// <inheritdoc />
    public partial class PositionenZusatzspalten : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing Firma rows receive false, because a non-nullable column can only be added
            // to a filled table with a default value.
            migrationBuilder.AddColumn<bool>(
                name: "PositionenMitBuchdatum",
                table: "Firma",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "PositionenMitGewicht",
                table: "Firma",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping discards any stored values; reapplying Up brings the columns back only as
            // false.
            migrationBuilder.DropColumn(
                name: "PositionenMitBuchdatum",
                table: "Firma");

            migrationBuilder.DropColumn(
                name: "PositionenMitGewicht",
                table: "Firma");
        }
    }
}
