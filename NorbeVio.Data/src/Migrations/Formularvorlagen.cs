/*
 * Adds two SQL Server tables and records the full entity model the context has once they exist.
 * FormularKunde holds original and copy counts for each document type and address. Formularvorlage
 * holds named form text with an active flag per document type. Up creates both tables and then
 * their unique indexes, and Down drops both tables. BuildTargetModel sends nothing to the
 * database: EF reads it to learn the model state after this step and compares it with the
 * context's current model when the next migration is produced. Nullable annotations are off, so
 * nullability below comes only from nullable flags and IsRequired calls.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace NorbeVio.Data.Migrations
{
    /// <summary>
    /// The DbContext attribute binds this migration to FakturaDbContext, so tooling lists and
    /// applies it only for that context. The Migration attribute's ID is the key EF writes to its
    /// applied-migrations table after Up succeeds, and a context's migrations run in ordinal order
    /// of these IDs. If the ID changed, a database that already ran this step would see it as new
    /// and run Up again, and CreateTable would fail because the tables already exist.
    /// </summary>
    [DbContext(typeof(FakturaDbContext))]
    [Migration("20261008090338_Formularvorlagen")]
    public class Formularvorlagen : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each FormularKunde row stores one pair of print counts for a document type and
            // address. Id is an identity with seed 1 and increment 1, so the first inserted row
            // gets 1 and the next gets 2, and SQL Server does not hand out numbers of deleted rows
            // again. AnzahlOriginal and AnzahlKopie are tinyint, which accepts 0 to 255, the same
            // range as a C# byte, so no value the entity can hold overflows the column. Belegart
            // is varchar(3), a non-Unicode column of at most three characters.
            migrationBuilder.CreateTable(
                name: "FormularKunde",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Belegart = table.Column<string>(type: "varchar(3)", nullable: false),
                    AdrNr = table.Column<int>(type: "int", nullable: false),
                    AnzahlOriginal = table.Column<byte>(type: "tinyint", nullable: false),
                    AnzahlKopie = table.Column<byte>(type: "tinyint", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key on Id is the only constraint created with the table. Neither
                    // AdrNr nor Belegart gets a foreign key here or in the target model, so the
                    // database does not check that the address or document type exists. Deleting
                    // an address also leaves its FormularKunde rows in place. Uniqueness of the
                    // Belegart and AdrNr pair is added by a separate index after both tables
                    // exist.
                    table.PrimaryKey("PK_FormularKunde", x => x.Id);
                });

            // Formularvorlage keeps the form content itself in Inhalt, an nvarchar(max) column;
            // the maxLength of 2147483647 is int.MaxValue, which EF treats as unbounded, matching
            // the max type. Name is capped at 60 Unicode characters and Herkunft at 260. Herkunft
            // is the only nullable column, so every other value must be present on insert.
            // GeaendertAm is datetime2 with no default, so a C# DateTime left unset is stored as
            // DateTime.MinValue rather than rejected, because datetime2 covers that value.
            migrationBuilder.CreateTable(
                name: "Formularvorlage",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Belegart = table.Column<string>(type: "varchar(3)", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: false),
                    Aktiv = table.Column<bool>(type: "bit", nullable: false),
                    Inhalt = table.Column<string>(type: "nvarchar(max)", maxLength: 2147483647, nullable: false),
                    AnzahlOriginal = table.Column<byte>(type: "tinyint", nullable: false),
                    AnzahlKopie = table.Column<byte>(type: "tinyint", nullable: false),
                    Herkunft = table.Column<string>(type: "nvarchar(260)", maxLength: 260, nullable: true),
                    GeaendertAm = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // As with FormularKunde, only the primary key is declared. Belegart is not
                    // linked by a foreign key to the table holding document type codes, even
                    // though both are varchar(3). Any three-character code is therefore accepted,
                    // including one that no Belegart row carries.
                    table.PrimaryKey("PK_Formularvorlage", x => x.Id);
                });

            // Unique index over Belegart, then AdrNr, allowing at most one FormularKunde row per
            // combination. Example: rows ("RE", 1000) and ("LS", 1000) can coexist, but a second
            // ("RE", 1000) insert fails with a duplicate-key error. Changing the counts for an
            // existing pair therefore means updating that row. Because Belegart is the leading
            // column, the index also serves lookups by Belegart alone, but not by AdrNr alone.
            migrationBuilder.CreateIndex(
                name: "IX_FormularKunde_Belegart_AdrNr",
                table: "FormularKunde",
                columns: new[] { "Belegart", "AdrNr" },
                unique: true);

            // Filtered unique index: only rows with Aktiv = 1 enter the index, so each Belegart
            // can have at most one active Formularvorlage while any number of inactive ones share
            // the same code. Example: for "RE", rows with Aktiv 0, 0 and 1 are accepted. Setting a
            // second "RE" row to 1 fails while the first is still 1. The old row must stop being
            // active no later than the statement that activates the new one.
            migrationBuilder.CreateIndex(
                name: "IX_Formularvorlage_Belegart",
                table: "Formularvorlage",
                column: "Belegart",
                unique: true,
                filter: "[Aktiv] = 1");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table also removes its indexes, so Down needs no DropIndex calls. The two
            // tables have no foreign keys to each other or to any other table, so the order of the
            // two drops does not matter. Reverting this step deletes every row stored in both
            // tables.
            migrationBuilder.DropTable(
                name: "FormularKunde");

            migrationBuilder.DropTable(
                name: "Formularvorlage");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // ProductVersion records which EF Core release wrote this model. MaxIdentifierLength
            // 128 is SQL Server's limit for identifier names, and EF shortens any key, index or
            // constraint name it derives that would be longer.
            modelBuilder
                .HasAnnotation("ProductVersion", "10.0.12")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Makes identity columns the model-wide value generation strategy on SQL Server, so an
            // integer key marked as generated on add maps to an IDENTITY column. The
            // UseIdentityColumn calls on the individual Id keys below apply the same strategy per
            // property.
            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

            // Adresse is keyed by AdrNr without ValueGeneratedOnAdd, unlike the Id keys further
            // down. The database therefore never produces it: each new address must arrive with a
            // number chosen by the application, and inserting a number already in use fails on the
            // primary key. The same holds for every other Nr key in this model and for Firma.Id.
            modelBuilder.Entity("NorbeVio.Domain.Adresse", b =>
                {
                    b.Property<int>("AdrNr")
                        .HasColumnType("int");

                    b.Property<string>("AHausId")
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    // AdressTyp is a required char(1). SQL Server pads char columns to their fixed
                    // length, so an empty string is stored and read back as a single space. A
                    // value of two or more characters is rejected with a truncation error rather
                    // than cut. Steuerberechnung, further down, follows the same rule.
                    b.Property<string>("AdressTyp")
                        .IsRequired()
                        .HasColumnType("char(1)");

                    // AdressgruppeNr, MaklerNr, VersandartNr, WaehrungNr and ZahlungskonditionNr
                    // are nullable ints that become foreign keys in the relationship section
                    // further down. A null value simply means no linked row, and the database
                    // checks only the non-null ones.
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

                    b.Property<short?>("BankNr")
                        .HasColumnType("smallint");

                    b.Property<string>("Bankname")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    // Bemerkung, Muster and Notiz use the int.MaxValue length, mapping to
                    // nvarchar(max), so they hold text of any size. Like every max column, they
                    // cannot be a key column of an index.
                    b.Property<string>("Bemerkung")
                        .HasMaxLength(2147483647)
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

                    // Kreditlimit and MindestAuftragswert are decimal(12,2): twelve digits in
                    // total, two of them after the point. The largest storable value is therefore
                    // 9,999,999,999.99, and a value with eleven digits before the point raises an
                    // arithmetic overflow error in SQL Server.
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

                    // LandIso is a required char(2), so it always holds exactly two characters. A
                    // one-character value is padded with a trailing space and read back that way,
                    // which matters when comparing it in C#.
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

                    b.Property<byte?>("Mahngruppe")
                        .HasColumnType("tinyint");

                    b.Property<int?>("MaklerNr")
                        .HasColumnType("int");

                    b.Property<decimal?>("MindestAuftragswert")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    b.Property<string>("Mobil")
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.Property<string>("Muster")
                        .HasMaxLength(2147483647)
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Name1")
                        .IsRequired()
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.Property<string>("Name2")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.Property<int?>("NettoTage")
                        .HasColumnType("int");

                    b.Property<string>("Notiz")
                        .HasMaxLength(2147483647)
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Ort")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.Property<string>("Plz")
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.Property<byte?>("Preisliste")
                        .HasColumnType("tinyint");

                    // ProvisionProz and the Rabatt and Skonto percentages are decimal(5,2), so
                    // they range up to 999.99 with two decimals. Example: 19.5 is stored as 19.50,
                    // 100 fits, and 1000 raises an overflow error.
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

                    // RowVer is a SQL Server rowversion that changes on every update of the row.
                    // Because it is a concurrency token and is produced on add and update, EF puts
                    // the value it last read into the WHERE clause of each UPDATE and DELETE, then
                    // reads the new value back. If another writer changed the row in between, no
                    // row matches and SaveChanges throws DbUpdateConcurrencyException instead of
                    // overwriting. Ansprechpartner, Artikel, Beleg, Firma, Lieferadresse and
                    // Makler carry the same column.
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

                    // StdLieferAdrNr and StdRechnungAdrNr are plain nullable ints with no
                    // relationship configured anywhere in the model. The database does not check
                    // that the numbers they hold point to an existing Adresse or Lieferadresse.
                    b.Property<int?>("StdLieferAdrNr")
                        .HasColumnType("int");

                    b.Property<int?>("StdRechnungAdrNr")
                        .HasColumnType("int");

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

                    b.Property<int?>("VersandartNr")
                        .HasColumnType("int");

                    b.Property<int?>("WaehrungNr")
                        .HasColumnType("int");

                    b.Property<string>("Zahlart")
                        .HasColumnType("char(1)");

                    b.Property<int?>("ZahlungskonditionNr")
                        .HasColumnType("int");

                    b.Property<string>("ZentralReg")
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    // AdrNr alone is the primary key, so it is unique and backs lookups by address
                    // number without any further index.
                    b.HasKey("AdrNr");

                    // The single-column indexes on AdressgruppeNr, MaklerNr, VersandartNr,
                    // WaehrungNr and ZahlungskonditionNr cover the foreign keys configured below.
                    // When a referenced row is deleted, the database can then find referencing
                    // addresses without scanning the table.
                    b.HasIndex("AdressgruppeNr");

                    // Kurzname and Name1 get non-unique indexes, so several addresses may share
                    // the same short name or first name line; the indexes only speed searches on
                    // those columns.
                    b.HasIndex("Kurzname");

                    b.HasIndex("MaklerNr");

                    b.HasIndex("Name1");

                    b.HasIndex("VersandartNr");

                    b.HasIndex("WaehrungNr");

                    b.HasIndex("ZahlungskonditionNr");

                    // Composite index with AdressTyp leading, then AdrNr. It serves queries that
                    // filter on the type and then select or sort by number; a query on AdrNr alone
                    // uses the primary key instead.
                    b.HasIndex("AdressTyp", "AdrNr");

                    // Passing a null schema places the table in the connection's default schema;
                    // raw SQL against these tables must use the names given in ToTable rather than
                    // the entity names.
                    b.ToTable("Adresse", (string)null);
                });

            // Adressgruppe uses a caller-chosen Nr as key and a required Bezeichnung of up to 30
            // characters; addresses refer to it through AdressgruppeNr with a restricting delete
            // rule.
            modelBuilder.Entity("NorbeVio.Domain.Adressgruppe", b =>
                {
                    b.Property<int>("Nr")
                        .HasColumnType("int");

                    b.Property<string>("Bezeichnung")
                        .IsRequired()
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.HasKey("Nr");

                    b.ToTable("Adressgruppe", (string)null);
                });

            // Ansprechpartner uses an identity Id: SQL Server assigns it on insert and EF reads it
            // back during SaveChanges, so the application never sets it. The required AdrNr ties
            // each row to exactly one Adresse, and the index on AdrNr lets all contacts of an
            // address be loaded without a scan.
            modelBuilder.Entity("NorbeVio.Domain.Ansprechpartner", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<int>("AdrNr")
                        .HasColumnType("int");

                    b.Property<string>("Abteilung")
                        .HasMaxLength(40)
                        .HasColumnType("nvarchar(40)");

                    b.Property<string>("Anrede")
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.Property<string>("Briefanrede")
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.Property<string>("Email")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    // Geburtsdatum maps to date, which stores no time of day, so any time part of
                    // the DateTime is dropped when saved.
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
                        .HasMaxLength(2147483647)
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

                    b.HasKey("Id");

                    b.HasIndex("AdrNr");

                    b.ToTable("Ansprechpartner", (string)null);
                });

            // Artikel is keyed by ArtNr, an nvarchar(25) chosen by the application. Because the
            // key is a string, the tables that point to an article, namely ArtikelPreis,
            // ArtikelSet and BelegPosition, repeat the same 25-character column.
            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
                {
                    b.Property<string>("ArtNr")
                        .HasMaxLength(25)
                        .HasColumnType("nvarchar(25)");

                    // Stock and order quantities use decimal(12,3): up to 999,999,999.999 with
                    // three decimals, so 2.5 is stored as 2.500.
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

                    // Purchase price columns use decimal(12,4), allowing up to 99,999,999.9999 and
                    // four decimals for unit prices such as 0.1234. Money totals elsewhere use two
                    // decimals.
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

                    b.Property<decimal?>("Flaeche")
                        .HasPrecision(10, 3)
                        .HasColumnType("decimal(10,3)");

                    b.Property<DateTime?>("GeaendertAm")
                        .HasColumnType("datetime2");

                    b.Property<int?>("GeaendertVon")
                        .HasColumnType("int");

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
                        .HasMaxLength(2147483647)
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("Provision")
                        .HasColumnType("bit");

                    b.Property<decimal?>("ProvisionProz")
                        .HasPrecision(5, 2)
                        .HasColumnType("decimal(5,2)");

                    b.Property<bool>("Rabattfaehig")
                        .HasColumnType("bit");

                    b.Property<byte[]>("RowVer")
                        .IsConcurrencyToken()
                        .IsRequired()
                        .ValueGeneratedOnAddOrUpdate()
                        .HasColumnType("rowversion");

                    // SetBerechnung is a non-nullable int, so an article saved without an explicit
                    // value stores 0, the C# default.
                    b.Property<int>("SetBerechnung")
                        .HasColumnType("int");

                    b.Property<bool>("Skontofaehig")
                        .HasColumnType("bit");

                    b.Property<int?>("SteuerschlWA")
                        .HasColumnType("int");

                    b.Property<int?>("SteuerschlWE")
                        .HasColumnType("int");

                    b.Property<string>("Text1")
                        .IsRequired()
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.Property<string>("Text2")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    // WarengruppeNr matches Warengruppe's nvarchar(5) key and is linked to it
                    // below. A value longer than five characters cannot be stored.
                    b.Property<string>("WarengruppeNr")
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)");

                    b.Property<bool>("Zusatzdruck")
                        .HasColumnType("bit");

                    b.Property<string>("Zusatztext")
                        .HasMaxLength(2147483647)
                        .HasColumnType("nvarchar(max)");

                    // Indexes on MengeneinheitNr, SteuerschlWA, SteuerschlWE and WarengruppeNr
                    // back the foreign keys set up below. The index on Text1 serves searches by
                    // the first text line and does not enforce uniqueness.
                    b.HasKey("ArtNr");

                    b.HasIndex("MengeneinheitNr");

                    b.HasIndex("SteuerschlWA");

                    b.HasIndex("SteuerschlWE");

                    b.HasIndex("Text1");

                    b.HasIndex("WarengruppeNr");

                    b.ToTable("Artikel", (string)null);
                });

            // ArtikelPreis has no surrogate id: the row is identified by ArtNr, Preisgruppe and
            // Preisliste together. Example: ("A100", 1, 2) and ("A100", 2, 1) are distinct prices,
            // while a second ("A100", 1, 2) fails on the key. Both byte parts range from 0 to 255.
            // EF rejects changing a key property of a tracked entity, so moving a price to another
            // group or list means deleting the row and adding a new one.
            modelBuilder.Entity("NorbeVio.Domain.ArtikelPreis", b =>
                {
                    b.Property<string>("ArtNr")
                        .HasMaxLength(25)
                        .HasColumnType("nvarchar(25)");

                    b.Property<byte>("Preisgruppe")
                        .HasColumnType("tinyint");

                    b.Property<byte>("Preisliste")
                        .HasColumnType("tinyint");

                    b.Property<decimal>("Preis")
                        .HasPrecision(12, 4)
                        .HasColumnType("decimal(12,4)");

                    b.HasKey("ArtNr", "Preisgruppe", "Preisliste");

                    b.ToTable("ArtikelPreis", (string)null);
                });

            // ArtikelSet links a set article, SetArtNr, which is required, to a component article,
            // ArtNr, which is optional, with Menge in decimal(12,3). The index on SetArtNr and
            // PosNr returns a set's lines in position order. Because it is not unique, two lines
            // of one set may carry the same PosNr.
            modelBuilder.Entity("NorbeVio.Domain.ArtikelSet", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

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

                    b.Property<string>("SetArtNr")
                        .IsRequired()
                        .HasMaxLength(25)
                        .HasColumnType("nvarchar(25)");

                    // Spalte is a char(1), padded to one character like the other single-character
                    // codes.
                    b.Property<string>("Spalte")
                        .HasMaxLength(60)
                        .HasColumnType("char(1)");

                    b.Property<decimal?>("VkPreis")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    b.HasKey("Id");

                    b.HasIndex("ArtNr");

                    b.HasIndex("SetArtNr", "PosNr");

                    b.ToTable("ArtikelSet", (string)null);
                });

            // Bank maps to the table Banken, not Bank, which matters for raw SQL. Nr is supplied
            // by the application.
            modelBuilder.Entity("NorbeVio.Domain.Bank", b =>
                {
                    b.Property<int>("Nr")
                        .HasColumnType("int");

                    b.Property<string>("Bic")
                        .HasMaxLength(11)
                        .HasColumnType("nvarchar(11)");

                    b.Property<string>("Blz")
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    // Land is a required non-Unicode varchar(2) with database default "DE".
                    // Because of ValueGeneratedOnAdd with a default value, EF leaves the column
                    // out of the INSERT when the property still holds its CLR default, null. In
                    // that case SQL Server fills in "DE"; an explicitly set value is sent as
                    // given.
                    b.Property<string>("Land")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(2)
                        .IsUnicode(false)
                        .HasColumnType("varchar(2)")
                        .HasDefaultValue("DE");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.Property<string>("Ort")
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)");

                    b.Property<string>("Plz")
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.HasKey("Nr");

                    // Bic gets a non-unique index, so several bank rows may share one BIC.
                    b.HasIndex("Bic");

                    // Composite index with Land leading and then Blz: it serves lookups of a bank
                    // code within one country, but a search on Blz alone cannot seek on it.
                    b.HasIndex("Land", "Blz");

                    b.ToTable("Banken", (string)null);
                });

            // Beleg carries its own copies of name, address, delivery address and condition fields
            // next to AdrNr and LieferadresseId. Later changes to an Adresse or Lieferadresse
            // therefore do not alter what a saved document stores. Id is an identity assigned on
            // insert, while the document number lives separately in BelegNr.
            modelBuilder.Entity("NorbeVio.Domain.Beleg", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("AHausId")
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    // Money amounts on the document are decimal(12,2). The non-nullable ones, such
                    // as AbschlaegeBrutto, Rohertrag and the Summe columns, store 0 when nothing
                    // is set.
                    b.Property<decimal>("AbschlaegeBrutto")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    b.Property<int?>("AbschlagNr")
                        .HasColumnType("int");

                    b.Property<int?>("AbschlagProz")
                        .HasColumnType("int");

                    b.Property<int?>("AdrNr")
                        .HasColumnType("int");

                    b.Property<int?>("AdressgruppeNr")
                        .HasColumnType("int");

                    // AltBelegart and AltIBelNr are plain text columns without any relationship,
                    // so the database does not check them against the Belegart table or other
                    // documents.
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

                    b.Property<int>("BelegNr")
                        .HasColumnType("int");

                    // Belegart is a required varchar(3), the same type as the Code key of the
                    // Belegart table, but no foreign key links them. Any three-character value is
                    // accepted.
                    b.Property<string>("Belegart")
                        .IsRequired()
                        .HasColumnType("varchar(3)");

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
                        .HasMaxLength(2147483647)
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

                    b.Property<bool>("IstAbschlagsbeleg")
                        .HasColumnType("bit");

                    b.Property<bool>("IstSchlussrechnung")
                        .HasColumnType("bit");

                    b.Property<string>("Kopftext")
                        .HasMaxLength(2147483647)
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
                        .HasMaxLength(2147483647)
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

                    b.Property<decimal>("Rohertrag")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    // Concurrency token as on Adresse. An update to a Beleg that another session
                    // saved after it was loaded throws instead of silently overwriting totals or
                    // status.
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

                    // Status and Steuerberechnung are required char(1) codes, so an empty string
                    // is stored as one space. A null value makes the insert fail.
                    b.Property<string>("Status")
                        .IsRequired()
                        .HasColumnType("char(1)");

                    b.Property<string>("Steuerberechnung")
                        .IsRequired()
                        .HasColumnType("char(1)");

                    b.Property<int?>("StornoBelegId")
                        .HasColumnType("int");

                    b.Property<string>("Strasse")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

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

                    b.Property<decimal?>("Versandbetrag")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    b.Property<int?>("WaehrungNr")
                        .HasColumnType("int");

                    // Waehrungsfaktor is decimal(12,5): up to 9,999,999.99999 with five decimals,
                    // so 1.08 is stored as 1.08000.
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

                    // The single-column indexes on LieferadresseId, MaklerNr, StornoBelegId and
                    // WaehrungNr back the foreign keys configured below.
                    b.HasKey("Id");

                    b.HasIndex("LieferadresseId");

                    b.HasIndex("MaklerNr");

                    b.HasIndex("StornoBelegId");

                    b.HasIndex("WaehrungNr");

                    // Unique over Belegart and BelegNr, so numbers repeat only across document
                    // types. Example: "RE" 1001 and "LS" 1001 can coexist, but a second "RE" 1001
                    // fails with a duplicate-key error.
                    b.HasIndex("Belegart", "BelegNr")
                        .IsUnique();

                    // The Belegart plus Belegdatum and Belegart plus Status indexes serve listing
                    // one document type by date or by status. Neither is unique.
                    b.HasIndex("Belegart", "Belegdatum");

                    b.HasIndex("Belegart", "Status");

                    // AdrNr leads this index, so it also covers the AdrNr foreign key and no
                    // separate AdrNr index is needed. It also returns one address's documents of
                    // one type in date order.
                    b.HasIndex("AdrNr", "Belegart", "Belegdatum");

                    b.ToTable("Beleg", (string)null);
                });

            // BelegAbschlagAbzug stores, for the document in BelegId, one deduction that refers to
            // the document in AbschlagBelegId. It keeps copies of that document's number, date and
            // Netto, MwSt and Brutto amounts at decimal(12,2). Both ids are required, and each has
            // its own index for the two foreign keys below.
            modelBuilder.Entity("NorbeVio.Domain.BelegAbschlagAbzug", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<int>("AbschlagBelegId")
                        .HasColumnType("int");

                    b.Property<int?>("AbschlagNr")
                        .HasColumnType("int");

                    b.Property<int>("BelegId")
                        .HasColumnType("int");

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

                    b.HasKey("Id");

                    b.HasIndex("AbschlagBelegId");

                    b.HasIndex("BelegId");

                    b.ToTable("BelegAbschlagAbzug", (string)null);
                });

            // BelegPosition rows belong to one Beleg through the required BelegId. Quantities use
            // decimal(12,3), unit prices decimal(12,4) and totals decimal(12,2). Id is an
            // identity, while the line's place in the document is kept in PosNr.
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

                    // ArtText allows 200 characters and EanCode 14, while Artikel's Text1 allows
                    // 60 and its EanCode 25. An article EAN longer than 14 characters cannot be
                    // copied into a line unchanged.
                    b.Property<string>("ArtText")
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    b.Property<string>("Artikelgruppe")
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)");

                    b.Property<int>("BelegId")
                        .HasColumnType("int");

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

                    // Erfassungsart is a tinyint, 0 to 255, and is part of the unique line index
                    // below.
                    b.Property<byte>("Erfassungsart")
                        .HasColumnType("tinyint");

                    b.Property<bool>("Erledigt")
                        .HasColumnType("bit");

                    b.Property<string>("ErloesKonto")
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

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
                        .HasMaxLength(2147483647)
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("Liefertermin")
                        .HasColumnType("date");

                    b.Property<decimal>("Menge")
                        .HasPrecision(12, 3)
                        .HasColumnType("decimal(12,3)");

                    b.Property<int?>("MengeneinheitNr")
                        .HasColumnType("int");

                    b.Property<string>("Notiz")
                        .HasMaxLength(2147483647)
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

                    // RohertragProz is decimal(7,2), wider than the other percentages: it reaches
                    // 99,999.99, so a margin of 1500.00 percent fits here where decimal(5,2) would
                    // overflow.
                    b.Property<decimal?>("RohertragProz")
                        .HasPrecision(7, 2)
                        .HasColumnType("decimal(7,2)");

                    b.Property<bool>("Skontofaehig")
                        .HasColumnType("bit");

                    // Steuersatz is a required decimal(5,2) on every line, so a line without a
                    // rate stores 0.00.
                    b.Property<decimal>("Steuersatz")
                        .HasPrecision(5, 2)
                        .HasColumnType("decimal(5,2)");

                    b.Property<string>("TextIntern")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.Property<decimal?>("UrGesamtbetrag")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    b.Property<decimal?>("UrMenge")
                        .HasPrecision(12, 3)
                        .HasColumnType("decimal(12,3)");

                    // Zeilenart is a required char(1); Zeilendruck is an optional char(1). Both
                    // are padded to one character.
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

                    // Unique over BelegId, Erfassungsart and PosNr. Within one document, the same
                    // PosNr may appear once for each Erfassungsart value but never twice for the
                    // same one. Example: (7, 0, 1) and (7, 1, 1) coexist, while a second (7, 0, 1)
                    // fails. BelegId leads, so the index also backs the foreign key to Beleg.
                    b.HasIndex("BelegId", "Erfassungsart", "PosNr")
                        .IsUnique();

                    b.ToTable("BelegPosition", (string)null);
                });

            // BelegSteuer holds one row per document and tax rate, keyed by BelegId and Steuersatz
            // together. Example: a document with lines at 19.00 and 7.00 has two rows; a second
            // 19.00 row fails on the key. Because the rate is decimal(5,2), 19 and 19.00 are the
            // same key value.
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

                    b.HasKey("BelegId", "Steuersatz");

                    b.ToTable("BelegSteuer", (string)null);
                });

            // BelegVerknuepfung links two documents. The pair of ids is the key, so each directed
            // link exists once, while (A, B) and (B, A) are distinct rows. The key's index leads
            // with VonBelegId, so NachBelegId gets its own index for lookups and delete checks
            // from the other side.
            modelBuilder.Entity("NorbeVio.Domain.BelegVerknuepfung", b =>
                {
                    b.Property<int>("VonBelegId")
                        .HasColumnType("int");

                    b.Property<int>("NachBelegId")
                        .HasColumnType("int");

                    b.HasKey("VonBelegId", "NachBelegId");

                    b.HasIndex("NachBelegId");

                    b.ToTable("BelegVerknuepfung", (string)null);
                });

            // BelegZahlung allows any number of payment rows per document through the non-unique
            // BelegId index. Betrag and Skonto are non-nullable decimal(12,2), storing 0 when
            // unset, and Datum is an optional date.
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

                    b.Property<int?>("GutschriftNr")
                        .HasColumnType("int");

                    b.Property<decimal>("Skonto")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    b.Property<string>("Zahlart")
                        .HasColumnType("char(1)");

                    b.HasKey("Id");

                    b.HasIndex("BelegId");

                    b.ToTable("BelegZahlung", (string)null);
                });

            // BelegartEintrag maps to the table Belegart, keyed by a caller-chosen varchar(3)
            // Code. Bereich is a required char(1), and Reihenfolge is a tinyint that orders the
            // entries.
            modelBuilder.Entity("NorbeVio.Domain.BelegartEintrag", b =>
                {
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

                    b.Property<byte>("Reihenfolge")
                        .HasColumnType("tinyint");

                    b.HasKey("Code");

                    b.ToTable("Belegart", (string)null);

                    // Seed rows are part of the model: EF compares them with the previous model
                    // and emits insert, update or delete operations in the next migration when
                    // they change. Rows added at runtime are not touched by this. The rows are
                    // anonymous objects keyed by Code, and the Reihenfolge values run from 1 to 7
                    // in the listed order.
                    b.HasData(
                        new { Code = "AN", AltCode = "a", Bereich = "V", Bezeichnung = "Angebot", Reihenfolge = (byte)1 },
                        new { Code = "AU", AltCode = "f", Bereich = "V", Bezeichnung = "Auftrag", Reihenfolge = (byte)2 },
                        new { Code = "LS", AltCode = "l", Bereich = "V", Bezeichnung = "Lieferschein", Reihenfolge = (byte)3 },
                        new { Code = "RE", AltCode = "r", Bereich = "V", Bezeichnung = "Rechnung", Reihenfolge = (byte)4 },
                        new { Code = "AR", AltCode = "c", Bereich = "V", Bezeichnung = "Abschlagsrechnung", Reihenfolge = (byte)5 },
                        new { Code = "GU", AltCode = "g", Bereich = "V", Bezeichnung = "Gutschrift", Reihenfolge = (byte)6 },
                        new { Code = "IN", AltCode = "i", Bereich = "V", Bezeichnung = "Interner Beleg", Reihenfolge = (byte)7 });
                });

            // Benutzer uses a caller-chosen Nr. Aktiv is a non-nullable bit, so a user saved
            // without a value stores false. LetzteAnmeldung is optional.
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

                    // On SQL Server a plain unique index admits only one NULL, so the filter keeps
                    // rows without a login out of the index. Example: any number of users may have
                    // no WindowsLogin, but two users with the same non-null login are rejected.
                    b.HasIndex("WindowsLogin")
                        .IsUnique()
                        .HasFilter("[WindowsLogin] IS NOT NULL");

                    b.ToTable("Benutzer", (string)null);
                });

            // Firma is keyed by an Id that the application supplies. It holds company master data
            // along with mail and SMTP settings and output paths. SmtpPort is optional and SmtpSsl
            // is a non-nullable bit.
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

                    b.Property<string>("LandIso")
                        .IsRequired()
                        .HasMaxLength(60)
                        .HasColumnType("char(2)");

                    b.Property<string>("MailBetreff")
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    b.Property<bool>("MailKopieAnAbsender")
                        .HasColumnType("bit");

                    // MailText is nvarchar(4000), the longest fixed length SQL Server allows for
                    // nvarchar; going above it would require max.
                    b.Property<string>("MailText")
                        .HasMaxLength(4000)
                        .HasColumnType("nvarchar(4000)");

                    b.Property<int>("MailVersand")
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    b.Property<string>("Notiz")
                        .HasMaxLength(2147483647)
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

                    b.Property<string>("Rechnungshinweis")
                        .HasMaxLength(1000)
                        .HasColumnType("nvarchar(1000)");

                    b.Property<string>("Registergericht")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.Property<byte[]>("RowVer")
                        .IsConcurrencyToken()
                        .IsRequired()
                        .ValueGeneratedOnAddOrUpdate()
                        .HasColumnType("rowversion");

                    b.Property<string>("SmtpAbsender")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    b.Property<string>("SmtpBenutzer")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    b.Property<int?>("SmtpPort")
                        .HasColumnType("int");

                    b.Property<string>("SmtpServer")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    b.Property<bool>("SmtpSsl")
                        .HasColumnType("bit");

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

                    b.ToTable("Firma", (string)null);
                });

            // FirmaBank rows have an identity Id, a required Bankname and IBAN of up to 34
            // characters, and a tinyint Reihenfolge for ordering. No relationship to Firma is
            // configured.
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

                    b.Property<string>("IBAN")
                        .IsRequired()
                        .HasMaxLength(34)
                        .HasColumnType("nvarchar(34)");

                    b.Property<byte>("Reihenfolge")
                        .HasColumnType("tinyint");

                    b.HasKey("Id");

                    b.ToTable("FirmaBank", (string)null);
                });

            // Formular stores binary form data: Frx is required varbinary(max) and Frt optional.
            // ImportiertAm is required. The unique index on Name rejects a second form with the
            // same name, so re-importing a form with an existing name means updating that row.
            modelBuilder.Entity("NorbeVio.Domain.Formular", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Bezeichnung")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    b.Property<byte[]>("Frt")
                        .HasColumnType("varbinary(max)");

                    b.Property<byte[]>("Frx")
                        .IsRequired()
                        .HasColumnType("varbinary(max)");

                    b.Property<string>("Herkunft")
                        .HasMaxLength(260)
                        .HasColumnType("nvarchar(260)");

                    b.Property<DateTime>("ImportiertAm")
                        .HasColumnType("datetime2");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("Formular", (string)null);
                });

            // FormularBild stores binary data under a unique Name of up to 260 characters, so
            // adding a second entry with an existing name fails on the index.
            modelBuilder.Entity("NorbeVio.Domain.FormularBild", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<byte[]>("Daten")
                        .IsRequired()
                        .HasColumnType("varbinary(max)");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(260)
                        .HasColumnType("nvarchar(260)");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("FormularBild", (string)null);
                });

            // This entry matches the FormularKunde table created in Up. Its presence in the target
            // model is what keeps the next migration from creating the table again. The physical
            // column order follows Up, not the listing here.
            modelBuilder.Entity("NorbeVio.Domain.FormularKunde", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<int>("AdrNr")
                        .HasColumnType("int");

                    b.Property<byte>("AnzahlKopie")
                        .HasColumnType("tinyint");

                    b.Property<byte>("AnzahlOriginal")
                        .HasColumnType("tinyint");

                    b.Property<string>("Belegart")
                        .IsRequired()
                        .HasColumnType("varchar(3)");

                    b.HasKey("Id");

                    b.HasIndex("Belegart", "AdrNr")
                        .IsUnique();

                    b.ToTable("FormularKunde", (string)null);
                });

            // FormularZuordnung rows name a form by text in Formular, up to 60 characters like
            // Formular.Name, without a foreign key. Any name is accepted, and renaming a Formular
            // does not update these rows.
            modelBuilder.Entity("NorbeVio.Domain.FormularZuordnung", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<int?>("AdrNr")
                        .HasColumnType("int");

                    b.Property<string>("Belegart")
                        .IsRequired()
                        .HasColumnType("varchar(3)");

                    b.Property<byte>("Exemplare")
                        .HasColumnType("tinyint");

                    b.Property<string>("Formular")
                        .IsRequired()
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.Property<byte>("Reihenfolge")
                        .HasColumnType("tinyint");

                    b.HasKey("Id");

                    // The filter keeps rows with a null AdrNr out of the unique index, so
                    // (Belegart, Reihenfolge) is unique only among rows that carry an address.
                    // Example: two rows ("RE", null, 1) are both accepted, while two rows ("RE",
                    // 1000, 1) are not.
                    b.HasIndex("Belegart", "AdrNr", "Reihenfolge")
                        .IsUnique()
                        .HasFilter("[AdrNr] IS NOT NULL");

                    b.ToTable("FormularZuordnung", (string)null);
                });

            // This entry matches the Formularvorlage table created in Up, including the filtered
            // unique index on Belegart. It has no concurrency token, so when two sessions update
            // the same row, both saves succeed and the later values remain.
            modelBuilder.Entity("NorbeVio.Domain.Formularvorlage", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<bool>("Aktiv")
                        .HasColumnType("bit");

                    b.Property<byte>("AnzahlKopie")
                        .HasColumnType("tinyint");

                    b.Property<byte>("AnzahlOriginal")
                        .HasColumnType("tinyint");

                    b.Property<string>("Belegart")
                        .IsRequired()
                        .HasColumnType("varchar(3)");

                    b.Property<DateTime>("GeaendertAm")
                        .HasColumnType("datetime2");

                    b.Property<string>("Herkunft")
                        .HasMaxLength(260)
                        .HasColumnType("nvarchar(260)");

                    b.Property<string>("Inhalt")
                        .IsRequired()
                        .HasMaxLength(2147483647)
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.HasKey("Id");

                    b.HasIndex("Belegart")
                        .IsUnique()
                        .HasFilter("[Aktiv] = 1");

                    b.ToTable("Formularvorlage", (string)null);
                });

            // Lieferadresse rows have an identity Id and a required AdrNr to their Adresse, and
            // they carry their own RowVer concurrency token. Steuerschluessel here is a plain
            // nullable int without a relationship.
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

                    b.Property<int?>("AltNr")
                        .HasColumnType("int");

                    b.Property<string>("Bemerkung")
                        .HasMaxLength(2147483647)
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

                    b.Property<byte[]>("RowVer")
                        .IsConcurrencyToken()
                        .IsRequired()
                        .ValueGeneratedOnAddOrUpdate()
                        .HasColumnType("rowversion");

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

                    b.HasIndex("AdrNr");

                    b.ToTable("Lieferadresse", (string)null);
                });

            // Lieferbedingung uses a caller-chosen Nr with a required Bezeichnung of up to 50
            // characters. Adresse and Beleg keep their Lieferbedingung as free nvarchar(60) text
            // rather than a key to this table.
            modelBuilder.Entity("NorbeVio.Domain.Lieferbedingung", b =>
                {
                    b.Property<int>("Nr")
                        .HasColumnType("int");

                    b.Property<string>("Bezeichnung")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)");

                    b.HasKey("Nr");

                    b.ToTable("Lieferbedingung", (string)null);

                    // Seeded with Nr 1 to 6, so rows added by the application must use other
                    // numbers or the insert fails on the primary key.
                    b.HasData(
                        new { Nr = 1, Bezeichnung = "frei Baustelle" },
                        new { Nr = 2, Bezeichnung = "frei Haus" },
                        new { Nr = 3, Bezeichnung = "ab Werk" },
                        new { Nr = 4, Bezeichnung = "ab Lager" },
                        new { Nr = 5, Bezeichnung = "unfrei" },
                        new { Nr = 6, Bezeichnung = "Abholung durch Kunden" });
                });

            // Makler uses a caller-chosen Nr and its own concurrency token. Addresses and
            // documents refer to it through MaklerNr with restricting delete rules.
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
                        .HasMaxLength(2147483647)
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Ort")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.Property<string>("Plz")
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.Property<string>("ProvisionOhneFracht")
                        .HasMaxLength(60)
                        .HasColumnType("char(1)");

                    b.Property<decimal?>("ProvisionProz")
                        .HasPrecision(5, 2)
                        .HasColumnType("decimal(5,2)");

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

                    b.ToTable("Makler", (string)null);
                });

            // Mengeneinheit requires both Bezeichnung and UneceCode, each non-null; Kurzname is
            // optional.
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

                    b.Property<string>("UneceCode")
                        .IsRequired()
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.HasKey("Nr");

                    b.ToTable("Mengeneinheit", (string)null);
                });

            // Nummernkreis has at most one row per Belegart, since that varchar(3) code is the
            // key, and NaechsteNr is a non-nullable int. Its largest value is 2,147,483,647, the
            // same limit as Beleg.BelegNr.
            modelBuilder.Entity("NorbeVio.Domain.Nummernkreis", b =>
                {
                    b.Property<string>("Belegart")
                        .HasColumnType("varchar(3)");

                    b.Property<int>("NaechsteNr")
                        .HasColumnType("int");

                    b.HasKey("Belegart");

                    b.ToTable("Nummernkreis", (string)null);
                });

            // Steuerschluessel keeps a required decimal(5,2) Steuersatz and nullable account
            // numbers as ints. Berechnung is an optional tinyint.
            modelBuilder.Entity("NorbeVio.Domain.Steuerschluessel", b =>
                {
                    b.Property<int>("Nr")
                        .HasColumnType("int");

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

                    b.Property<decimal>("Steuersatz")
                        .HasPrecision(5, 2)
                        .HasColumnType("decimal(5,2)");

                    b.Property<int?>("ZwischenKonto")
                        .HasColumnType("int");

                    b.HasKey("Nr");

                    b.ToTable("Steuerschluessel", (string)null);
                });

            // Versandart has a caller-chosen Nr and a required Bezeichnung1. Its optional
            // SteuerschluesselNr is indexed and linked below with a restricting delete rule.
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

                    b.HasIndex("SteuerschluesselNr");

                    b.ToTable("Versandart", (string)null);
                });

            // Waehrung stores Kurs as decimal(12,5) and Nachkommastellen as a tinyint, 0 to 255.
            // IstEuro is a non-nullable bit.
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

                    b.Property<decimal?>("Kurs")
                        .HasPrecision(12, 5)
                        .HasColumnType("decimal(12,5)");

                    b.Property<string>("Kurz")
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)");

                    b.Property<byte>("Nachkommastellen")
                        .HasColumnType("tinyint");

                    b.HasKey("Nr");

                    b.ToTable("Waehrung", (string)null);
                });

            // Warengruppe is keyed by an nvarchar(5) Nr, the type that Artikel.WarengruppeNr
            // refers to. Its Vorgabe flags are non-nullable bits, so a new row without values
            // stores false for each.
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

                    b.ToTable("Warengruppe", (string)null);
                });

            // Zahlungskondition holds day counts as nullable ints and percentages as decimal(5,2),
            // plus optional unbounded Text.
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
                        .HasMaxLength(2147483647)
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Nr");

                    b.ToTable("Zahlungskondition", (string)null);
                });

            // A second Entity call for the same type adds relationships to the configuration
            // above; EF merges both calls into one entity type. All five links are optional and
            // use Restrict, so the database rejects deleting, for example, a Makler that any
            // address still refers to. Setting the address's MaklerNr to null first allows the
            // delete.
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

                    // Passing null as the navigation name means Adresse has no navigation property
                    // for Versandart or Waehrung. The link exists only as the foreign key value.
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

                    // These calls mark Adressgruppe, Makler and Zahlungskondition as the
                    // navigation properties of the relationships above, so they can be loaded with
                    // Include.
                    b.Navigation("Adressgruppe");

                    b.Navigation("Makler");

                    b.Navigation("Zahlungskondition");
                });

            modelBuilder.Entity("NorbeVio.Domain.Ansprechpartner", b =>
                {
                    // Cascade delete: deleting an Adresse deletes its Ansprechpartner rows in the
                    // database. The relationship is required, so a contact cannot exist without an
                    // address.
                    b.HasOne("NorbeVio.Domain.Adresse", null)
                        .WithMany("AnsprechpartnerListe")
                        .HasForeignKey("AdrNr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
                {
                    // Artikel has two optional links to Steuerschluessel, through SteuerschlWA,
                    // which has a navigation, and through SteuerschlWE, which has none. It also
                    // links to Mengeneinheit and Warengruppe. Every one of them uses Restrict, so
                    // a referenced tax key, unit or goods group cannot be deleted while an article
                    // uses it.
                    b.HasOne("NorbeVio.Domain.Mengeneinheit", "Mengeneinheit")
                        .WithMany()
                        .HasForeignKey("MengeneinheitNr")
                        .OnDelete(DeleteBehavior.Restrict);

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

            modelBuilder.Entity("NorbeVio.Domain.ArtikelPreis", b =>
                {
                    // Deleting an Artikel cascades to all its ArtikelPreis rows, reachable through
                    // the Preise collection.
                    b.HasOne("NorbeVio.Domain.Artikel", null)
                        .WithMany("Preise")
                        .HasForeignKey("ArtNr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("NorbeVio.Domain.ArtikelSet", b =>
                {
                    // ArtikelSet points to Artikel twice. The optional component link through
                    // ArtNr uses Restrict, so an article used as a component cannot be deleted
                    // while it appears in a set. The required owner link through SetArtNr
                    // cascades, so deleting a set article removes all its SetPositionen lines.
                    b.HasOne("NorbeVio.Domain.Artikel", "Komponente")
                        .WithMany()
                        .HasForeignKey("ArtNr")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("NorbeVio.Domain.Artikel", null)
                        .WithMany("SetPositionen")
                        .HasForeignKey("SetArtNr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Komponente");
                });

            modelBuilder.Entity("NorbeVio.Domain.Beleg", b =>
                {
                    // Every link from Beleg uses Restrict. An Adresse, Lieferadresse, Makler or
                    // Waehrung still referenced by a document cannot be deleted. The same holds
                    // for a Beleg named as another document's StornoBelegId.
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

                    // A self-referencing link: StornoBelegId points to another row of Beleg, with
                    // no navigation property on either side.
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

            modelBuilder.Entity("NorbeVio.Domain.BelegAbschlagAbzug", b =>
                {
                    // The two links from BelegAbschlagAbzug to Beleg behave differently. Deleting
                    // the document in BelegId cascades to its Abzuege rows. The document
                    // referenced through AbschlagBelegId cannot be deleted while any such row
                    // still points to it.
                    b.HasOne("NorbeVio.Domain.Beleg", null)
                        .WithMany()
                        .HasForeignKey("AbschlagBelegId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.HasOne("NorbeVio.Domain.Beleg", null)
                        .WithMany("Abzuege")
                        .HasForeignKey("BelegId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("NorbeVio.Domain.BelegPosition", b =>
                {
                    // Deleting a Beleg cascades to its Positionen. A Mengeneinheit used by any
                    // position cannot be deleted because of the restricting link.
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

            modelBuilder.Entity("NorbeVio.Domain.BelegSteuer", b =>
                {
                    // Deleting a Beleg cascades to its BelegSteuer rows, available through the
                    // Steuern collection.
                    b.HasOne("NorbeVio.Domain.Beleg", null)
                        .WithMany("Steuern")
                        .HasForeignKey("BelegId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("NorbeVio.Domain.BelegVerknuepfung", b =>
                {
                    // Both ends of a BelegVerknuepfung use Restrict. A linked document cannot be
                    // deleted until every link row naming it, on either side, is removed first.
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

            modelBuilder.Entity("NorbeVio.Domain.BelegZahlung", b =>
                {
                    // Deleting a Beleg cascades to its payment rows, reachable through Zahlungen.
                    b.HasOne("NorbeVio.Domain.Beleg", null)
                        .WithMany("Zahlungen")
                        .HasForeignKey("BelegId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("NorbeVio.Domain.Lieferadresse", b =>
                {
                    // Deleting an Adresse cascades to its Lieferadressen. A delivery address still
                    // referenced by a Beleg blocks that cascade through the restricting Beleg
                    // link, so the whole delete fails.
                    b.HasOne("NorbeVio.Domain.Adresse", null)
                        .WithMany("Lieferadressen")
                        .HasForeignKey("AdrNr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("NorbeVio.Domain.Versandart", b =>
                {
                    // A Steuerschluessel used by any Versandart cannot be deleted, because the
                    // link uses Restrict.
                    b.HasOne("NorbeVio.Domain.Steuerschluessel", null)
                        .WithMany()
                        .HasForeignKey("SteuerschluesselNr")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            // These final calls declare the collection navigations on the principal side that the
            // WithMany calls above named. This lets an Adresse load its AnsprechpartnerListe and
            // Lieferadressen.
            modelBuilder.Entity("NorbeVio.Domain.Adresse", b =>
                {
                    b.Navigation("AnsprechpartnerListe");

                    b.Navigation("Lieferadressen");
                });

            // Artikel exposes its price rows as Preise and its set lines as SetPositionen, both
            // filled by the cascading relationships above.
            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
                {
                    b.Navigation("Preise");

                    b.Navigation("SetPositionen");
                });

            // Beleg exposes four dependent collections, and all of them cascade on delete. When
            // they are loaded and tracked, EF also marks their entries deleted when the Beleg is
            // deleted.
            modelBuilder.Entity("NorbeVio.Domain.Beleg", b =>
                {
                    b.Navigation("Abzuege");

                    b.Navigation("Positionen");

                    b.Navigation("Steuern");

                    b.Navigation("Zahlungen");
                });
#pragma warning restore 612, 618
        }
    }
}
