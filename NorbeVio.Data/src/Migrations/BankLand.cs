/*
 * Rewrites the Banken table so that a bank code is qualified by a two-letter country: Up widens
 * Blz, adds a Land column and indexes both together, and Down undoes these steps in reverse order.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorbeVio.Data.Migrations
{
    /// <inheritdoc />
    public partial class BankLand : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQL Server will not alter a column that an index still covers, so the old Blz index
            // goes first.
            migrationBuilder.DropIndex(
                name: "IX_Banken_Blz",
                table: "Banken");

            migrationBuilder.AlterColumn<string>(
                name: "Blz",
                table: "Banken",
                type: "nvarchar(10)",
                maxLength: 10,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "nvarchar(8)",
                oldMaxLength: 8,
                oldNullable: true);

            // Because the column is non-null, existing rows are filled with "DE" as they gain it.
            migrationBuilder.AddColumn<string>(
                name: "Land",
                table: "Banken",
                type: "varchar(2)",
                unicode: false,
                maxLength: 2,
                nullable: false,
                defaultValue: "DE");

            migrationBuilder.CreateIndex(
                name: "IX_Banken_Land_Blz",
                table: "Banken",
                columns: new[] { "Land", "Blz" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The composite index covers both Land and Blz, so it must be dropped before either
            // column changes.
            migrationBuilder.DropIndex(
                name: "IX_Banken_Land_Blz",
                table: "Banken");

            migrationBuilder.DropColumn(
                name: "Land",
                table: "Banken");

            // Any Blz value longer than 8 characters must be shortened first, since SQL Server
            // rejects narrowing that would truncate data.
            migrationBuilder.AlterColumn<string>(
                name: "Blz",
                table: "Banken",
                type: "nvarchar(8)",
                maxLength: 8,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "nvarchar(10)",
                oldMaxLength: 10,
                oldNullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_Banken_Blz",
                table: "Banken",
                column: "Blz");
        }
    }
}
