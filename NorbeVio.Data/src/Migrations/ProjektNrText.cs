/*
 * Widens the Beleg table's ProjektNr column from a nullable int to nullable text of at most 40
 * characters, and Down turns it back into a nullable int.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorbeVio.Data.Migrations
{
    /// <inheritdoc />
    public partial class ProjektNrText : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The database converts existing integers to text, so 123 becomes '123', while NULL
            // stays NULL.
            migrationBuilder.AlterColumn<string>(
                name: "ProjektNr",
                table: "Beleg",
                type: "nvarchar(40)",
                maxLength: 40,
                nullable: true,
                oldClrType: typeof(int),
                oldType: "int",
                oldNullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Every stored value must be numeric text such as '123', or the conversion fails.
            migrationBuilder.AlterColumn<int>(
                name: "ProjektNr",
                table: "Beleg",
                type: "int",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "nvarchar(40)",
                oldMaxLength: 40,
                oldNullable: true);
        }
    }
}
