/*
 * Adds a nullable BildPfad text column of up to 260 characters to the Firma table, and removes it
 * again when the database is rolled back. It also records the complete entity model as it stands
 * once that column exists. EF Core's migrator calls Up when it moves the database forward past
 * this migration and Down when it moves it back below it, so the two must stay exact inverses.
 * BuildTargetModel rebuilds every entity, key, index and relationship from string names. The
 * migrator hands that model to the SQL generator when it turns Up's operations into commands.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace NorbeVio.Data.Migrations
{
    /// <summary>
    /// Binds the migration to FakturaDbContext, so it is only found when that context's migrations
    /// are listed or applied. The Migration attribute sets the identifier used to sort it against
    /// the other migrations and, once applied, to record it in the migration history table. If the
    /// identifier changes after the migration has run, the history row no longer matches. The
    /// migrator would then treat it as pending and try to add BildPfad again, which fails because
    /// the column already exists.
    /// </summary>
    [DbContext(typeof(FakturaDbContext))]
    [Migration("20261029085358_FirmaBildPfad")]
    public class FirmaBildPfad : Migration
    {
        /// <summary>
        /// Adds the column without a default value. Because it is nullable, existing Firma rows
        /// simply receive NULL and need no backfill, so readers must expect NULL for every company
        /// that has no path yet. nvarchar stores Unicode, so up to 260 characters of any script
        /// fit. A longer value makes SQL Server reject the insert or update with a truncation error
        /// rather than shortening it.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The explicit type decides the column definition sent to SQL Server. maxLength
            // repeats the same 260, so the operation agrees with the HasMaxLength(260) recorded
            // for BildPfad in the Firma block of the target model.
            migrationBuilder.AddColumn<string>(
                name: "BildPfad",
                table: "Firma",
                type: "nvarchar(260)",
                maxLength: 260,
                nullable: true);
        }

        /// <summary>
        /// Drops the column together with every path stored in it, so going back below this
        /// migration loses that data. Applying Up again afterwards recreates the column empty, with
        /// NULL in every row.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Only the table and column names are needed. If any other database object depends on
            // BildPfad, SQL Server refuses the drop and the rollback stops with an error.
            migrationBuilder.DropColumn(
                name: "BildPfad",
                table: "Firma");
        }

        /// <summary>
        /// Describes the whole model, not only Firma, because the migrator needs the complete state
        /// of the database after Up. Entities are named by strings instead of CLR types, so this
        /// description stays fixed even when the domain classes change later. The calls come in
        /// three passes: first columns, keys, indexes and tables, then foreign keys, then
        /// collection navigations. Repeated Entity calls with the same name add to one entity; they
        /// do not replace it.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "10.0.12")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Makes IDENTITY the SQL Server default for key properties the model marks as
            // generated on add. Keys declared below without ValueGeneratedOnAdd, such as
            // Adresse.AdrNr, Firma.Id and the many Nr keys, are not generated at all. The
            // application must therefore assign them before inserting, and a second row with an
            // existing number fails on the primary key.
            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

            // Address master table. Besides name and postal fields it holds bank data, discounts,
            // payment terms, tax settings and e-invoicing identifiers directly in its columns. Its
            // nullable ...Nr columns point into lookup tables, and the relationship pass further
            // down wires those links.
            modelBuilder.Entity("NorbeVio.Domain.Adresse", b =>
                {
                    // No ValueGeneratedOnAdd, so the application chooses every AdrNr.
                    // Ansprechpartner, Lieferadresse, Beleg, FormularKunde and FormularZuordnung
                    // all carry a column of this name. In this model only the first three are tied
                    // to Adresse by a foreign key.
                    b.Property<int>("AdrNr")
                        .HasColumnType("int");

                    b.Property<string>("AHausId")
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    // Required and exactly one fixed-width character; SQL Server rejects a longer
                    // value. AdressTyp also leads the composite index with AdrNr near the end of
                    // this block.
                    b.Property<string>("AdressTyp")
                        .IsRequired()
                        .HasColumnType("char(1)");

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

                    // smallint holds whole numbers from -32768 to 32767, so a larger bank number
                    // cannot be stored here. The Banken table further down uses an int key.
                    b.Property<short?>("BankNr")
                        .HasColumnType("smallint");

                    b.Property<string>("Bankname")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    // 2147483647 is int.MaxValue, EF Core's marker for unlimited text, and it is
                    // paired with nvarchar(max). The same pair appears on every free-text note
                    // column in this model.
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

                    // datetime2 keeps the time of day. ErstelltAm and GeaendertAm therefore hold
                    // full timestamps, unlike the date-only columns used for document dates
                    // elsewhere.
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

                    // 34 characters is the longest an IBAN can be, and 11 in the BIC column above
                    // is the longest form of a BIC. Spaces typed for readability count toward
                    // these limits.
                    b.Property<string>("IBAN")
                        .HasMaxLength(34)
                        .HasColumnType("nvarchar(34)");

                    b.Property<string>("ILN")
                        .HasMaxLength(15)
                        .HasColumnType("nvarchar(15)");

                    b.Property<int?>("Kilometer")
                        .HasColumnType("int");

                    // Precision 12 with scale 2 leaves ten digits before the point, so the largest
                    // storable amount is 9999999999.99. A bigger value makes SQL Server raise an
                    // arithmetic overflow when it is saved.
                    b.Property<decimal?>("Kreditlimit")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    // Kurzname is required here and gets a non-unique index below. Two addresses
                    // may therefore share a short name, and lookups by it can return several rows.
                    b.Property<string>("Kurzname")
                        .IsRequired()
                        .HasMaxLength(20)
                        .HasColumnType("nvarchar(20)");

                    b.Property<string>("Land")
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.Property<string>("LandArt")
                        .HasColumnType("char(1)");

                    // char(2) is fixed width: SQL Server pads a one-letter value with a trailing
                    // space, so 'D' is read back as 'D '. Comparisons in code should expect
                    // two-character values.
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

                    // tinyint maps to byte and covers 0 to 255. Preisliste below uses the same
                    // range, so it can hold at most 256 distinct values.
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

                    // Required, and indexed without uniqueness further down, so searches by name
                    // can use the index and duplicate names are allowed.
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

                    // Percentages use decimal(5,2): three digits before the point and two after.
                    // 12.5 is stored as 12.50, 999.99 is the largest value, and 1000 overflows.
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

                    // SQL Server writes a new rowversion value on every insert and update, and EF
                    // Core reads it back after saving. As a concurrency token it is added to the
                    // WHERE clause of each UPDATE and DELETE. If another save changed the row
                    // after it was read, no row matches and SaveChanges throws
                    // DbUpdateConcurrencyException instead of overwriting. Every other RowVer
                    // column in this model works the same way.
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

                    b.Property<int?>("StdLieferAdrNr")
                        .HasColumnType("int");

                    b.Property<int?>("StdRechnungAdrNr")
                        .HasColumnType("int");

                    // Required one-character code, like AdressTyp. An address cannot be saved
                    // without a value here.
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

                    // The primary key on AdrNr; on SQL Server it is clustered unless stated
                    // otherwise, so rows are stored in AdrNr order.
                    b.HasKey("AdrNr");

                    // Each nullable foreign-key column below gets its own non-unique index.
                    // Lookups by group, broker, shipping method, currency or payment term can seek
                    // on it, and so can the database's check for referencing rows when such a
                    // lookup row is deleted.
                    b.HasIndex("AdressgruppeNr");

                    b.HasIndex("Kurzname");

                    b.HasIndex("MaklerNr");

                    b.HasIndex("Name1");

                    b.HasIndex("VersandartNr");

                    b.HasIndex("WaehrungNr");

                    b.HasIndex("ZahlungskonditionNr");

                    // Column order matters: AdressTyp leads, so the index serves filters on
                    // AdressTyp alone or on AdressTyp and AdrNr together. It does not serve a
                    // search on AdrNr alone; the primary key covers that case.
                    b.HasIndex("AdressTyp", "AdrNr");

                    // Passing a null schema leaves the table in the database's default schema.
                    // Every other entity does the same.
                    b.ToTable("Adresse", (string)null);
                });

            // Small lookup table with an application-assigned Nr and a required name of at most 30
            // characters. Adresse points to it through AdressgruppeNr, and a group that any
            // address still uses cannot be deleted.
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

            // Contact persons, each belonging to one Adresse through the required AdrNr. Deleting
            // that address deletes its contacts with it.
            modelBuilder.Entity("NorbeVio.Domain.Ansprechpartner", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    // IDENTITY with seed 1 and step 1: the first row gets 1, the next 2, and so
                    // on. EF Core leaves Id out of the INSERT and copies the number the database
                    // assigned back into the entity. Numbers used by failed or rolled-back inserts
                    // are not reused, so gaps are normal.
                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"), 1L, 1);

                    b.Property<string>("Abteilung")
                        .HasMaxLength(40)
                        .HasColumnType("nvarchar(40)");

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

                    // date stores only the calendar day. Any time part of the DateTime is dropped
                    // on save and comes back as midnight.
                    b.Property<DateTime?>("Geburtsdatum")
                        .HasColumnType("date");

                    b.Property<string>("Mobil")
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    // The only required column besides AdrNr. Every other contact detail may stay
                    // NULL.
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

            // Article master keyed by a text ArtNr of up to 25 characters, which the application
            // assigns. Quantities carry three decimals, purchase prices four, and dimensions two
            // or three. Prices per price group are kept in ArtikelPreis, and the components of set
            // articles in ArtikelSet.
            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
                {
                    b.Property<string>("ArtNr")
                        .HasMaxLength(25)
                        .HasColumnType("nvarchar(25)");

                    // Quantities use decimal(12,3): nine digits before the point and three after.
                    // 2.5 units are stored as 2.500, and the largest value is 999999999.999.
                    b.Property<decimal?>("Auftragsbestand")
                        .HasPrecision(12, 3)
                        .HasColumnType("decimal(12,3)");

                    b.Property<bool>("Bestandsfuehrung")
                        .HasColumnType("bit");

                    b.Property<decimal?>("Bestellt")
                        .HasPrecision(12, 3)
                        .HasColumnType("decimal(12,3)");

                    // The article picture path allows up to 500 characters, while the Firma
                    // BildPfad added by this migration allows 260.
                    b.Property<string>("BildPfad")
                        .HasMaxLength(500)
                        .HasColumnType("nvarchar(500)");

                    b.Property<bool>("Bonusfaehig")
                        .HasColumnType("bit");

                    // decimal(10,2) allows eight digits before the point, so dimensions reach at
                    // most 99999999.99.
                    b.Property<decimal?>("Breite")
                        .HasPrecision(10, 2)
                        .HasColumnType("decimal(10,2)");

                    b.Property<decimal?>("Dicke")
                        .HasPrecision(10, 2)
                        .HasColumnType("decimal(10,2)");

                    // Purchase prices keep four decimals. decimal(12,4) allows up to
                    // 99999999.9999, so a unit price such as 0.0125 is stored exactly, which a
                    // two-decimal column could not hold.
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

                    // Area and weight use decimal(10,3), whose largest value is 9999999.999.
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

                    // InventurDatum is date-only, so the inventory count records the day but not
                    // the time.
                    b.Property<DateTime?>("InventurDatum")
                        .HasColumnType("date");

                    b.Property<bool>("IstTextbaustein")
                        .HasColumnType("bit");

                    b.Property<decimal?>("KalkEk")
                        .HasPrecision(12, 4)
                        .HasColumnType("decimal(12,4)");

                    // Kurzname is optional for articles, unlike on Adresse, where it is required.
                    b.Property<string>("Kurzname")
                        .HasMaxLength(20)
                        .HasColumnType("nvarchar(20)");

                    b.Property<decimal?>("Laenge")
                        .HasPrecision(10, 2)
                        .HasColumnType("decimal(10,2)");

                    b.Property<decimal?>("Lagerbestand")
                        .HasPrecision(12, 3)
                        .HasColumnType("decimal(12,3)");

                    b.Property<string>("Lagerort")
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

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

                    b.Property<int>("SetBerechnung")
                        .HasColumnType("int");

                    b.Property<bool>("Skontofaehig")
                        .HasColumnType("bit");

                    // Two separate tax-key references, both pointing at Steuerschluessel with
                    // Restrict. A tax key used by any article in either column cannot be deleted.
                    b.Property<int?>("SteuerschlWA")
                        .HasColumnType("int");

                    b.Property<int?>("SteuerschlWE")
                        .HasColumnType("int");

                    // Text1 is the only required descriptive column of an article; it is indexed
                    // below without uniqueness.
                    b.Property<string>("Text1")
                        .IsRequired()
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.Property<string>("Text2")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    // A five-character text key matching the nvarchar(5) key of Warengruppe. The
                    // relationship pass ties the two with Restrict.
                    b.Property<string>("WarengruppeNr")
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)");

                    b.Property<bool>("Zusatzdruck")
                        .HasColumnType("bit");

                    b.Property<string>("Zusatztext")
                        .HasMaxLength(2147483647)
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ArtNr");

                    b.HasIndex("MengeneinheitNr");

                    b.HasIndex("SteuerschlWA");

                    b.HasIndex("SteuerschlWE");

                    // Article texts may repeat, because this index is not unique. It only speeds
                    // up searching by Text1.
                    b.HasIndex("Text1");

                    b.HasIndex("WarengruppeNr");

                    b.ToTable("Artikel", (string)null);
                });

            // Prices per article, price group and price list. The three-part key allows many rows
            // for one ArtNr but rejects a second row with the same Preisgruppe and Preisliste for
            // it. The rows disappear with their Artikel through the cascade declared in the
            // relationship pass.
            modelBuilder.Entity("NorbeVio.Domain.ArtikelPreis", b =>
                {
                    b.Property<string>("ArtNr")
                        .HasMaxLength(25)
                        .HasColumnType("nvarchar(25)");

                    // Both Preisgruppe and Preisliste are bytes from 0 to 255 and part of the key,
                    // so neither can be NULL.
                    b.Property<byte>("Preisgruppe")
                        .HasColumnType("tinyint");

                    b.Property<byte>("Preisliste")
                        .HasColumnType("tinyint");

                    // Non-nullable price with four decimals. A price row always carries a value;
                    // 0.0000 is allowed.
                    b.Property<decimal>("Preis")
                        .HasPrecision(12, 4)
                        .HasColumnType("decimal(12,4)");

                    // Because ArtNr comes first, the default clustered key keeps all prices of one
                    // article next to each other.
                    b.HasKey("ArtNr", "Preisgruppe", "Preisliste");

                    b.ToTable("ArtikelPreis", (string)null);
                });

            // Lines of a set article. SetArtNr names the set that owns the line and is required;
            // ArtNr names the component article and may be NULL, for example for a text-only line.
            // Both are Artikel keys, so one table plays both roles.
            modelBuilder.Entity("NorbeVio.Domain.ArtikelSet", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"), 1L, 1);

                    b.Property<string>("ArtNr")
                        .HasMaxLength(25)
                        .HasColumnType("nvarchar(25)");

                    b.Property<string>("Bezeichnung")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.Property<decimal?>("Gesamt")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    // The component quantity is required and uses three decimals, so half a unit
                    // is stored as 0.500.
                    b.Property<decimal>("Menge")
                        .HasPrecision(12, 3)
                        .HasColumnType("decimal(12,3)");

                    b.Property<int>("PosNr")
                        .HasColumnType("int");

                    b.Property<string>("SetArtNr")
                        .IsRequired()
                        .HasMaxLength(25)
                        .HasColumnType("nvarchar(25)");

                    b.Property<string>("Spalte")
                        .HasMaxLength(60)
                        .HasColumnType("char(1)");

                    b.Property<decimal?>("VkPreis")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    b.HasKey("Id");

                    b.HasIndex("ArtNr");

                    // Serves reading one set's lines in PosNr order. It is not unique, so two
                    // lines of the same set may share a PosNr.
                    b.HasIndex("SetArtNr", "PosNr");

                    b.ToTable("ArtikelSet", (string)null);
                });

            // Bank directory stored in the table Banken, not Bank. Its Nr is assigned by the
            // application.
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

                    // When an insert leaves Land at null, EF Core omits the column so the database
                    // default DE applies. ValueGeneratedOnAdd then makes EF read the stored value
                    // back into the entity. varchar(2) without Unicode stores the code in two
                    // non-Unicode characters.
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

                    b.HasIndex("Bic");

                    // Not unique, so a lookup by country and bank code may return several banks.
                    // Land leads, so the index also serves filters on country alone.
                    b.HasIndex("Land", "Blz");

                    b.ToTable("Banken", (string)null);
                });

            // Document header for every document type. Id is an IDENTITY surrogate, while BelegNr
            // is the visible number and must be unique only within its Belegart. Name, address,
            // delivery-address and payment columns sit in the header itself, beside AdrNr and
            // separate from the Adresse row.
            modelBuilder.Entity("NorbeVio.Domain.Beleg", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"), 1L, 1);

                    b.Property<string>("AHausId")
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    // Non-nullable total of deducted down payments. A new header stores 0.00
                    // unless code sets another value.
                    b.Property<decimal>("AbschlaegeBrutto")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    b.Property<int?>("AbschlagNr")
                        .HasColumnType("int");

                    // AbschlagProz is an int and holds whole percentages only. 33.5 cannot be
                    // stored here, unlike the decimal(5,2) percentage columns.
                    b.Property<int?>("AbschlagProz")
                        .HasColumnType("int");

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

                    // Not generated by the database; the unique index with Belegart near the end
                    // of this block guards it.
                    b.Property<int>("BelegNr")
                        .HasColumnType("int");

                    // Up to three non-Unicode characters, the same column type as the Code key of
                    // the Belegart lookup table.
                    b.Property<string>("Belegart")
                        .IsRequired()
                        .HasColumnType("varchar(3)");

                    // The document date is required and date-only. Belegart–Belegdatum and
                    // AdrNr–Belegart–Belegdatum indexes below use it for date-range lists.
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

                    // Kopftext, Fusstext and Notiz are unlimited nvarchar(max) texts.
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

                    b.Property<bool>("IstRechnungskorrektur")
                        .HasColumnType("bit");

                    b.Property<bool>("IstSchlussrechnung")
                        .HasColumnType("bit");

                    b.Property<string>("Kopftext")
                        .HasMaxLength(2147483647)
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("KundenAuftragsNr")
                        .HasMaxLength(40)
                        .HasColumnType("nvarchar(40)");

                    b.Property<string>("Kundenreferenz")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.Property<string>("Kurzname")
                        .HasMaxLength(20)
                        .HasColumnType("nvarchar(20)");

                    // Customer and delivery country codes use char(2) and are padded like
                    // Adresse.LandIso, but both are optional on the document.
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

                    // Optional reference to one delivery address. Its Restrict rule blocks
                    // deleting a delivery address that any document still uses.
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

                    b.Property<string>("ProjektNr")
                        .HasMaxLength(40)
                        .HasColumnType("nvarchar(40)");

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

                    // Rohertrag and the four sums further down are non-nullable decimal(12,2). A
                    // new document stores 0.00 in them rather than NULL.
                    b.Property<decimal>("Rohertrag")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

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

                    // Required one-character status. The Belegart–Status index below serves lists
                    // of documents of one type in a given status.
                    b.Property<string>("Status")
                        .IsRequired()
                        .HasColumnType("char(1)");

                    b.Property<string>("Steuerberechnung")
                        .IsRequired()
                        .HasColumnType("char(1)");

                    // Self-reference to another Beleg row, declared with Restrict in the
                    // relationship pass.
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

                    // Conversion factor with five decimals. decimal(12,5) holds up to
                    // 9999999.99999, so a rate such as 1.08250 is stored exactly.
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

                    b.HasKey("Id");

                    b.HasIndex("LieferadresseId");

                    b.HasIndex("MaklerNr");

                    b.HasIndex("StornoBelegId");

                    b.HasIndex("WaehrungNr");

                    // Unique per document type: a document RE 1001 and a document AN 1001 may
                    // coexist, but a second RE 1001 is rejected by the database. Any code that
                    // assigns BelegNr must therefore never hand out the same number twice for one
                    // Belegart.
                    b.HasIndex("Belegart", "BelegNr")
                        .IsUnique();

                    b.HasIndex("Belegart", "Belegdatum");

                    b.HasIndex("Belegart", "Status");

                    // AdrNr leads, so this index serves listing one address's documents of a type
                    // by date. It also covers the AdrNr foreign key, which is why no separate
                    // AdrNr index is declared.
                    b.HasIndex("AdrNr", "Belegart", "Belegdatum");

                    b.ToTable("Beleg", (string)null);
                });

            // Deduction lines. Each links the document it belongs to (BelegId) to another Beleg
            // named by AbschlagBelegId, with the deducted Netto, MwSt and Brutto and that
            // document's number and date stored alongside.
            modelBuilder.Entity("NorbeVio.Domain.BelegAbschlagAbzug", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"), 1L, 1);

                    // Required reference to the document being deducted. It has its own index
                    // below, and its relationship uses Restrict rather than cascade.
                    b.Property<int>("AbschlagBelegId")
                        .HasColumnType("int");

                    b.Property<int?>("AbschlagNr")
                        .HasColumnType("int");

                    b.Property<int>("BelegId")
                        .HasColumnType("int");

                    // BelegNr and Belegdatum are stored on the line itself, so printing a
                    // deduction needs no join to the referenced Beleg.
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

            // Line items of a Beleg, deleted together with it. Each line carries its own copies of
            // article text, prices, discounts, tax rate, accounting fields and print formatting,
            // next to the optional ArtNr.
            modelBuilder.Entity("NorbeVio.Domain.BelegPosition", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"), 1L, 1);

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

                    // Three document-level discount percentages, each decimal(5,2) and nullable,
                    // so each can be absent independently of the others.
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

                    // Unit purchase price and unit price are required with four decimals; the
                    // optional Einzelpreis2 below has the same scale.
                    b.Property<decimal>("EinzelEk")
                        .HasPrecision(12, 4)
                        .HasColumnType("decimal(12,4)");

                    b.Property<decimal>("Einzelpreis")
                        .HasPrecision(12, 4)
                        .HasColumnType("decimal(12,4)");

                    b.Property<decimal?>("Einzelpreis2")
                        .HasPrecision(12, 4)
                        .HasColumnType("decimal(12,4)");

                    // A byte from 0 to 255 that takes part in the unique index with BelegId and
                    // PosNr at the end of this block.
                    b.Property<byte>("Erfassungsart")
                        .HasColumnType("tinyint");

                    b.Property<bool>("Erledigt")
                        .HasColumnType("bit");

                    b.Property<string>("ErloesKonto")
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    // Unit prices keep four decimals, but the line total only two. A product such
                    // as 3 × 0.3333 = 0.9999 can only be stored here once it is reduced to two
                    // places.
                    b.Property<decimal>("Gesamtbetrag")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    b.Property<string>("GewEinheitText")
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.Property<decimal?>("Gewicht")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    b.Property<int?>("GewichteinheitNr")
                        .HasColumnType("int");

                    b.Property<bool>("KeineVerbuchung")
                        .HasColumnType("bit");

                    b.Property<int?>("KostenstelleNr")
                        .HasColumnType("int");

                    b.Property<string>("Langtext")
                        .HasMaxLength(2147483647)
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("Liefertermin")
                        .HasColumnType("date");

                    // The quantity is required with three decimals; UrMenge and UrGesamtbetrag
                    // further down are nullable with the same scales as Menge and Gesamtbetrag.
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

                    // Unlike the document-level discounts above, the line discount percentage is
                    // non-nullable and stores 0.00 when there is none.
                    b.Property<decimal>("RabattProz")
                        .HasPrecision(5, 2)
                        .HasColumnType("decimal(5,2)");

                    b.Property<bool>("Rabattfaehig")
                        .HasColumnType("bit");

                    b.Property<decimal?>("RohertragBetrag")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    // decimal(7,2) gives five digits before the point, so margin percentages up to
                    // 99999.99 fit, including values like 1250.00 or -40.00.
                    b.Property<decimal?>("RohertragProz")
                        .HasPrecision(7, 2)
                        .HasColumnType("decimal(7,2)");

                    b.Property<bool>("SchriftFett")
                        .HasColumnType("bit");

                    b.Property<bool>("SchriftKursiv")
                        .HasColumnType("bit");

                    b.Property<bool>("SchriftUnterstrichen")
                        .HasColumnType("bit");

                    b.Property<string>("Schriftart")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    // Seven non-Unicode characters at most; a longer value is rejected on save.
                    b.Property<string>("Schriftfarbe")
                        .HasMaxLength(7)
                        .IsUnicode(false)
                        .HasColumnType("varchar(7)");

                    b.Property<bool>("Skontofaehig")
                        .HasColumnType("bit");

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

                    // Required one-character line kind; Zeilendruck below is its optional
                    // counterpart.
                    b.Property<string>("Zeilenart")
                        .IsRequired()
                        .HasColumnType("char(1)");

                    b.Property<string>("Zeilendruck")
                        .HasMaxLength(60)
                        .HasColumnType("char(1)");

                    // An ordinary datetime2 value written by the application. Unlike the RowVer
                    // columns elsewhere, it is neither maintained by the database nor checked when
                    // saving.
                    b.Property<DateTime?>("Zeitstempel")
                        .HasColumnType("datetime2");

                    b.HasKey("Id");

                    b.HasIndex("ArtNr");

                    b.HasIndex("GewichteinheitNr");

                    b.HasIndex("MengeneinheitNr");

                    // Beleg 5 may hold PosNr 1 with Erfassungsart 0 and PosNr 1 with Erfassungsart
                    // 1, but not two lines with PosNr 1 and Erfassungsart 0. Because BelegId
                    // leads, the index also covers the foreign key to Beleg.
                    b.HasIndex("BelegId", "Erfassungsart", "PosNr")
                        .IsUnique();

                    b.ToTable("BelegPosition", (string)null);
                });

            // Tax totals per rate. The key BelegId plus Steuersatz allows one row per rate, for
            // example one at 10.00 and one at 20.00 for the same document, and rejects a second
            // 10.00 row.
            modelBuilder.Entity("NorbeVio.Domain.BelegSteuer", b =>
                {
                    b.Property<int>("BelegId")
                        .HasColumnType("int");

                    // As a key column with scale 2, a rate entered as 7.5 and one entered as 7.50
                    // are the same value and collide.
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

            // A directed link from one Beleg to another. The pair key stores each link once, while
            // A-to-B and B-to-A are two distinct rows.
            modelBuilder.Entity("NorbeVio.Domain.BelegVerknuepfung", b =>
                {
                    b.Property<int>("VonBelegId")
                        .HasColumnType("int");

                    b.Property<int>("NachBelegId")
                        .HasColumnType("int");

                    b.HasKey("VonBelegId", "NachBelegId");

                    // The key's leading column VonBelegId already serves lookups from the source
                    // side. This index lets lookups by target avoid a full scan.
                    b.HasIndex("NachBelegId");

                    b.ToTable("BelegVerknuepfung", (string)null);
                });

            // Payments recorded against a Beleg, deleted with it. BelegId is indexed for listing a
            // document's payments.
            modelBuilder.Entity("NorbeVio.Domain.BelegZahlung", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"), 1L, 1);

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

                    // Amount and Skonto are both required; a payment without discount stores 0.00
                    // in Skonto.
                    b.Property<decimal>("Skonto")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    b.Property<string>("Zahlart")
                        .HasColumnType("char(1)");

                    b.HasKey("Id");

                    b.HasIndex("BelegId");

                    b.ToTable("BelegZahlung", (string)null);
                });

            // Lookup of document types stored in the table Belegart, keyed by a text Code of up to
            // three characters.
            modelBuilder.Entity("NorbeVio.Domain.BelegartEintrag", b =>
                {
                    b.Property<string>("Code")
                        .HasMaxLength(60)
                        .HasColumnType("varchar(3)");

                    b.Property<string>("AltCode")
                        .HasMaxLength(60)
                        .HasColumnType("char(1)");

                    // Bereich and Bezeichnung are required; AltCode is optional.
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

                    // Seed rows are part of the model. A later migration compares them by Code and
                    // emits inserts, updates or deletes for changed rows, so these values should
                    // be edited here rather than directly in the database. Reihenfolge runs from 1
                    // to 7 in the listed order.
                    b.HasData(
                        new { Code = "AN", AltCode = "a", Bereich = "V", Bezeichnung = "Angebot", Reihenfolge = (byte)1 },
                        new { Code = "AU", AltCode = "f", Bereich = "V", Bezeichnung = "Auftrag", Reihenfolge = (byte)2 },
                        new { Code = "LS", AltCode = "l", Bereich = "V", Bezeichnung = "Lieferschein", Reihenfolge = (byte)3 },
                        new { Code = "RE", AltCode = "r", Bereich = "V", Bezeichnung = "Rechnung", Reihenfolge = (byte)4 },
                        new { Code = "AR", AltCode = "c", Bereich = "V", Bezeichnung = "Abschlagsrechnung", Reihenfolge = (byte)5 },
                        new { Code = "GU", AltCode = "g", Bereich = "V", Bezeichnung = "Gutschrift", Reihenfolge = (byte)6 },
                        new { Code = "IN", AltCode = "i", Bereich = "V", Bezeichnung = "Interner Beleg", Reihenfolge = (byte)7 });
                });

            // Users with an application-assigned Nr and a required name. RolleNr is a plain
            // nullable number with no relationship in this model.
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

                    // At most one user per WindowsLogin. The filter keeps NULL out of the index,
                    // so any number of users may have no login; without it, SQL Server would allow
                    // only one NULL.
                    b.HasIndex("WindowsLogin")
                        .IsUnique()
                        .HasFilter("[WindowsLogin] IS NOT NULL");

                    b.ToTable("Benutzer", (string)null);
                });

            // Company settings keyed by an application-assigned Id. It holds address, registration
            // and tax numbers, e-invoice identifiers, mail and SMTP settings, customer and
            // supplier number ranges, and file paths.
            modelBuilder.Entity("NorbeVio.Domain.Firma", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("int");

                    // Same type, length and nullability as the column Up adds. If the two differ,
                    // the described model no longer matches the column the migration actually
                    // creates.
                    b.Property<string>("BildPfad")
                        .HasMaxLength(260)
                        .HasColumnType("nvarchar(260)");

                    b.Property<string>("Branche")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.Property<string>("BriefpapierFolgePfad")
                        .HasMaxLength(500)
                        .HasColumnType("nvarchar(500)");

                    b.Property<string>("BriefpapierPfad")
                        .HasMaxLength(500)
                        .HasColumnType("nvarchar(500)");

                    // DebitorVon/Bis and KreditorVon/Bis further down are independent nullable
                    // ints. Each bound may be set or left empty on its own.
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

                    b.Property<bool>("Lagerverwaltung")
                        .HasColumnType("bit");

                    // A datetime2, so LagerverwaltungAb keeps the time of day as well as the date.
                    b.Property<DateTime?>("LagerverwaltungAb")
                        .HasColumnType("datetime2");

                    b.Property<string>("LandIso")
                        .IsRequired()
                        .HasMaxLength(60)
                        .HasColumnType("char(2)");

                    b.Property<string>("MailBetreff")
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    b.Property<bool>("MailKopieAnAbsender")
                        .HasColumnType("bit");

                    // 4000 is the largest fixed length an nvarchar column can declare; longer mail
                    // texts would need nvarchar(max).
                    b.Property<string>("MailText")
                        .HasMaxLength(4000)
                        .HasColumnType("nvarchar(4000)");

                    // Required int setting; a new row stores 0 unless code sets another value.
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

                    b.Property<bool>("PositionenMitBuchdatum")
                        .HasColumnType("bit");

                    b.Property<bool>("PositionenMitGewicht")
                        .HasColumnType("bit");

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

                    // The SMTP port is optional. Code reading it must handle NULL, while SmtpSsl
                    // below is a plain non-null bit.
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

            // Company bank accounts ordered by Reihenfolge, with required IBAN and bank name. No
            // column ties a row to a Firma Id, so the rows form one shared list.
            modelBuilder.Entity("NorbeVio.Domain.FirmaBank", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"), 1L, 1);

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

                    // Not unique: two accounts may share a position, and their order among
                    // themselves is then not fixed by this column.
                    b.Property<byte>("Reihenfolge")
                        .HasColumnType("tinyint");

                    b.HasKey("Id");

                    b.ToTable("FirmaBank", (string)null);
                });

            // Stored forms with binary content and a unique Name. ImportiertAm is required, while
            // Bezeichnung and Herkunft are optional.
            modelBuilder.Entity("NorbeVio.Domain.Formular", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"), 1L, 1);

                    b.Property<string>("Bezeichnung")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    b.Property<byte[]>("Frt")
                        .HasColumnType("varbinary(max)");

                    // Frx must hold bytes on every row, while Frt above may be NULL.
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

                    // A second insert with an existing Name fails with a duplicate-key error.
                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("Formular", (string)null);
                });

            // Named binary images. Name allows 260 characters and is unique, so two images cannot
            // share a name.
            modelBuilder.Entity("NorbeVio.Domain.FormularBild", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"), 1L, 1);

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

            // Copy counts per document type and address. The unique pair Belegart–AdrNr allows one
            // row per combination. Both counts are bytes from 0 to 255.
            modelBuilder.Entity("NorbeVio.Domain.FormularKunde", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"), 1L, 1);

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

            // Assigns form names to document types, optionally per address, with a Reihenfolge and
            // a number of Exemplare.
            modelBuilder.Entity("NorbeVio.Domain.FormularZuordnung", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"), 1L, 1);

                    b.Property<int?>("AdrNr")
                        .HasColumnType("int");

                    b.Property<string>("Belegart")
                        .IsRequired()
                        .HasColumnType("varchar(3)");

                    b.Property<byte>("Exemplare")
                        .HasColumnType("tinyint");

                    // A form name of up to 60 characters, the same length as Formular.Name. It is
                    // stored as text, not as a key reference.
                    b.Property<string>("Formular")
                        .IsRequired()
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.Property<byte>("Reihenfolge")
                        .HasColumnType("tinyint");

                    b.HasKey("Id");

                    // For AdrNr 42, no Belegart and Reihenfolge pair may repeat. Rows with AdrNr
                    // NULL are outside the filtered index, so two such rows with the same Belegart
                    // and Reihenfolge are both accepted.
                    b.HasIndex("Belegart", "AdrNr", "Reihenfolge")
                        .IsUnique()
                        .HasFilter("[AdrNr] IS NOT NULL");

                    b.ToTable("FormularZuordnung", (string)null);
                });

            // Templates per document type, with copy counts, required text content and an Aktiv
            // flag. GeaendertAm is required here, unlike the nullable audit timestamps elsewhere.
            modelBuilder.Entity("NorbeVio.Domain.Formularvorlage", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"), 1L, 1);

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

                    // Only rows with Aktiv = 1 enter the index. Each Belegart therefore has at
                    // most one active template, while inactive ones may pile up. Activating a
                    // second template of the same type fails unless the first is deactivated
                    // before that statement runs.
                    b.HasIndex("Belegart")
                        .IsUnique()
                        .HasFilter("[Aktiv] = 1");

                    b.ToTable("Formularvorlage", (string)null);
                });

            // Stock movements of an article: a required one-character Art, quantity, resulting
            // Bestand, timestamp and optional document and user numbers. Deleting the article
            // deletes its movements.
            modelBuilder.Entity("NorbeVio.Domain.Lagerbewegung", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"), 1L, 1);

                    b.Property<string>("Art")
                        .IsRequired()
                        .HasColumnType("char(1)");

                    b.Property<string>("ArtNr")
                        .IsRequired()
                        .HasMaxLength(25)
                        .HasColumnType("nvarchar(25)");

                    b.Property<int?>("BelegId")
                        .HasColumnType("int");

                    b.Property<int?>("BenutzerNr")
                        .HasColumnType("int");

                    // Bestand and Menge are both required with three decimals, like the Artikel
                    // stock columns.
                    b.Property<decimal>("Bestand")
                        .HasPrecision(12, 3)
                        .HasColumnType("decimal(12,3)");

                    b.Property<DateTime>("Datum")
                        .HasColumnType("datetime2");

                    b.Property<decimal>("Menge")
                        .HasPrecision(12, 3)
                        .HasColumnType("decimal(12,3)");

                    b.Property<string>("Text")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    b.HasKey("Id");

                    // BelegId is indexed but has no relationship in this model. The database does
                    // not tie the value to a Beleg row, and deleting a Beleg does not touch these
                    // rows.
                    b.HasIndex("BelegId");

                    // ArtNr leads, so this index lists one article's movements in time order and
                    // also covers the cascading foreign key on ArtNr.
                    b.HasIndex("ArtNr", "Datum");

                    b.ToTable("Lagerbewegung", (string)null);
                });

            // Delivery addresses, each owned by one Adresse through the required AdrNr. Name1 and
            // LandIso are required, as on Adresse.
            modelBuilder.Entity("NorbeVio.Domain.Lieferadresse", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"), 1L, 1);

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

                    // The property Email is stored in a column named email in lower case, the only
                    // renamed column in this model. Raw SQL must use that name. varchar(70)
                    // without Unicode allows at most 70 non-Unicode characters.
                    b.Property<string>("Email")
                        .HasMaxLength(70)
                        .IsUnicode(false)
                        .HasColumnType("varchar(70)")
                        .HasColumnName("email");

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

                    // Steuernummer and UstIdNr below are non-Unicode varchar(15) here, while the
                    // Adresse columns of similar name are nvarchar.
                    b.Property<string>("Steuernummer")
                        .HasMaxLength(15)
                        .IsUnicode(false)
                        .HasColumnType("varchar(15)");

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

                    b.Property<string>("UstIdNr")
                        .HasMaxLength(15)
                        .IsUnicode(false)
                        .HasColumnType("varchar(15)");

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

            // Delivery terms with application-assigned Nr and a required name of at most 50
            // characters.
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

                    // Six seed rows with Nr 1 to 6. Since Nr is not generated, new delivery terms
                    // need a number outside that range to avoid a primary-key clash.
                    b.HasData(
                        new { Nr = 1, Bezeichnung = "frei Baustelle" },
                        new { Nr = 2, Bezeichnung = "frei Haus" },
                        new { Nr = 3, Bezeichnung = "ab Werk" },
                        new { Nr = 4, Bezeichnung = "ab Lager" },
                        new { Nr = 5, Bezeichnung = "unfrei" },
                        new { Nr = 6, Bezeichnung = "Abholung durch Kunden" });
                });

            // Brokers with an application-assigned Nr, a required Name1, bank data and a
            // commission percentage. Adresse and Beleg refer to them through MaklerNr.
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

            // Units of measure with an application-assigned Nr. Bezeichnung and UneceCode are both
            // required.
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

            // One counter row per Belegart holding NaechsteNr; the key on Belegart allows only one
            // counter per document type.
            modelBuilder.Entity("NorbeVio.Domain.Nummernkreis", b =>
                {
                    b.Property<string>("Belegart")
                        .HasColumnType("varchar(3)");

                    b.Property<int>("NaechsteNr")
                        .HasColumnType("int");

                    b.HasKey("Belegart");

                    b.ToTable("Nummernkreis", (string)null);
                });

            // Tax keys with an application-assigned Nr, a required name, a required rate and
            // optional account numbers.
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

                    // The rate is required with two decimals, so 7.5 is stored as 7.50.
                    b.Property<decimal>("Steuersatz")
                        .HasPrecision(5, 2)
                        .HasColumnType("decimal(5,2)");

                    b.Property<int?>("ZwischenKonto")
                        .HasColumnType("int");

                    b.HasKey("Nr");

                    b.ToTable("Steuerschluessel", (string)null);
                });

            // Shipping methods with an optional amount and an optional tax key, linked with
            // Restrict in the relationship pass.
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

            // Currencies with an application-assigned Nr. Kurs has five decimals, for example
            // 1.08250. Nachkommastellen is a byte from 0 to 255.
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

            // Product groups keyed by a five-character text Nr, with default flags that are all
            // non-null bits.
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

            // Payment terms with net days, two discount levels of decimal(5,2) and days each, and
            // an unlimited text.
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

            // Start of the relationship pass. Every Adresse foreign key here is optional because
            // its column is nullable, and each uses Restrict. Deleting a group, broker, shipping
            // method, currency or payment term that any address still points to therefore fails
            // instead of clearing the reference.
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

                    // A null navigation name means Adresse has no navigation property for
                    // Versandart or Waehrung, only the number columns.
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

                    // Navigation properties exist for three of the five relationships above; the
                    // other two are reachable only through their key columns.
                    b.Navigation("Adressgruppe");

                    b.Navigation("Makler");

                    b.Navigation("Zahlungskondition");
                });

            modelBuilder.Entity("NorbeVio.Domain.Ansprechpartner", b =>
                {
                    // Required and cascading: an Ansprechpartner cannot exist without its Adresse
                    // and is deleted together with it.
                    b.HasOne("NorbeVio.Domain.Adresse", null)
                        .WithMany("AnsprechpartnerListe")
                        .HasForeignKey("AdrNr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
                {
                    b.HasOne("NorbeVio.Domain.Mengeneinheit", "Mengeneinheit")
                        .WithMany()
                        .HasForeignKey("MengeneinheitNr")
                        .OnDelete(DeleteBehavior.Restrict);

                    // SteuerschlWA has the navigation SteuerschluesselWA, while SteuerschlWE below
                    // has none and is reachable only by number.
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
                    // Cascading through the Preise collection: deleting an Artikel removes all of
                    // its price rows.
                    b.HasOne("NorbeVio.Domain.Artikel", null)
                        .WithMany("Preise")
                        .HasForeignKey("ArtNr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("NorbeVio.Domain.ArtikelSet", b =>
                {
                    // An article used as a component in any set cannot be deleted, because ArtNr
                    // uses Restrict. Its own set lines below are removed by cascade.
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
                    // Every Beleg foreign key uses Restrict. An Adresse, Lieferadresse, Makler or
                    // Waehrung referenced by any document cannot be deleted.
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

                    // A Beleg named as StornoBelegId by another document cannot be deleted while
                    // that reference exists.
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
                    // A down-payment document that appears as AbschlagBelegId in any deduction
                    // line is protected by Restrict. Deleting the document that owns the deduction
                    // removes the line by cascade.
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
                    // Deleting a Beleg deletes all its positions. A Mengeneinheit used by a
                    // position, either as quantity unit or as weight unit, cannot be deleted.
                    b.HasOne("NorbeVio.Domain.Beleg", null)
                        .WithMany("Positionen")
                        .HasForeignKey("BelegId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("NorbeVio.Domain.Mengeneinheit", null)
                        .WithMany()
                        .HasForeignKey("GewichteinheitNr")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("NorbeVio.Domain.Mengeneinheit", null)
                        .WithMany()
                        .HasForeignKey("MengeneinheitNr")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("NorbeVio.Domain.BelegSteuer", b =>
                {
                    // Tax rows are deleted with their Beleg through the Steuern collection.
                    b.HasOne("NorbeVio.Domain.Beleg", null)
                        .WithMany("Steuern")
                        .HasForeignKey("BelegId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("NorbeVio.Domain.BelegVerknuepfung", b =>
                {
                    // Both ends use Restrict, so any Beleg that appears in a link cannot be
                    // deleted until its link rows are removed.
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
                    // Payment rows are deleted with their Beleg through the Zahlungen collection.
                    b.HasOne("NorbeVio.Domain.Beleg", null)
                        .WithMany("Zahlungen")
                        .HasForeignKey("BelegId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("NorbeVio.Domain.Lagerbewegung", b =>
                {
                    // Cascading on ArtNr: deleting an Artikel also deletes its stock movement
                    // history.
                    b.HasOne("NorbeVio.Domain.Artikel", null)
                        .WithMany()
                        .HasForeignKey("ArtNr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("NorbeVio.Domain.Lieferadresse", b =>
                {
                    // Deleting an Adresse cascades to its delivery addresses. If a Beleg still
                    // refers to one of them, Beleg's Restrict makes the whole delete fail.
                    b.HasOne("NorbeVio.Domain.Adresse", null)
                        .WithMany("Lieferadressen")
                        .HasForeignKey("AdrNr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("NorbeVio.Domain.Versandart", b =>
                {
                    // Optional link from a shipping method to a tax key. A tax key in use by any
                    // shipping method cannot be deleted.
                    b.HasOne("NorbeVio.Domain.Steuerschluessel", null)
                        .WithMany()
                        .HasForeignKey("SteuerschluesselNr")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            // Third pass: the collection properties on the principal side, matching the names
            // given in the WithMany calls above.
            modelBuilder.Entity("NorbeVio.Domain.Adresse", b =>
                {
                    b.Navigation("AnsprechpartnerListe");

                    b.Navigation("Lieferadressen");
                });

            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
                {
                    // Preise and SetPositionen complete the two cascading Artikel relationships
                    // from the article side.
                    b.Navigation("Preise");

                    b.Navigation("SetPositionen");
                });

            modelBuilder.Entity("NorbeVio.Domain.Beleg", b =>
                {
                    // All four collections hold cascade-deleted children. Abzuege lists only
                    // deductions where this Beleg is BelegId, not those where it is
                    // AbschlagBelegId.
                    b.Navigation("Abzuege");

                    b.Navigation("Positionen");

                    b.Navigation("Steuern");

                    b.Navigation("Zahlungen");
                });
#pragma warning restore 612, 618
        }
    }
}
