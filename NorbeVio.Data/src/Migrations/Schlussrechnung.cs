/*
 * Adds three columns to the Beleg table and creates BelegAbschlagAbzug, a table whose rows each
 * tie one Beleg (BelegId) to another Beleg it deducts (AbschlagBelegId), with that row's own
 * number, date and Netto/MwSt/Brutto amounts. Up adds the columns first, then creates the table
 * with its two foreign keys back to Beleg, and then one index per foreign key column. Down undoes
 * this by dropping the table and then the three columns. BuildTargetModel describes every entity,
 * key, index, relationship and seed row as they stand once Up has run, so EF Core can compare the
 * next model change against this state. The DbContext and Migration attributes bind the class to
 * FakturaDbContext and give the identifier that EF Core records in its migrations history table
 * after Up succeeds.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace NorbeVio.Data.Migrations
{
    /// <summary>
    /// Belegkonzept Schlussrechnung.
    ///
    /// Neu auf <c>Beleg</c>: <c>IstSchlussrechnung</c> (bool), <c>AbschlagNr</c>
    /// und <c>AbschlaegeBrutto</c>.
    ///
    /// Neue Tabelle <c>BelegAbschlagAbzug</c> legt fest, welcher Beleg
    /// welchen Abschlagsbeleg abgezogen hat.
    /// </summary>
    [DbContext(typeof(FakturaDbContext))]
    [Migration("20261007140947_Schlussrechnung")]
    public class Schlussrechnung : Migration
    {
        /// <summary>
        /// Up assumes the Beleg table already exists and may already hold rows. Each new
        /// non-nullable column therefore carries a default, so the ALTER TABLE can fill existing
        /// rows instead of failing on NULL. The order is column additions, table creation, then
        /// indexes; the indexes need the table to exist, and the columns do not depend on the
        /// table.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Non-nullable with defaultValue 0m, so every Beleg present when Up runs gets 0.00
            // here; for example a row with SummeBrutto 1190.00 reads AbschlaegeBrutto 0.00
            // afterwards. decimal(12,2) keeps 10 digits before the point and 2 after, so the
            // largest magnitude it can hold is 9,999,999,999.99.
            migrationBuilder.AddColumn<decimal>(name: "AbschlaegeBrutto", table: "Beleg", type: "decimal(12,2)", precision: 12, scale: 2, nullable: false, defaultValue: 0m);
            // Nullable and without a default, so existing Beleg rows get NULL here rather than 0.
            // Code reading this column has to treat NULL as a separate case from any number.
            migrationBuilder.AddColumn<int>(name: "AbschlagNr", table: "Beleg", type: "int", nullable: true);
            // The bit column defaults to false, so IstSchlussrechnung is 0 on every Beleg that
            // existed before Up; no existing row becomes flagged through this migration.
            migrationBuilder.AddColumn<bool>(name: "IstSchlussrechnung", table: "Beleg", type: "bit", nullable: false, defaultValue: false);

            // Each row records one deduction: BelegId is the Beleg that makes the deduction and
            // AbschlagBelegId is the Beleg being deducted. Number, date and the three amounts are
            // stored on the row itself, so they are read from here and not joined from the
            // referenced Beleg. Id uses SQL Server identity "1, 1", so the first insert receives
            // 1, the next 2, and so on. Belegdatum is a date column, so any time part of the
            // DateTime is not kept.
            migrationBuilder.CreateTable(
                name: "BelegAbschlagAbzug",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false).Annotation("SqlServer:Identity", "1, 1"),
                    AbschlagBelegId = table.Column<int>(type: "int", nullable: false),
                    BelegId = table.Column<int>(type: "int", nullable: false),
                    AbschlagNr = table.Column<int>(type: "int", nullable: true),
                    BelegNr = table.Column<int>(type: "int", nullable: false),
                    Belegdatum = table.Column<DateTime>(type: "date", nullable: false),
                    Netto = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: false),
                    MwSt = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: false),
                    Brutto = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is only the identity Id, so the table does not stop the same
                    // BelegId/AbschlagBelegId pair from being inserted twice; two rows with Beleg
                    // 10 and Abschlag 4 are both accepted.
                    table.PrimaryKey("PK_BelegAbschlagAbzug", x => x.Id);
                    // Restrict on AbschlagBelegId means a Beleg cannot be deleted while any
                    // deduction row still names it as the deducted Beleg; the DELETE fails until
                    // those rows are gone. Both foreign keys here point at Beleg, and SQL Server
                    // rejects a table that gets two cascade paths from the same parent, so this
                    // one has to stay non-cascading while the BelegId key cascades.
                    table.ForeignKey(
                        name: "FK_BelegAbschlagAbzug_Beleg_AbschlagBelegId",
                        column: x => x.AbschlagBelegId,
                        principalTable: "Beleg",
                        principalColumn: "Id",
                        onDelete: Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Restrict);
                    // Cascade on BelegId means deleting the deducting Beleg removes all of its
                    // deduction rows in the same statement. Example: Beleg 10 with two rows naming
                    // Belege 4 and 7 is deleted, both rows vanish, and Belege 4 and 7 become
                    // deletable again if nothing else references them.
                    table.ForeignKey(
                        name: "FK_BelegAbschlagAbzug_Beleg_BelegId",
                        column: x => x.BelegId,
                        principalTable: "Beleg",
                        principalColumn: "Id",
                        onDelete: Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Cascade);
                });

            // Index on AbschlagBelegId lets SQL Server find referencing rows without a table scan
            // when it checks the Restrict rule during a Beleg delete, and when looking up which
            // Belege deducted a given Beleg.
            migrationBuilder.CreateIndex(
                name: "IX_BelegAbschlagAbzug_AbschlagBelegId",
                table: "BelegAbschlagAbzug",
                column: "AbschlagBelegId");

            // Index on BelegId serves the cascade delete from Beleg and loading all deductions of
            // one Beleg.
            migrationBuilder.CreateIndex(
                name: "IX_BelegAbschlagAbzug_BelegId",
                table: "BelegAbschlagAbzug",
                column: "BelegId");
        }

        /// <summary>
        /// Down reverses Up; running it discards every BelegAbschlagAbzug row and all values stored
        /// in the three Beleg columns, and none of them can be restored by running Up again.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table first also removes its primary key, both foreign keys to Beleg
            // and both indexes, so no separate drop calls are needed for them.
            migrationBuilder.DropTable(name: "BelegAbschlagAbzug");
            // The three column drops have no dependencies on one another, so their order among
            // themselves does not matter; they only need to run after nothing else references
            // them.
            migrationBuilder.DropColumn(name: "AbschlaegeBrutto", table: "Beleg");
            migrationBuilder.DropColumn(name: "AbschlagNr", table: "Beleg");
            migrationBuilder.DropColumn(name: "IstSchlussrechnung", table: "Beleg");
        }

        /// <summary>
        /// Describes the full model after Up, using entity names as strings, so renaming or
        /// changing the entity classes does not alter this description. Properties without
        /// ValueGeneratedOnAdd on an int key, such as Adresse.AdrNr, are not identity columns, and
        /// the application has to supply those key values itself.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // MaxIdentifierLength 128 matches the SQL Server identifier limit; EF Core shortens
            // longer names it builds for keys, indexes and constraints to fit that length.
            modelBuilder
                .HasAnnotation("ProductVersion", "10.0.12")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Sets identity seed 1 and increment 1 as the model default; the per-property
            // UseIdentityColumn calls below pick up these values.
            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder, 1L, 1);

            // Adresse is keyed by AdrNr with no value generation, so inserting two rows with the
            // same AdrNr fails on the primary key rather than receiving a new number.
            modelBuilder.Entity("NorbeVio.Domain.Adresse", b =>
            {
                b.Property<int>("AdrNr")
                    .HasColumnType("int");

                b.Property<string>("AHausId")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                // char(1) is fixed length and required, so exactly one character is stored per row
                // and NULL is rejected by the database.
                b.Property<string>("AdressTyp")
                    .IsRequired()
                    .HasColumnType("char(1)");

                // Nullable foreign key to Adressgruppe; NULL means no group, and a non-NULL value
                // must exist in Adressgruppe because of the Restrict relationship configured
                // further down.
                b.Property<int?>("AdressgruppeNr")
                    .HasColumnType("int");

                b.Property<string>("Anrede")
                    .HasMaxLength(50)
                    .HasColumnType("nvarchar(50)");

                b.Property<string>("Ansprechpartner")
                    .HasMaxLength(50)
                    .HasColumnType("nvarchar(50)");

                b.Property<string>("BIC")
                    .HasMaxLength(11)
                    .HasColumnType("nvarchar(11)");

                // smallint maps to short, so BankNr holds values from -32768 to 32767.
                b.Property<short?>("BankNr")
                    .HasColumnType("smallint");

                b.Property<string>("Bankname")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                // HasMaxLength(int.MaxValue) together with nvarchar(max) marks the column as
                // unbounded text rather than a fixed limit.
                b.Property<string>("Bemerkung")
                    .HasMaxLength(int.MaxValue)
                    .HasColumnType("nvarchar(max)");

                b.Property<string>("Branche")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Branche1")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Briefanrede")
                    .HasMaxLength(50)
                    .HasColumnType("nvarchar(50)");

                b.Property<string>("Email")
                    .HasMaxLength(100)
                    .HasColumnType("nvarchar(100)");

                b.Property<string>("EmailRechnung")
                    .HasMaxLength(100)
                    .HasColumnType("nvarchar(100)");

                // Non-nullable bit, so the column always holds 0 or 1 and reads back as false or
                // true.
                b.Property<bool>("Entgeltminderung")
                    .HasColumnType("bit");

                b.Property<DateTime?>("ErstelltAm")
                    .HasColumnType("datetime2");

                b.Property<int?>("ErstelltVon")
                    .HasColumnType("int");

                b.Property<int?>("FibuKonto")
                    .HasColumnType("int");

                b.Property<string>("GLN")
                    .HasMaxLength(15)
                    .HasColumnType("nvarchar(15)");

                b.Property<DateTime?>("GeaendertAm")
                    .HasColumnType("datetime2");

                b.Property<int?>("GeaendertVon")
                    .HasColumnType("int");

                b.Property<bool>("Gesperrt")
                    .HasColumnType("bit");

                b.Property<string>("IBAN")
                    .HasMaxLength(34)
                    .HasColumnType("nvarchar(34)");

                b.Property<string>("ILN")
                    .HasMaxLength(15)
                    .HasColumnType("nvarchar(15)");

                b.Property<int?>("Kilometer")
                    .HasColumnType("int");

                // decimal(12,2) allows up to 9,999,999,999.99; NULL is a separate state from a
                // limit of 0.00.
                b.Property<decimal?>("Kreditlimit")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<string>("Kurzname")
                    .IsRequired()
                    .HasMaxLength(20)
                    .HasColumnType("nvarchar(20)");

                b.Property<string>("Land")
                    .HasMaxLength(30)
                    .HasColumnType("nvarchar(30)");

                b.Property<string>("LandArt")
                    .HasColumnType("char(1)");

                // Required char(2) stores exactly two characters; a shorter value is padded with a
                // trailing space by SQL Server.
                b.Property<string>("LandIso")
                    .IsRequired()
                    .HasMaxLength(60)
                    .HasColumnType("char(2)");

                b.Property<string>("LeitwegId")
                    .HasMaxLength(50)
                    .HasColumnType("nvarchar(50)");

                b.Property<string>("LiefGLN")
                    .HasMaxLength(15)
                    .HasColumnType("nvarchar(15)");

                b.Property<string>("LiefILN")
                    .HasMaxLength(15)
                    .HasColumnType("nvarchar(15)");

                b.Property<string>("Lieferbedingung")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                // tinyint maps to byte, so Mahngruppe ranges from 0 to 255, and any larger value
                // cannot be stored.
                b.Property<byte?>("Mahngruppe")
                    .HasColumnType("tinyint");

                b.Property<int?>("MaklerNr")
                    .HasColumnType("int");

                // Same decimal(12,2) range as Kreditlimit; nullable, so an unset minimum reads as
                // NULL rather than 0.
                b.Property<decimal?>("MindestAuftragswert")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<string>("Mobil")
                    .HasMaxLength(30)
                    .HasColumnType("nvarchar(30)");

                b.Property<string>("Muster")
                    .HasMaxLength(int.MaxValue)
                    .HasColumnType("nvarchar(max)");

                b.Property<string>("Name1")
                    .IsRequired()
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Name2")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                // Whole days only, since the column is int; a value such as 14.5 days cannot be
                // stored.
                b.Property<int?>("NettoTage")
                    .HasColumnType("int");

                b.Property<string>("Notiz")
                    .HasMaxLength(int.MaxValue)
                    .HasColumnType("nvarchar(max)");

                b.Property<string>("Ort")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Plz")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                // tinyint again, so Preisliste is limited to 0–255; ArtikelPreis uses a
                // non-nullable tinyint Preisliste as part of its key.
                b.Property<byte?>("Preisliste")
                    .HasColumnType("tinyint");

                // decimal(5,2) holds percentages up to 999.99 with two decimals, for example
                // 12.50; a value of 1000 or more does not fit.
                b.Property<decimal?>("ProvisionProz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<decimal?>("Rabatt1Proz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<decimal?>("Rabatt2Proz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<decimal?>("Rabatt3Proz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                // SQL Server writes a new rowversion on each insert and update of the row. As a
                // concurrency token, EF Core adds the value it last read to the WHERE clause of
                // UPDATE and DELETE; if another save changed the row first, no row matches and
                // DbUpdateConcurrencyException is thrown instead of the first change being
                // overwritten.
                b.Property<byte[]>("RowVer")
                    .IsConcurrencyToken()
                    .IsRequired()
                    .ValueGeneratedOnAddOrUpdate()
                    .HasColumnType("rowversion");

                // Skonto1Proz and Skonto1Tage, like the Skonto2 pair, are two independent nullable
                // columns; the database does not require both of a pair to be set together.
                b.Property<decimal?>("Skonto1Proz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<int?>("Skonto1Tage")
                    .HasColumnType("int");

                b.Property<decimal?>("Skonto2Proz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<int?>("Skonto2Tage")
                    .HasColumnType("int");

                // No relationship is configured for StdLieferAdrNr or StdRechnungAdrNr, so the
                // database does not check that these numbers exist anywhere.
                b.Property<int?>("StdLieferAdrNr")
                    .HasColumnType("int");

                b.Property<int?>("StdRechnungAdrNr")
                    .HasColumnType("int");

                // Required single character, the same column shape that Beleg uses for its own
                // Steuerberechnung.
                b.Property<string>("Steuerberechnung")
                    .IsRequired()
                    .HasColumnType("char(1)");

                b.Property<int?>("SteuerschluesselNr")
                    .HasColumnType("int");

                b.Property<string>("Strasse")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Telefax")
                    .HasMaxLength(30)
                    .HasColumnType("nvarchar(30)");

                b.Property<string>("Telefon")
                    .HasMaxLength(30)
                    .HasColumnType("nvarchar(30)");

                b.Property<string>("UnsereKdNrBeiLief")
                    .HasMaxLength(50)
                    .HasColumnType("nvarchar(50)");

                b.Property<string>("UstIdNr")
                    .HasMaxLength(30)
                    .HasColumnType("nvarchar(30)");

                b.Property<string>("VLiefNr")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                // Foreign key to Versandart with Restrict; deleting a Versandart that an Adresse
                // still names fails.
                b.Property<int?>("VersandartNr")
                    .HasColumnType("int");

                // Foreign key to Waehrung with Restrict, configured without a navigation on
                // Adresse, so it is reached only through this column.
                b.Property<int?>("WaehrungNr")
                    .HasColumnType("int");

                b.Property<string>("Zahlart")
                    .HasColumnType("char(1)");

                b.Property<int?>("ZahlungskonditionNr")
                    .HasColumnType("int");

                b.Property<string>("ZentralReg")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                // Primary key is the supplied AdrNr; Ansprechpartner, Lieferadresse and Beleg all
                // refer to Adresse through this value.
                b.HasKey("AdrNr");

                // One index per foreign key column (AdressgruppeNr, MaklerNr, VersandartNr,
                // WaehrungNr, ZahlungskonditionNr) lets Restrict checks on delete of the
                // referenced row find Adresse rows without scanning.
                b.HasIndex("AdressgruppeNr");

                // Non-unique index on Kurzname, so two addresses may share a Kurzname; it only
                // speeds up lookups and sorting on that column.
                b.HasIndex("Kurzname");

                b.HasIndex("MaklerNr");

                b.HasIndex("Name1");

                b.HasIndex("VersandartNr");

                b.HasIndex("WaehrungNr");

                b.HasIndex("ZahlungskonditionNr");

                // Composite index with AdressTyp leading, so queries filtering on AdressTyp alone,
                // or AdressTyp with AdrNr, can use it; a filter on AdrNr alone uses the primary
                // key instead.
                b.HasIndex("AdressTyp", "AdrNr");

                b.ToTable("Adresse");
            });

            // Keyed by a supplied Nr with no identity, so the application chooses group numbers.
            modelBuilder.Entity("NorbeVio.Domain.Adressgruppe", b =>
            {
                b.Property<int>("Nr")
                    .HasColumnType("int");

                b.Property<string>("Bezeichnung")
                    .IsRequired()
                    .HasMaxLength(30)
                    .HasColumnType("nvarchar(30)");

                b.HasKey("Nr");

                b.ToTable("Adressgruppe");
            });

            // Unlike Adresse, Ansprechpartner gets its Id from SQL Server identity;
            // ValueGeneratedOnAdd tells EF Core to read the new value back after insert.
            modelBuilder.Entity("NorbeVio.Domain.Ansprechpartner", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                b.Property<string>("Abteilung")
                    .HasMaxLength(40)
                    .HasColumnType("nvarchar(40)");

                // Required foreign key to Adresse with Cascade, so deleting the Adresse deletes
                // all of its Ansprechpartner rows.
                b.Property<int>("AdrNr")
                    .HasColumnType("int");

                b.Property<string>("Anrede")
                    .HasMaxLength(30)
                    .HasColumnType("nvarchar(30)");

                b.Property<string>("Briefanrede")
                    .HasMaxLength(30)
                    .HasColumnType("nvarchar(30)");

                b.Property<string>("Email")
                    .HasMaxLength(100)
                    .HasColumnType("nvarchar(100)");

                // date column, so only the calendar date is kept and any time part is not stored.
                b.Property<DateTime?>("Geburtsdatum")
                    .HasColumnType("date");

                b.Property<string>("Mobil")
                    .HasMaxLength(30)
                    .HasColumnType("nvarchar(30)");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Notiz")
                    .HasMaxLength(int.MaxValue)
                    .HasColumnType("nvarchar(max)");

                b.Property<string>("Position")
                    .HasMaxLength(40)
                    .HasColumnType("nvarchar(40)");

                b.Property<byte[]>("RowVer")
                    .IsConcurrencyToken()
                    .IsRequired()
                    .ValueGeneratedOnAddOrUpdate()
                    .HasColumnType("rowversion");

                b.Property<string>("Telefax")
                    .HasMaxLength(40)
                    .HasColumnType("nvarchar(40)");

                b.Property<string>("Telefon")
                    .HasMaxLength(40)
                    .HasColumnType("nvarchar(40)");

                b.Property<string>("Titel")
                    .HasMaxLength(40)
                    .HasColumnType("nvarchar(40)");

                // Surrogate Id key, so one Adresse can have any number of Ansprechpartner,
                // including several with the same Name.
                b.HasKey("Id");

                // Index on AdrNr supports both loading the AnsprechpartnerListe of one Adresse and
                // the cascade delete from Adresse.
                b.HasIndex("AdrNr");

                b.ToTable("Ansprechpartner");
            });

            // Artikel is keyed by the string ArtNr of up to 25 characters; ArtikelPreis,
            // ArtikelSet and BelegPosition declare their ArtNr with the same length.
            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
            {
                b.Property<string>("ArtNr")
                    .HasMaxLength(25)
                    .HasColumnType("nvarchar(25)");

                // Quantities use decimal(12,3): up to 999,999,999.999 with three decimals, so
                // 2.125 fits exactly and a fourth decimal does not.
                b.Property<decimal?>("Auftragsbestand")
                    .HasPrecision(12, 3)
                    .HasColumnType("decimal(12,3)");

                b.Property<bool>("Bestandsfuehrung")
                    .HasColumnType("bit");

                b.Property<decimal?>("Bestellt")
                    .HasPrecision(12, 3)
                    .HasColumnType("decimal(12,3)");

                b.Property<bool>("Bonusfaehig")
                    .HasColumnType("bit");

                b.Property<decimal?>("Breite")
                    .HasPrecision(10, 2)
                    .HasColumnType("decimal(10,2)");

                b.Property<decimal?>("Dicke")
                    .HasPrecision(10, 2)
                    .HasColumnType("decimal(10,2)");

                // Purchase prices use decimal(12,4): up to 99,999,999.9999, one more decimal than
                // the two-decimal amount columns, so unit prices such as 0.1234 keep full
                // precision.
                b.Property<decimal?>("DurchschnittEk")
                    .HasPrecision(12, 4)
                    .HasColumnType("decimal(12,4)");

                b.Property<string>("EanCode")
                    .HasMaxLength(25)
                    .HasColumnType("nvarchar(25)");

                b.Property<decimal?>("EkPreis")
                    .HasPrecision(12, 4)
                    .HasColumnType("decimal(12,4)");

                b.Property<DateTime?>("ErstelltAm")
                    .HasColumnType("datetime2");

                b.Property<int?>("ErstelltVon")
                    .HasColumnType("int");

                // decimal(10,3) allows up to 9,999,999.999, a smaller range than the decimal(12,3)
                // stock columns.
                b.Property<decimal?>("Flaeche")
                    .HasPrecision(10, 3)
                    .HasColumnType("decimal(10,3)");

                b.Property<DateTime?>("GeaendertAm")
                    .HasColumnType("datetime2");

                b.Property<int?>("GeaendertVon")
                    .HasColumnType("int");

                // Non-nullable bit flag with no default shown here; existing or new rows need an
                // explicit 0 or 1.
                b.Property<bool>("Gesperrt")
                    .HasColumnType("bit");

                b.Property<decimal?>("Gewicht")
                    .HasPrecision(10, 3)
                    .HasColumnType("decimal(10,3)");

                b.Property<decimal?>("InventurBestand")
                    .HasPrecision(12, 3)
                    .HasColumnType("decimal(12,3)");

                b.Property<DateTime?>("InventurDatum")
                    .HasColumnType("date");

                b.Property<bool>("IstTextbaustein")
                    .HasColumnType("bit");

                b.Property<decimal?>("KalkEk")
                    .HasPrecision(12, 4)
                    .HasColumnType("decimal(12,4)");

                b.Property<string>("Kurzname")
                    .HasMaxLength(20)
                    .HasColumnType("nvarchar(20)");

                b.Property<decimal?>("Laenge")
                    .HasPrecision(10, 2)
                    .HasColumnType("decimal(10,2)");

                b.Property<decimal?>("Lagerbestand")
                    .HasPrecision(12, 3)
                    .HasColumnType("decimal(12,3)");

                b.Property<decimal?>("LetzterEk")
                    .HasPrecision(12, 4)
                    .HasColumnType("decimal(12,4)");

                b.Property<DateTime?>("LetzterEkDatum")
                    .HasColumnType("date");

                b.Property<int?>("MengeneinheitNr")
                    .HasColumnType("int");

                b.Property<decimal?>("Mindestbestand")
                    .HasPrecision(12, 3)
                    .HasColumnType("decimal(12,3)");

                b.Property<string>("Notiz")
                    .HasMaxLength(int.MaxValue)
                    .HasColumnType("nvarchar(max)");

                b.Property<bool>("Provision")
                    .HasColumnType("bit");

                b.Property<decimal?>("ProvisionProz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<bool>("Rabattfaehig")
                    .HasColumnType("bit");

                // Same rowversion concurrency token as on Adresse; a stale Artikel save raises
                // DbUpdateConcurrencyException.
                b.Property<byte[]>("RowVer")
                    .IsConcurrencyToken()
                    .IsRequired()
                    .ValueGeneratedOnAddOrUpdate()
                    .HasColumnType("rowversion");

                b.Property<int>("SetBerechnung")
                    .HasColumnType("int");

                b.Property<bool>("Skontofaehig")
                    .HasColumnType("bit");

                b.Property<int?>("SteuerschlWA")
                    .HasColumnType("int");

                b.Property<int?>("SteuerschlWE")
                    .HasColumnType("int");

                // Text1 is required and indexed further down, so it is the one descriptive text
                // guaranteed to be present on each Artikel.
                b.Property<string>("Text1")
                    .IsRequired()
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Text2")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                // nvarchar(5) matches the string key of Warengruppe, and a Restrict relationship
                // ties the two; a value not present in Warengruppe is rejected.
                b.Property<string>("WarengruppeNr")
                    .HasMaxLength(5)
                    .HasColumnType("nvarchar(5)");

                b.Property<bool>("Zusatzdruck")
                    .HasColumnType("bit");

                b.Property<string>("Zusatztext")
                    .HasMaxLength(int.MaxValue)
                    .HasColumnType("nvarchar(max)");

                // Key is the ArtNr string, so lookups by article number go through the clustered
                // primary key.
                b.HasKey("ArtNr");

                b.HasIndex("MengeneinheitNr");

                // SteuerschlWA and SteuerschlWE each get an index because both are Restrict
                // foreign keys to Steuerschluessel.
                b.HasIndex("SteuerschlWA");

                b.HasIndex("SteuerschlWE");

                b.HasIndex("Text1");

                b.HasIndex("WarengruppeNr");

                b.ToTable("Artikel");
            });

            // One price per combination of ArtNr, Preisgruppe and Preisliste; the composite key
            // rejects a second row for the same triple.
            modelBuilder.Entity("NorbeVio.Domain.ArtikelPreis", b =>
            {
                b.Property<string>("ArtNr")
                    .HasMaxLength(25)
                    .HasColumnType("nvarchar(25)");

                // Preisgruppe and Preisliste are tinyint, so each is limited to 0–255; with both
                // in the key, one article can have at most 256 × 256 prices.
                b.Property<byte>("Preisgruppe")
                    .HasColumnType("tinyint");

                b.Property<byte>("Preisliste")
                    .HasColumnType("tinyint");

                // Price uses four decimals like the other unit prices; it is non-nullable, so a
                // price row cannot exist without a value.
                b.Property<decimal>("Preis")
                    .HasPrecision(12, 4)
                    .HasColumnType("decimal(12,4)");

                // Column order ArtNr, Preisgruppe, Preisliste makes all prices of one article
                // adjacent in the key, which serves the cascade delete from Artikel.
                b.HasKey("ArtNr", "Preisgruppe", "Preisliste");

                b.ToTable("ArtikelPreis");
            });

            // Each row is one position inside a set article: SetArtNr names the set, ArtNr the
            // component article, and Id is an identity surrogate.
            modelBuilder.Entity("NorbeVio.Domain.ArtikelSet", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                // Nullable component reference; NULL rows are allowed and have no foreign key
                // check, while a non-NULL value must exist in Artikel.
                b.Property<string>("ArtNr")
                    .HasMaxLength(25)
                    .HasColumnType("nvarchar(25)");

                b.Property<string>("Bezeichnung")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<decimal?>("Gesamt")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<decimal>("Menge")
                    .HasPrecision(12, 3)
                    .HasColumnType("decimal(12,3)");

                b.Property<int>("PosNr")
                    .HasColumnType("int");

                // Required and cascading from Artikel, so deleting the set article removes all of
                // its positions.
                b.Property<string>("SetArtNr")
                    .IsRequired()
                    .HasMaxLength(25)
                    .HasColumnType("nvarchar(25)");

                // Single fixed character, stored padded to one position.
                b.Property<string>("Spalte")
                    .HasMaxLength(60)
                    .HasColumnType("char(1)");

                b.Property<decimal?>("VkPreis")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.HasKey("Id");

                b.HasIndex("ArtNr");

                // Non-unique index on (SetArtNr, PosNr): it orders the positions of a set, but two
                // positions with the same PosNr in one set are not rejected by the database.
                b.HasIndex("SetArtNr", "PosNr");

                b.ToTable("ArtikelSet");
            });

            // Beleg keys on an identity Id, while its visible number is the separate BelegNr,
            // which is unique per Belegart.
            modelBuilder.Entity("NorbeVio.Domain.Beleg", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                b.Property<string>("AHausId")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                // Matches the column added in Up: non-nullable decimal(12,2), so it reads as 0.00
                // on Belege that existed before this migration.
                b.Property<decimal>("AbschlaegeBrutto")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                // Nullable int added in Up; BelegAbschlagAbzug has a column with the same name and
                // shape.
                b.Property<int?>("AbschlagNr")
                    .HasColumnType("int");

                // Whole-number percentage; 12.5 cannot be stored in an int column.
                b.Property<int?>("AbschlagProz")
                    .HasColumnType("int");

                // Nullable foreign key to Adresse with Restrict: a Beleg may have no Adresse, but
                // an Adresse that a Beleg names cannot be deleted.
                b.Property<int?>("AdrNr")
                    .HasColumnType("int");

                b.Property<int?>("AdressgruppeNr")
                    .HasColumnType("int");

                b.Property<string>("AltBelegart")
                    .HasMaxLength(60)
                    .HasColumnType("char(1)");

                b.Property<string>("AltIBelNr")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                b.Property<string>("Anrede")
                    .HasMaxLength(50)
                    .HasColumnType("nvarchar(50)");

                b.Property<int?>("AnsprechpartnerNr")
                    .HasColumnType("int");

                b.Property<DateTime?>("Auftragsdatum")
                    .HasColumnType("date");

                // Non-nullable int, unique only together with Belegart through the index defined
                // below.
                b.Property<int>("BelegNr")
                    .HasColumnType("int");

                // varchar(3) is non-Unicode, and no relationship to the Belegart table is
                // configured, so the database does not check this code against the seeded codes.
                b.Property<string>("Belegart")
                    .IsRequired()
                    .HasColumnType("varchar(3)");

                // date column, so the time of day is not stored; this column is also the second
                // part of two composite indexes.
                b.Property<DateTime>("Belegdatum")
                    .HasColumnType("date");

                b.Property<string>("BestellNrKunde")
                    .HasMaxLength(20)
                    .HasColumnType("nvarchar(20)");

                b.Property<DateTime?>("Bestelldatum")
                    .HasColumnType("date");

                b.Property<string>("Branche")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Branche1")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<bool>("Erledigt")
                    .HasColumnType("bit");

                b.Property<DateTime?>("ErledigtAm")
                    .HasColumnType("date");

                b.Property<DateTime?>("ErstelltAm")
                    .HasColumnType("datetime2");

                b.Property<int?>("ErstelltVon")
                    .HasColumnType("int");

                b.Property<DateTime?>("FibuBuchDatum")
                    .HasColumnType("date");

                b.Property<string>("FibuErloeskonto")
                    .HasMaxLength(8)
                    .HasColumnType("nvarchar(8)");

                b.Property<bool>("FibuGebucht")
                    .HasColumnType("bit");

                b.Property<DateTime?>("FibuValutaDatum")
                    .HasColumnType("date");

                b.Property<bool>("FrachtBerechnen")
                    .HasColumnType("bit");

                b.Property<string>("Fusstext")
                    .HasMaxLength(int.MaxValue)
                    .HasColumnType("nvarchar(max)");

                b.Property<DateTime?>("GeaendertAm")
                    .HasColumnType("datetime2");

                b.Property<int?>("GeaendertVon")
                    .HasColumnType("int");

                b.Property<bool>("Gedruckt")
                    .HasColumnType("bit");

                b.Property<string>("IlnKaeufer")
                    .HasMaxLength(15)
                    .HasColumnType("nvarchar(15)");

                b.Property<string>("IlnLieferanschrift")
                    .HasMaxLength(15)
                    .HasColumnType("nvarchar(15)");

                b.Property<string>("IlnLieferant")
                    .HasMaxLength(15)
                    .HasColumnType("nvarchar(15)");

                b.Property<string>("IlnRechnungsempf")
                    .HasMaxLength(15)
                    .HasColumnType("nvarchar(15)");

                b.Property<string>("IlnWarenempf")
                    .HasMaxLength(15)
                    .HasColumnType("nvarchar(15)");

                // Up does not add this column, so it must already exist in the Beleg table before
                // this migration runs.
                b.Property<bool>("IstAbschlagsbeleg")
                    .HasColumnType("bit");

                // Added in Up as a non-nullable bit defaulting to false.
                b.Property<bool>("IstSchlussrechnung")
                    .HasColumnType("bit");

                b.Property<string>("Kopftext")
                    .HasMaxLength(int.MaxValue)
                    .HasColumnType("nvarchar(max)");

                b.Property<string>("Kundenreferenz")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Kurzname")
                    .HasMaxLength(20)
                    .HasColumnType("nvarchar(20)");

                b.Property<string>("LandIso")
                    .HasMaxLength(60)
                    .HasColumnType("char(2)");

                b.Property<DateTime?>("LeistungBis")
                    .HasColumnType("date");

                b.Property<DateTime?>("Leistungsdatum")
                    .HasColumnType("date");

                b.Property<string>("LiefLandIso")
                    .HasMaxLength(60)
                    .HasColumnType("char(2)");

                b.Property<string>("LiefName1")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("LiefName2")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("LiefOrt")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("LiefPlz")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                b.Property<string>("LiefStrasse")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("LiefZusatz")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                // Restrict foreign key to Lieferadresse; deleting a Lieferadresse that a Beleg
                // uses fails, and this also blocks a cascade delete of that Lieferadresse from its
                // Adresse.
                b.Property<int?>("LieferadresseId")
                    .HasColumnType("int");

                b.Property<string>("Lieferbedingung")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<DateTime?>("Liefertermin")
                    .HasColumnType("date");

                b.Property<int?>("MaklerNr")
                    .HasColumnType("int");

                b.Property<string>("Name1")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Name2")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<int?>("NettoTage")
                    .HasColumnType("int");

                b.Property<string>("Notiz")
                    .HasMaxLength(int.MaxValue)
                    .HasColumnType("nvarchar(max)");

                b.Property<string>("Ort")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Plz")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                b.Property<byte?>("Preisliste")
                    .HasColumnType("tinyint");

                b.Property<int?>("ProjektNr")
                    .HasColumnType("int");

                b.Property<decimal?>("ProvisionProz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<decimal?>("ProvisionSumme")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<decimal?>("Rabatt1Proz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<decimal?>("Rabatt2Proz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<decimal?>("Rabatt3Proz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<int?>("RechnungAdrNr")
                    .HasColumnType("int");

                // Non-nullable, unlike ProvisionSumme and Skontobetrag, so every Beleg row needs a
                // value here.
                b.Property<decimal>("Rohertrag")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                // Concurrency token: two sessions editing the same Beleg cannot both save, the
                // second receives DbUpdateConcurrencyException.
                b.Property<byte[]>("RowVer")
                    .IsConcurrencyToken()
                    .IsRequired()
                    .ValueGeneratedOnAddOrUpdate()
                    .HasColumnType("rowversion");

                b.Property<decimal?>("Skonto1Proz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<int?>("Skonto1Tage")
                    .HasColumnType("int");

                b.Property<decimal?>("Skonto2Proz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<int?>("Skonto2Tage")
                    .HasColumnType("int");

                b.Property<decimal?>("Skontobetrag")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<decimal?>("SkontofaehigBetrag")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                // Required single-character status, indexed together with Belegart further down.
                b.Property<string>("Status")
                    .IsRequired()
                    .HasColumnType("char(1)");

                b.Property<string>("Steuerberechnung")
                    .IsRequired()
                    .HasColumnType("char(1)");

                // Self-reference to another Beleg with Restrict; the referenced Beleg cannot be
                // deleted while this row points to it. A cascade here would form a cycle on Beleg,
                // which SQL Server does not accept.
                b.Property<int?>("StornoBelegId")
                    .HasColumnType("int");

                b.Property<string>("Strasse")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                // SummeBrutto, SummeMwSt, SummeNetto and SummeNettoPos are each independent
                // non-nullable columns; the database does not enforce that Brutto equals Netto
                // plus MwSt.
                b.Property<decimal>("SummeBrutto")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<decimal>("SummeMwSt")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<decimal>("SummeNetto")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<decimal>("SummeNettoPos")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<string>("VLiefNr")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                b.Property<int?>("VersandartNr")
                    .HasColumnType("int");

                // Nullable amount, so a Beleg without shipping costs may store NULL rather than
                // 0.00.
                b.Property<decimal?>("Versandbetrag")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<int?>("WaehrungNr")
                    .HasColumnType("int");

                // decimal(12,5) keeps five decimals, for example 1.08765, and up to
                // 9,999,999.99999 in magnitude; a sixth decimal cannot be kept.
                b.Property<decimal?>("Waehrungsfaktor")
                    .HasPrecision(12, 5)
                    .HasColumnType("decimal(12,5)");

                b.Property<string>("Zahlart")
                    .HasColumnType("char(1)");

                b.Property<int?>("ZahlungskonditionNr")
                    .HasColumnType("int");

                b.Property<string>("ZentralReg")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                // Identity key; the relationship blocks below refer to this Id from BelegPosition,
                // BelegSteuer, BelegZahlung, BelegVerknuepfung, BelegAbschlagAbzug and Beleg
                // itself.
                b.HasKey("Id");

                b.HasIndex("LieferadresseId");

                b.HasIndex("MaklerNr");

                b.HasIndex("StornoBelegId");

                b.HasIndex("WaehrungNr");

                // Unique over (Belegart, BelegNr): RE 1001 and AR 1001 may coexist, but a second
                // RE 1001 fails on insert.
                b.HasIndex("Belegart", "BelegNr")
                    .IsUnique();

                // Composite indexes lead with Belegart, so they serve queries that first filter by
                // Belegart and then by date or status.
                b.HasIndex("Belegart", "Belegdatum");

                b.HasIndex("Belegart", "Status");

                // Leads with AdrNr, so it serves queries for one address's Belege filtered by
                // Belegart and date range; it also covers the AdrNr foreign key.
                b.HasIndex("AdrNr", "Belegart", "Belegdatum");

                b.ToTable("Beleg");
            });

            // Mirrors the table created in Up; the amounts are non-nullable decimal(12,2), so each
            // row carries all three values, even 0.00.
            modelBuilder.Entity("NorbeVio.Domain.BelegAbschlagAbzug", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                b.Property<int>("AbschlagBelegId")
                    .HasColumnType("int");

                // Nullable, like Beleg.AbschlagNr; a deduction row may store no number here.
                b.Property<int?>("AbschlagNr")
                    .HasColumnType("int");

                b.Property<int>("BelegId")
                    .HasColumnType("int");

                // BelegNr and Belegdatum are non-nullable and stored on the row, independent of
                // later changes to the referenced Beleg.
                b.Property<int>("BelegNr")
                    .HasColumnType("int");

                b.Property<DateTime>("Belegdatum")
                    .HasColumnType("date");

                b.Property<decimal>("Brutto")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<decimal>("MwSt")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<decimal>("Netto")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                // Only Id is the key, so duplicate BelegId/AbschlagBelegId pairs are allowed by
                // the database.
                b.HasKey("Id");

                b.HasIndex("AbschlagBelegId");

                b.HasIndex("BelegId");

                b.ToTable("BelegAbschlagAbzug");
            });

            // Positions of a Beleg; each row belongs to exactly one Beleg through the required
            // BelegId.
            modelBuilder.Entity("NorbeVio.Domain.BelegPosition", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                b.Property<bool>("Aktiv")
                    .HasColumnType("bit");

                b.Property<string>("ArtNr")
                    .HasMaxLength(25)
                    .HasColumnType("nvarchar(25)");

                b.Property<string>("ArtText")
                    .HasMaxLength(200)
                    .HasColumnType("nvarchar(200)");

                b.Property<string>("Artikelgruppe")
                    .HasMaxLength(5)
                    .HasColumnType("nvarchar(5)");

                b.Property<int>("BelegId")
                    .HasColumnType("int");

                // Three nullable percentage columns of range up to 999.99, stored per position
                // next to the position's own RabattProz.
                b.Property<decimal?>("BelegRabatt1")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<decimal?>("BelegRabatt2")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<decimal?>("BelegRabatt3")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<bool>("Bonusfaehig")
                    .HasColumnType("bit");

                b.Property<DateTime?>("BuchDatum")
                    .HasColumnType("date");

                b.Property<string>("EanCode")
                    .HasMaxLength(14)
                    .HasColumnType("nvarchar(14)");

                b.Property<string>("EinheitText")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                b.Property<decimal>("EinzelEk")
                    .HasPrecision(12, 4)
                    .HasColumnType("decimal(12,4)");

                b.Property<decimal>("Einzelpreis")
                    .HasPrecision(12, 4)
                    .HasColumnType("decimal(12,4)");

                b.Property<decimal?>("Einzelpreis2")
                    .HasPrecision(12, 4)
                    .HasColumnType("decimal(12,4)");

                // Erfassungsart is a byte (0–255) and part of the unique position index below.
                b.Property<byte>("Erfassungsart")
                    .HasColumnType("tinyint");

                b.Property<bool>("Erledigt")
                    .HasColumnType("bit");

                b.Property<string>("ErloesKonto")
                    .HasMaxLength(8)
                    .HasColumnType("nvarchar(8)");

                // Non-nullable two-decimal amount, whereas Einzelpreis keeps four decimals; a unit
                // price of 0.3333 for quantity 3 fits, while the total is held to two decimals.
                b.Property<decimal>("Gesamtbetrag")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<decimal?>("Gewicht")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<bool>("KeineVerbuchung")
                    .HasColumnType("bit");

                b.Property<int?>("KostenstelleNr")
                    .HasColumnType("int");

                b.Property<string>("Langtext")
                    .HasMaxLength(int.MaxValue)
                    .HasColumnType("nvarchar(max)");

                b.Property<DateTime?>("Liefertermin")
                    .HasColumnType("date");

                // Quantity with three decimals; non-nullable, so every position needs a value,
                // possibly 0.000.
                b.Property<decimal>("Menge")
                    .HasPrecision(12, 3)
                    .HasColumnType("decimal(12,3)");

                b.Property<int?>("MengeneinheitNr")
                    .HasColumnType("int");

                b.Property<string>("Notiz")
                    .HasMaxLength(int.MaxValue)
                    .HasColumnType("nvarchar(max)");

                b.Property<int>("PosNr")
                    .HasColumnType("int");

                b.Property<string>("PosNrText")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                b.Property<byte?>("Preisliste")
                    .HasColumnType("tinyint");

                b.Property<bool>("Provision")
                    .HasColumnType("bit");

                b.Property<decimal?>("RabattBetrag")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<decimal>("RabattProz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<bool>("Rabattfaehig")
                    .HasColumnType("bit");

                b.Property<decimal?>("RohertragBetrag")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<decimal?>("RohertragProz")
                    .HasPrecision(7, 2)
                    .HasColumnType("decimal(7,2)");

                b.Property<bool>("Skontofaehig")
                    .HasColumnType("bit");

                // Non-nullable decimal(5,2) rate; BelegSteuer keys its rows by BelegId and a
                // Steuersatz of the same shape.
                b.Property<decimal>("Steuersatz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<string>("TextIntern")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<decimal?>("UrGesamtbetrag")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                // UrMenge and UrGesamtbetrag are nullable, so a position may have no stored value
                // for them.
                b.Property<decimal?>("UrMenge")
                    .HasPrecision(12, 3)
                    .HasColumnType("decimal(12,3)");

                // Required single character; Zeilendruck is an optional single character.
                b.Property<string>("Zeilenart")
                    .IsRequired()
                    .HasColumnType("char(1)");

                b.Property<string>("Zeilendruck")
                    .HasMaxLength(60)
                    .HasColumnType("char(1)");

                b.Property<DateTime?>("Zeitstempel")
                    .HasColumnType("datetime2");

                b.HasKey("Id");

                b.HasIndex("ArtNr");

                b.HasIndex("MengeneinheitNr");

                // Unique over (BelegId, Erfassungsart, PosNr): PosNr 1 may occur twice in one
                // Beleg only with different Erfassungsart values, such as 0 and 1.
                b.HasIndex("BelegId", "Erfassungsart", "PosNr")
                    .IsUnique();

                b.ToTable("BelegPosition");
            });

            // One tax row per rate and Beleg, with no surrogate key.
            modelBuilder.Entity("NorbeVio.Domain.BelegSteuer", b =>
            {
                b.Property<int>("BelegId")
                    .HasColumnType("int");

                b.Property<decimal>("Steuersatz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<decimal>("MwSt")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<decimal>("Netto")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                // Composite key (BelegId, Steuersatz): Beleg 5 may have rows for 19.00 and 7.00,
                // but a second 19.00 row for Beleg 5 fails.
                b.HasKey("BelegId", "Steuersatz");

                b.ToTable("BelegSteuer");
            });

            // Link table between two Belege, with no columns beyond the two ids.
            modelBuilder.Entity("NorbeVio.Domain.BelegVerknuepfung", b =>
            {
                b.Property<int>("VonBelegId")
                    .HasColumnType("int");

                b.Property<int>("NachBelegId")
                    .HasColumnType("int");

                // The pair is the key, so each direction is stored once; (3, 8) and (8, 3) are
                // still two different rows.
                b.HasKey("VonBelegId", "NachBelegId");

                // The key leads with VonBelegId, so this extra index serves lookups and delete
                // checks by NachBelegId.
                b.HasIndex("NachBelegId");

                b.ToTable("BelegVerknuepfung");
            });

            // Payments per Beleg with identity Id, so several payments for one Beleg are allowed.
            modelBuilder.Entity("NorbeVio.Domain.BelegZahlung", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                b.Property<int>("BelegId")
                    .HasColumnType("int");

                b.Property<string>("Bemerkung")
                    .HasMaxLength(100)
                    .HasColumnType("nvarchar(100)");

                b.Property<decimal>("Betrag")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<DateTime?>("Datum")
                    .HasColumnType("date");

                // Nullable int with no relationship configured, so the database does not check it
                // against any table.
                b.Property<int?>("GutschriftNr")
                    .HasColumnType("int");

                // Non-nullable, so a payment without a discount stores 0.00 rather than NULL.
                b.Property<decimal>("Skonto")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<string>("Zahlart")
                    .HasColumnType("char(1)");

                b.HasKey("Id");

                b.HasIndex("BelegId");

                b.ToTable("BelegZahlung");
            });

            // Entity name BelegartEintrag maps to table Belegart; queries and migrations use the
            // table name, code uses the entity name.
            modelBuilder.Entity("NorbeVio.Domain.BelegartEintrag", b =>
            {
                // Key is Code in varchar(3), the same type as Beleg.Belegart and
                // Nummernkreis.Belegart.
                b.Property<string>("Code")
                    .HasMaxLength(60)
                    .HasColumnType("varchar(3)");

                b.Property<string>("AltCode")
                    .HasMaxLength(60)
                    .HasColumnType("char(1)");

                b.Property<string>("Bereich")
                    .IsRequired()
                    .HasMaxLength(60)
                    .HasColumnType("char(1)");

                b.Property<string>("Bezeichnung")
                    .IsRequired()
                    .HasMaxLength(40)
                    .HasColumnType("nvarchar(40)");

                // tinyint sort position; the seed rows use 1 through 7.
                b.Property<byte>("Reihenfolge")
                    .HasColumnType("tinyint");

                b.HasKey("Code");

                b.ToTable("Belegart");

                // Seed rows belong to the model: when a later model changes, adds or removes one
                // of these rows by its Code key, the next migration emits the matching update,
                // insert or delete. The seven codes pair with Bezeichnung values such as AN with
                // Angebot and AR with Abschlagsrechnung.
                b.HasData(
                    new
                    {
                        Code = "AN",
                        AltCode = "a",
                        Bereich = "V",
                        Bezeichnung = "Angebot",
                        Reihenfolge = (byte)1
                    },
                    new
                    {
                        Code = "AU",
                        AltCode = "f",
                        Bereich = "V",
                        Bezeichnung = "Auftrag",
                        Reihenfolge = (byte)2
                    },
                    new
                    {
                        Code = "LS",
                        AltCode = "l",
                        Bereich = "V",
                        Bezeichnung = "Lieferschein",
                        Reihenfolge = (byte)3
                    },
                    new
                    {
                        Code = "RE",
                        AltCode = "r",
                        Bereich = "V",
                        Bezeichnung = "Rechnung",
                        Reihenfolge = (byte)4
                    },
                    new
                    {
                        Code = "AR",
                        AltCode = "c",
                        Bereich = "V",
                        Bezeichnung = "Abschlagsrechnung",
                        Reihenfolge = (byte)5
                    },
                    new
                    {
                        Code = "GU",
                        AltCode = "g",
                        Bereich = "V",
                        Bezeichnung = "Gutschrift",
                        Reihenfolge = (byte)6
                    },
                    new
                    {
                        Code = "IN",
                        AltCode = "i",
                        Bereich = "V",
                        Bezeichnung = "Interner Beleg",
                        Reihenfolge = (byte)7
                    });
            });

            // Keyed by a supplied Nr without identity.
            modelBuilder.Entity("NorbeVio.Domain.Benutzer", b =>
            {
                b.Property<int>("Nr")
                    .HasColumnType("int");

                b.Property<string>("Abteilung")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<bool>("Aktiv")
                    .HasColumnType("bit");

                b.Property<string>("Email")
                    .HasMaxLength(100)
                    .HasColumnType("nvarchar(100)");

                b.Property<DateTime?>("LetzteAnmeldung")
                    .HasColumnType("datetime2");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(50)
                    .HasColumnType("nvarchar(50)");

                b.Property<int?>("RolleNr")
                    .HasColumnType("int");

                b.Property<string>("WindowsLogin")
                    .HasMaxLength(100)
                    .HasColumnType("nvarchar(100)");

                b.HasKey("Nr");

                // Filtered unique index: non-NULL WindowsLogin values must be distinct, while any
                // number of users may leave it NULL; without the filter SQL Server would allow
                // only one NULL.
                b.HasIndex("WindowsLogin")
                    .IsUnique()
                    .HasFilter("[WindowsLogin] IS NOT NULL");

                b.ToTable("Benutzer");
            });

            // Firma Id is not generated, so the application supplies it.
            modelBuilder.Entity("NorbeVio.Domain.Firma", b =>
            {
                b.Property<int>("Id")
                    .HasColumnType("int");

                b.Property<string>("Branche")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("BriefpapierPfad")
                    .HasMaxLength(500)
                    .HasColumnType("nvarchar(500)");

                b.Property<int?>("DebitorBis")
                    .HasColumnType("int");

                b.Property<int?>("DebitorVon")
                    .HasColumnType("int");

                b.Property<string>("Email")
                    .HasMaxLength(100)
                    .HasColumnType("nvarchar(100)");

                b.Property<string>("EmailInfo")
                    .HasMaxLength(70)
                    .HasColumnType("nvarchar(70)");

                b.Property<string>("EmailRechnung")
                    .HasMaxLength(70)
                    .HasColumnType("nvarchar(70)");

                b.Property<string>("Fax")
                    .HasMaxLength(25)
                    .HasColumnType("nvarchar(25)");

                b.Property<string>("GLN")
                    .HasMaxLength(15)
                    .HasColumnType("nvarchar(15)");

                b.Property<string>("Geschaeftsfuehrer")
                    .HasMaxLength(100)
                    .HasColumnType("nvarchar(100)");

                b.Property<string>("Handelsregister")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("ILN")
                    .HasMaxLength(15)
                    .HasColumnType("nvarchar(15)");

                b.Property<string>("Internet")
                    .HasMaxLength(100)
                    .HasColumnType("nvarchar(100)");

                b.Property<int?>("KreditorBis")
                    .HasColumnType("int");

                b.Property<int?>("KreditorVon")
                    .HasColumnType("int");

                // Required char(2); a one-character value is padded with a space.
                b.Property<string>("LandIso")
                    .IsRequired()
                    .HasMaxLength(60)
                    .HasColumnType("char(2)");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(100)
                    .HasColumnType("nvarchar(100)");

                b.Property<string>("Notiz")
                    .HasMaxLength(int.MaxValue)
                    .HasColumnType("nvarchar(max)");

                b.Property<string>("Ort")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("PdfPfad")
                    .HasMaxLength(200)
                    .HasColumnType("nvarchar(200)");

                b.Property<string>("Plz")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                // Bounded at 1000 characters, unlike the nvarchar(max) Notiz.
                b.Property<string>("Rechnungshinweis")
                    .HasMaxLength(1000)
                    .HasColumnType("nvarchar(1000)");

                b.Property<string>("Registergericht")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                // Concurrency token, as on Adresse and Beleg.
                b.Property<byte[]>("RowVer")
                    .IsConcurrencyToken()
                    .IsRequired()
                    .ValueGeneratedOnAddOrUpdate()
                    .HasColumnType("rowversion");

                b.Property<string>("SteuerNr")
                    .HasMaxLength(20)
                    .HasColumnType("nvarchar(20)");

                b.Property<string>("Strasse")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("TaxId")
                    .HasMaxLength(15)
                    .HasColumnType("nvarchar(15)");

                b.Property<string>("Telefon")
                    .HasMaxLength(25)
                    .HasColumnType("nvarchar(25)");

                b.Property<string>("UstIdNr")
                    .HasMaxLength(20)
                    .HasColumnType("nvarchar(20)");

                b.Property<string>("ZugferdPfad")
                    .HasMaxLength(200)
                    .HasColumnType("nvarchar(200)");

                b.HasKey("Id");

                b.ToTable("Firma");
            });

            // No foreign key to Firma is configured; rows stand alone and are ordered by
            // Reihenfolge.
            modelBuilder.Entity("NorbeVio.Domain.FirmaBank", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                b.Property<string>("BIC")
                    .HasMaxLength(11)
                    .HasColumnType("nvarchar(11)");

                b.Property<string>("Bankname")
                    .IsRequired()
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                // IBAN is required here but optional on Adresse and Makler; 34 characters is the
                // column limit.
                b.Property<string>("IBAN")
                    .IsRequired()
                    .HasMaxLength(34)
                    .HasColumnType("nvarchar(34)");

                b.Property<byte>("Reihenfolge")
                    .HasColumnType("tinyint");

                b.HasKey("Id");

                b.ToTable("FirmaBank");
            });

            // Identity-keyed delivery address belonging to one Adresse through the required AdrNr.
            modelBuilder.Entity("NorbeVio.Domain.Lieferadresse", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                b.Property<string>("AHausId")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                b.Property<int>("AdrNr")
                    .HasColumnType("int");

                // Nullable int with no relationship configured.
                b.Property<int?>("AltNr")
                    .HasColumnType("int");

                b.Property<string>("Bemerkung")
                    .HasMaxLength(int.MaxValue)
                    .HasColumnType("nvarchar(max)");

                b.Property<string>("Branche")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<DateTime?>("ErstelltAm")
                    .HasColumnType("datetime2");

                b.Property<int?>("ErstelltVon")
                    .HasColumnType("int");

                b.Property<string>("Filialnummer")
                    .HasMaxLength(30)
                    .HasColumnType("nvarchar(30)");

                b.Property<string>("GLN")
                    .HasMaxLength(15)
                    .HasColumnType("nvarchar(15)");

                b.Property<DateTime?>("GeaendertAm")
                    .HasColumnType("datetime2");

                b.Property<int?>("GeaendertVon")
                    .HasColumnType("int");

                b.Property<string>("ILN")
                    .HasMaxLength(15)
                    .HasColumnType("nvarchar(15)");

                b.Property<string>("Kurzname")
                    .HasMaxLength(20)
                    .HasColumnType("nvarchar(20)");

                b.Property<string>("LandIso")
                    .IsRequired()
                    .HasMaxLength(60)
                    .HasColumnType("char(2)");

                b.Property<string>("Name1")
                    .IsRequired()
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Name2")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Ort")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Plz")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                // Concurrency token for edits of a Lieferadresse.
                b.Property<byte[]>("RowVer")
                    .IsConcurrencyToken()
                    .IsRequired()
                    .ValueGeneratedOnAddOrUpdate()
                    .HasColumnType("rowversion");

                // Nullable int with no relationship to Steuerschluessel configured, so the value
                // is not checked by the database.
                b.Property<int?>("Steuerschluessel")
                    .HasColumnType("int");

                b.Property<string>("Strasse")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Telefax")
                    .HasMaxLength(30)
                    .HasColumnType("nvarchar(30)");

                b.Property<string>("Telefon")
                    .HasMaxLength(30)
                    .HasColumnType("nvarchar(30)");

                b.Property<string>("VLiefNr")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                b.Property<string>("ZentralReg")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                b.HasKey("Id");

                // Index on AdrNr serves the cascade from Adresse and loading Lieferadressen of one
                // address.
                b.HasIndex("AdrNr");

                b.ToTable("Lieferadresse");
            });

            // Supplied Nr key with seed data.
            modelBuilder.Entity("NorbeVio.Domain.Lieferbedingung", b =>
            {
                b.Property<int>("Nr")
                    .HasColumnType("int");

                b.Property<string>("Bezeichnung")
                    .IsRequired()
                    .HasMaxLength(50)
                    .HasColumnType("nvarchar(50)");

                b.HasKey("Nr");

                b.ToTable("Lieferbedingung");

                // Six seed rows with Nr 1 to 6; Adresse.Lieferbedingung and Beleg.Lieferbedingung
                // are nvarchar(60) text without a foreign key, so they are not tied to these rows
                // by the database.
                b.HasData(
                    new
                    {
                        Nr = 1,
                        Bezeichnung = "frei Baustelle"
                    },
                    new
                    {
                        Nr = 2,
                        Bezeichnung = "frei Haus"
                    },
                    new
                    {
                        Nr = 3,
                        Bezeichnung = "ab Werk"
                    },
                    new
                    {
                        Nr = 4,
                        Bezeichnung = "ab Lager"
                    },
                    new
                    {
                        Nr = 5,
                        Bezeichnung = "unfrei"
                    },
                    new
                    {
                        Nr = 6,
                        Bezeichnung = "Abholung durch Kunden"
                    });
            });

            // Keyed by a supplied Nr; Adresse and Beleg refer to it through MaklerNr with
            // Restrict.
            modelBuilder.Entity("NorbeVio.Domain.Makler", b =>
            {
                b.Property<int>("Nr")
                    .HasColumnType("int");

                b.Property<string>("Anrede")
                    .HasMaxLength(30)
                    .HasColumnType("nvarchar(30)");

                b.Property<string>("BIC")
                    .HasMaxLength(11)
                    .HasColumnType("nvarchar(11)");

                b.Property<string>("Bankname")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("IBAN")
                    .HasMaxLength(34)
                    .HasColumnType("nvarchar(34)");

                b.Property<string>("Kurzname")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                b.Property<string>("Name1")
                    .IsRequired()
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Name2")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Notiz")
                    .HasMaxLength(int.MaxValue)
                    .HasColumnType("nvarchar(max)");

                b.Property<string>("Ort")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Plz")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                // Single fixed character, stored padded to one position.
                b.Property<string>("ProvisionOhneFracht")
                    .HasMaxLength(60)
                    .HasColumnType("char(1)");

                b.Property<decimal?>("ProvisionProz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                // Concurrency token on Makler.
                b.Property<byte[]>("RowVer")
                    .IsConcurrencyToken()
                    .IsRequired()
                    .ValueGeneratedOnAddOrUpdate()
                    .HasColumnType("rowversion");

                b.Property<string>("Strasse")
                    .HasMaxLength(60)
                    .HasColumnType("nvarchar(60)");

                b.Property<string>("Telefax")
                    .HasMaxLength(30)
                    .HasColumnType("nvarchar(30)");

                b.Property<string>("Telefon")
                    .HasMaxLength(30)
                    .HasColumnType("nvarchar(30)");

                b.HasKey("Nr");

                b.ToTable("Makler");
            });

            modelBuilder.Entity("NorbeVio.Domain.Mengeneinheit", b =>
            {
                b.Property<int>("Nr")
                    .HasColumnType("int");

                b.Property<string>("Bezeichnung")
                    .IsRequired()
                    .HasMaxLength(50)
                    .HasColumnType("nvarchar(50)");

                b.Property<string>("Kurzname")
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                // Required, so every Mengeneinheit row must carry a code of up to 10 characters.
                b.Property<string>("UneceCode")
                    .IsRequired()
                    .HasMaxLength(10)
                    .HasColumnType("nvarchar(10)");

                b.HasKey("Nr");

                b.ToTable("Mengeneinheit");
            });

            // One row per Belegart value, because Belegart alone is the key; NaechsteNr is a
            // single int per row.
            modelBuilder.Entity("NorbeVio.Domain.Nummernkreis", b =>
            {
                b.Property<string>("Belegart")
                    .HasColumnType("varchar(3)");

                b.Property<int>("NaechsteNr")
                    .HasColumnType("int");

                b.HasKey("Belegart");

                b.ToTable("Nummernkreis");
            });

            // Keyed by a supplied Nr; Artikel and Versandart refer to it with Restrict, so a key
            // in use cannot be deleted.
            modelBuilder.Entity("NorbeVio.Domain.Steuerschluessel", b =>
            {
                b.Property<int>("Nr")
                    .HasColumnType("int");

                // Nullable byte, range 0–255.
                b.Property<byte?>("Berechnung")
                    .HasColumnType("tinyint");

                b.Property<string>("Bezeichnung")
                    .IsRequired()
                    .HasMaxLength(30)
                    .HasColumnType("nvarchar(30)");

                b.Property<int?>("ErloesKonto")
                    .HasColumnType("int");

                b.Property<bool>("Erwerbsteuer")
                    .HasColumnType("bit");

                b.Property<int?>("ErwerbsteuerKonto")
                    .HasColumnType("int");

                b.Property<int?>("SkontoKonto")
                    .HasColumnType("int");

                b.Property<int?>("SteuerKonto")
                    .HasColumnType("int");

                // Non-nullable rate of the same decimal(5,2) shape as BelegPosition.Steuersatz.
                b.Property<decimal>("Steuersatz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<int?>("ZwischenKonto")
                    .HasColumnType("int");

                b.HasKey("Nr");

                b.ToTable("Steuerschluessel");
            });

            // Keyed by a supplied Nr; referenced by Adresse.VersandartNr with Restrict.
            modelBuilder.Entity("NorbeVio.Domain.Versandart", b =>
            {
                b.Property<int>("Nr")
                    .HasColumnType("int");

                b.Property<decimal?>("Betrag")
                    .HasPrecision(12, 2)
                    .HasColumnType("decimal(12,2)");

                b.Property<string>("Bezeichnung1")
                    .IsRequired()
                    .HasMaxLength(50)
                    .HasColumnType("nvarchar(50)");

                b.Property<string>("Bezeichnung2")
                    .HasMaxLength(50)
                    .HasColumnType("nvarchar(50)");

                b.Property<int?>("SteuerschluesselNr")
                    .HasColumnType("int");

                b.HasKey("Nr");

                // Index on the foreign key to Steuerschluessel.
                b.HasIndex("SteuerschluesselNr");

                b.ToTable("Versandart");
            });

            // Keyed by a supplied Nr; Adresse and Beleg point to it with Restrict.
            modelBuilder.Entity("NorbeVio.Domain.Waehrung", b =>
            {
                b.Property<int>("Nr")
                    .HasColumnType("int");

                b.Property<string>("Bezeichnung")
                    .IsRequired()
                    .HasMaxLength(50)
                    .HasColumnType("nvarchar(50)");

                b.Property<int?>("FibuNr")
                    .HasColumnType("int");

                b.Property<bool>("IstEuro")
                    .HasColumnType("bit");

                // Five decimals like Beleg.Waehrungsfaktor; nullable.
                b.Property<decimal?>("Kurs")
                    .HasPrecision(12, 5)
                    .HasColumnType("decimal(12,5)");

                b.Property<string>("Kurz")
                    .HasMaxLength(5)
                    .HasColumnType("nvarchar(5)");

                // Non-nullable byte, 0–255.
                b.Property<byte>("Nachkommastellen")
                    .HasColumnType("tinyint");

                b.HasKey("Nr");

                b.ToTable("Waehrung");
            });

            // Key is a string Nr of up to 5 characters, matching Artikel.WarengruppeNr.
            modelBuilder.Entity("NorbeVio.Domain.Warengruppe", b =>
            {
                b.Property<string>("Nr")
                    .HasMaxLength(5)
                    .HasColumnType("nvarchar(5)");

                b.Property<string>("Bezeichnung")
                    .IsRequired()
                    .HasMaxLength(30)
                    .HasColumnType("nvarchar(30)");

                b.Property<string>("FibuKontoWA")
                    .HasMaxLength(8)
                    .HasColumnType("nvarchar(8)");

                b.Property<string>("FibuKontoWE")
                    .HasMaxLength(8)
                    .HasColumnType("nvarchar(8)");

                // No relationship is configured for these two columns, unlike Artikel.SteuerschlWA
                // and Artikel.SteuerschlWE.
                b.Property<int?>("SteuerschlWA")
                    .HasColumnType("int");

                b.Property<int?>("SteuerschlWE")
                    .HasColumnType("int");

                b.Property<bool>("VorgabeBestand")
                    .HasColumnType("bit");

                b.Property<bool>("VorgabeBonus")
                    .HasColumnType("bit");

                b.Property<bool>("VorgabeProvision")
                    .HasColumnType("bit");

                b.Property<bool>("VorgabeRabatt")
                    .HasColumnType("bit");

                b.Property<bool>("VorgabeSkonto")
                    .HasColumnType("bit");

                b.HasKey("Nr");

                b.ToTable("Warengruppe");
            });

            // Keyed by a supplied Nr; referenced by Adresse.ZahlungskonditionNr with Restrict.
            modelBuilder.Entity("NorbeVio.Domain.Zahlungskondition", b =>
            {
                b.Property<int>("Nr")
                    .HasColumnType("int");

                b.Property<string>("Bezeichnung")
                    .IsRequired()
                    .HasMaxLength(50)
                    .HasColumnType("nvarchar(50)");

                b.Property<int?>("NettoTage")
                    .HasColumnType("int");

                b.Property<decimal?>("Skonto1Proz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<int?>("Skonto1Tage")
                    .HasColumnType("int");

                b.Property<decimal?>("Skonto2Proz")
                    .HasPrecision(5, 2)
                    .HasColumnType("decimal(5,2)");

                b.Property<int?>("Skonto2Tage")
                    .HasColumnType("int");

                b.Property<string>("Text")
                    .HasMaxLength(int.MaxValue)
                    .HasColumnType("nvarchar(max)");

                b.HasKey("Nr");

                b.ToTable("Zahlungskondition");
            });

            // All Adresse relationships here are optional and Restrict: deleting a referenced row
            // fails while an Adresse names it, and no Adresse is deleted as a side effect.
            modelBuilder.Entity("NorbeVio.Domain.Adresse", b =>
            {
                b.HasOne("NorbeVio.Domain.Adressgruppe", "Adressgruppe")
                    .WithMany()
                    .HasForeignKey("AdressgruppeNr")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("NorbeVio.Domain.Makler", "Makler")
                    .WithMany()
                    .HasForeignKey("MaklerNr")
                    .OnDelete(DeleteBehavior.Restrict);

                // A null navigation name means Adresse exposes only the VersandartNr column, not a
                // Versandart object; the foreign key is still enforced.
                b.HasOne("NorbeVio.Domain.Versandart", null)
                    .WithMany()
                    .HasForeignKey("VersandartNr")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("NorbeVio.Domain.Waehrung", null)
                    .WithMany()
                    .HasForeignKey("WaehrungNr")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("NorbeVio.Domain.Zahlungskondition", "Zahlungskondition")
                    .WithMany()
                    .HasForeignKey("ZahlungskonditionNr")
                    .OnDelete(DeleteBehavior.Restrict);

                // Only Adressgruppe, Makler and Zahlungskondition are named navigations;
                // Versandart and Waehrung are reachable through their number columns.
                b.Navigation("Adressgruppe");

                b.Navigation("Makler");

                b.Navigation("Zahlungskondition");
            });

            // Required and Cascade: an Ansprechpartner cannot exist without its Adresse and is
            // deleted with it.
            modelBuilder.Entity("NorbeVio.Domain.Ansprechpartner", b =>
            {
                b.HasOne("NorbeVio.Domain.Adresse", null)
                    .WithMany("AnsprechpartnerListe")
                    .HasForeignKey("AdrNr")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // Artikel references are optional and Restrict, so a Mengeneinheit, Steuerschluessel
            // or Warengruppe in use cannot be deleted.
            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
            {
                b.HasOne("NorbeVio.Domain.Mengeneinheit", "Mengeneinheit")
                    .WithMany()
                    .HasForeignKey("MengeneinheitNr")
                    .OnDelete(DeleteBehavior.Restrict);

                // Only the WA key has a navigation; SteuerschlWE below is enforced but has no
                // navigation.
                b.HasOne("NorbeVio.Domain.Steuerschluessel", "SteuerschluesselWA")
                    .WithMany()
                    .HasForeignKey("SteuerschlWA")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("NorbeVio.Domain.Steuerschluessel", null)
                    .WithMany()
                    .HasForeignKey("SteuerschlWE")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("NorbeVio.Domain.Warengruppe", null)
                    .WithMany()
                    .HasForeignKey("WarengruppeNr")
                    .OnDelete(DeleteBehavior.Restrict);

                b.Navigation("Mengeneinheit");

                b.Navigation("SteuerschluesselWA");
            });

            // Prices are required children of Artikel and are deleted with it through the Preise
            // collection.
            modelBuilder.Entity("NorbeVio.Domain.ArtikelPreis", b =>
            {
                b.HasOne("NorbeVio.Domain.Artikel", null)
                    .WithMany("Preise")
                    .HasForeignKey("ArtNr")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // Two foreign keys into Artikel: the component one is Restrict, the set one Cascade,
            // which avoids two cascade paths from Artikel.
            modelBuilder.Entity("NorbeVio.Domain.ArtikelSet", b =>
            {
                // Restrict on the component: an Artikel used as a component in any set cannot be
                // deleted until those positions are removed.
                b.HasOne("NorbeVio.Domain.Artikel", "Komponente")
                    .WithMany()
                    .HasForeignKey("ArtNr")
                    .OnDelete(DeleteBehavior.Restrict);

                // Cascade on the set: deleting the set article removes its SetPositionen.
                b.HasOne("NorbeVio.Domain.Artikel", null)
                    .WithMany("SetPositionen")
                    .HasForeignKey("SetArtNr")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("Komponente");
            });

            // Every Beleg reference here is optional and Restrict. An Adresse with a Beleg cannot
            // be deleted; an Adresse whose Lieferadresse is used by a Beleg cannot be deleted
            // either, because the cascade to Lieferadresse is blocked.
            modelBuilder.Entity("NorbeVio.Domain.Beleg", b =>
            {
                b.HasOne("NorbeVio.Domain.Adresse", "Adresse")
                    .WithMany()
                    .HasForeignKey("AdrNr")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("NorbeVio.Domain.Lieferadresse", null)
                    .WithMany()
                    .HasForeignKey("LieferadresseId")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("NorbeVio.Domain.Makler", null)
                    .WithMany()
                    .HasForeignKey("MaklerNr")
                    .OnDelete(DeleteBehavior.Restrict);

                // Self-reference through StornoBelegId with no navigation; the referenced Beleg
                // stays undeletable while referenced.
                b.HasOne("NorbeVio.Domain.Beleg", null)
                    .WithMany()
                    .HasForeignKey("StornoBelegId")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("NorbeVio.Domain.Waehrung", "Waehrung")
                    .WithMany()
                    .HasForeignKey("WaehrungNr")
                    .OnDelete(DeleteBehavior.Restrict);

                b.Navigation("Adresse");

                b.Navigation("Waehrung");
            });

            // Same two foreign keys as created in Up; the model side must match so that the next
            // migration sees no difference here.
            modelBuilder.Entity("NorbeVio.Domain.BelegAbschlagAbzug", b =>
            {
                // Restrict, no navigation: the deducted Beleg has no collection of the rows that
                // deduct it.
                b.HasOne("NorbeVio.Domain.Beleg", null)
                    .WithMany()
                    .HasForeignKey("AbschlagBelegId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                // Cascade into the Abzuege collection of the deducting Beleg.
                b.HasOne("NorbeVio.Domain.Beleg", null)
                    .WithMany("Abzuege")
                    .HasForeignKey("BelegId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // Positions cascade with their Beleg; the Mengeneinheit reference is optional and
            // Restrict.
            modelBuilder.Entity("NorbeVio.Domain.BelegPosition", b =>
            {
                b.HasOne("NorbeVio.Domain.Beleg", null)
                    .WithMany("Positionen")
                    .HasForeignKey("BelegId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("NorbeVio.Domain.Mengeneinheit", null)
                    .WithMany()
                    .HasForeignKey("MengeneinheitNr")
                    .OnDelete(DeleteBehavior.Restrict);
            });

            // Tax rows cascade with their Beleg through the Steuern collection.
            modelBuilder.Entity("NorbeVio.Domain.BelegSteuer", b =>
            {
                b.HasOne("NorbeVio.Domain.Beleg", null)
                    .WithMany("Steuern")
                    .HasForeignKey("BelegId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // Both ends are Restrict: a Beleg linked in either direction cannot be deleted until
            // its BelegVerknuepfung rows are removed; two cascades into one table from Beleg would
            // be refused by SQL Server.
            modelBuilder.Entity("NorbeVio.Domain.BelegVerknuepfung", b =>
            {
                b.HasOne("NorbeVio.Domain.Beleg", null)
                    .WithMany()
                    .HasForeignKey("NachBelegId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.HasOne("NorbeVio.Domain.Beleg", null)
                    .WithMany()
                    .HasForeignKey("VonBelegId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();
            });

            // Payments cascade with their Beleg through Zahlungen.
            modelBuilder.Entity("NorbeVio.Domain.BelegZahlung", b =>
            {
                b.HasOne("NorbeVio.Domain.Beleg", null)
                    .WithMany("Zahlungen")
                    .HasForeignKey("BelegId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // Lieferadressen cascade with their Adresse, unless a Beleg still refers to one
            // through LieferadresseId.
            modelBuilder.Entity("NorbeVio.Domain.Lieferadresse", b =>
            {
                b.HasOne("NorbeVio.Domain.Adresse", null)
                    .WithMany("Lieferadressen")
                    .HasForeignKey("AdrNr")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // Optional Restrict reference to Steuerschluessel, without a navigation.
            modelBuilder.Entity("NorbeVio.Domain.Versandart", b =>
            {
                b.HasOne("NorbeVio.Domain.Steuerschluessel", null)
                    .WithMany()
                    .HasForeignKey("SteuerschluesselNr")
                    .OnDelete(DeleteBehavior.Restrict);
            });

            // Declares the collection navigations on Adresse that the Ansprechpartner and
            // Lieferadresse relationships above fill.
            modelBuilder.Entity("NorbeVio.Domain.Adresse", b =>
            {
                b.Navigation("AnsprechpartnerListe");

                b.Navigation("Lieferadressen");
            });

            // Declares Preise and SetPositionen, the collections filled by the ArtikelPreis and
            // ArtikelSet cascades.
            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
            {
                b.Navigation("Preise");

                b.Navigation("SetPositionen");
            });

            // Declares the four Beleg collections; Abzuege holds the BelegAbschlagAbzug rows in
            // which this Beleg is the deducting BelegId.
            modelBuilder.Entity("NorbeVio.Domain.Beleg", b =>
            {
                b.Navigation("Abzuege");

                b.Navigation("Positionen");

                b.Navigation("Steuern");

                b.Navigation("Zahlungen");
            });
        }
    }
}
#pragma warning restore CA1814
