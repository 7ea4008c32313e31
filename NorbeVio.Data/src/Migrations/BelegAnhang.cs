/*
 * Up adds two columns to Firma and creates the BelegAnhang table, whose rows hold a path of up to
 * 400 characters per attachment, each tied to one Beleg row. Down undoes both steps.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorbeVio.Data.Migrations
{
    /// <inheritdoc />
    public partial class BelegAnhang : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "AnhangPfad",
                table: "Firma",
                type: "nvarchar(260)",
                maxLength: 260,
                nullable: true);

            // The column is NOT NULL, so the default of false is what existing Firma rows receive
            // when the column is added.
            migrationBuilder.AddColumn<bool>(
                name: "BelegAnhaenge",
                table: "Firma",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.CreateTable(
                name: "BelegAnhang",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    BelegId = table.Column<int>(type: "int", nullable: false),
                    Pfad = table.Column<string>(type: "nvarchar(400)", maxLength: 400, nullable: false),
                    Bemerkung = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: true),
                    Hinzugefuegt = table.Column<DateTime>(type: "datetime2", nullable: false),
                    BenutzerNr = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_BelegAnhang", x => x.Id);
                    // With cascade, deleting a Beleg row deletes its BelegAnhang rows. BelegId is
                    // required, so every attachment row must point at an existing Beleg.
                    table.ForeignKey(
                        name: "FK_BelegAnhang_Beleg_BelegId",
                        column: x => x.BelegId,
                        principalTable: "Beleg",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This index covers the foreign key column, so finding or cascading all attachments of
            // one Beleg does not scan the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_BelegAnhang_BelegId",
                table: "BelegAnhang",
                column: "BelegId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // No foreign key links BelegAnhang and Firma, so dropping the table before the two
            // columns has no ordering constraint.
            migrationBuilder.DropTable(
                name: "BelegAnhang");

            migrationBuilder.DropColumn(
                name: "AnhangPfad",
                table: "Firma");

            migrationBuilder.DropColumn(
                name: "BelegAnhaenge",
                table: "Firma");
        }
    }
}
