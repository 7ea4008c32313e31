/*
 * Adds an optional text column of up to 1000 characters to the Firma table, and removes it again
 * when the database is rolled back past this step. Migrations runs Up when moving the database
 * forward and Down when moving it back. BuildTargetModel records the whole entity model as it
 * stands once the column exists, and later model changes are compared against this model to work
 * out the next migration. The model is built in three passes: first every entity with its columns,
 * keys, indexes and seed rows, then the foreign keys, then the collection navigations on the
 * principal side. The Rechnungshinweis column in Up and the matching Firma property in
 * BuildTargetModel must agree, or the next migration would try to change that column again.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace NorbeVio.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(FakturaDbContext))]
    [Migration("20261007132843_Rechnungshinweis")]
    public class Rechnungshinweis : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Declaring the column nullable is what lets it be added to a Firma table that already
            // holds rows: SQL Server gives every existing row NULL, so no default value is needed.
            // The type nvarchar(1000) and maxLength 1000 match the Firma property in
            // BuildTargetModel. A longer text is refused by the database when it is saved.
            migrationBuilder.AddColumn<string>(
                name: "Rechnungshinweis",
                table: "Firma",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every stored Rechnungshinweis text. Running Up again
            // brings back an empty column in which every row is NULL, not the old values.
            migrationBuilder.DropColumn(
                name: "Rechnungshinweis",
                table: "Firma");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // ProductVersion records which EF Core release built this model. MaxIdentifierLength
            // 128 is the SQL Server limit on the length of a name, and EF shortens any key, index
            // or constraint name it derives that would be longer.
            modelBuilder
                .HasAnnotation("ProductVersion", "10.0.12")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // This makes SQL Server IDENTITY the key-generation strategy, but it only affects
            // properties marked ValueGeneratedOnAdd, such as the Id columns of Ansprechpartner,
            // Beleg or Lieferadresse. Keys here without that mark, such as Adresse.AdrNr, Firma.Id
            // or the Nr columns of the lookup tables, get no identity, so the application must set
            // them before insert.
            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

            modelBuilder.Entity("NorbeVio.Domain.Adresse", b =>
            {
                // AdrNr is the key but has no value generation, so the caller picks the number.
                // Inserting an AdrNr that already exists fails on the primary key.
                b.Property<int>("AdrNr").HasColumnType("int");
                b.Property<string>("AHausId").HasMaxLength(10).HasColumnType("nvarchar(10)");
                // AdressTyp is a required fixed-width char(1) code, so NULL is refused. Together
                // with AdrNr it forms the composite index declared below, which serves queries
                // that filter by type first and then by number.
                b.Property<string>("AdressTyp").IsRequired().HasColumnType("char(1)");
                b.Property<int?>("AdressgruppeNr").HasColumnType("int");
                b.Property<string>("Anrede").HasMaxLength(50).HasColumnType("nvarchar(50)");
                b.Property<string>("Ansprechpartner").HasMaxLength(50).HasColumnType("nvarchar(50)");
                b.Property<string>("BIC").HasMaxLength(11).HasColumnType("nvarchar(11)");
                b.Property<short?>("BankNr").HasColumnType("smallint");
                b.Property<string>("Bankname").HasMaxLength(60).HasColumnType("nvarchar(60)");
                // HasMaxLength(int.MaxValue) paired with nvarchar(max) lets Bemerkung, Muster and
                // Notiz hold text beyond the 4000-character limit of nvarchar(n). SQL Server does
                // not allow such columns as index key columns.
                b.Property<string>("Bemerkung").HasMaxLength(int.MaxValue).HasColumnType("nvarchar(max)");
                b.Property<string>("Branche").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Branche1").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Briefanrede").HasMaxLength(50).HasColumnType("nvarchar(50)");
                b.Property<string>("Email").HasMaxLength(100).HasColumnType("nvarchar(100)");
                b.Property<string>("EmailRechnung").HasMaxLength(100).HasColumnType("nvarchar(100)");
                // The bool columns map to non-nullable bit, so EF writes the CLR default false
                // when a new entity leaves them unset.
                b.Property<bool>("Entgeltminderung").HasColumnType("bit");
                b.Property<DateTime?>("ErstelltAm").HasColumnType("datetime2");
                b.Property<int?>("ErstelltVon").HasColumnType("int");
                b.Property<int?>("FibuKonto").HasColumnType("int");
                b.Property<string>("GLN").HasMaxLength(15).HasColumnType("nvarchar(15)");
                b.Property<DateTime?>("GeaendertAm").HasColumnType("datetime2");
                b.Property<int?>("GeaendertVon").HasColumnType("int");
                b.Property<bool>("Gesperrt").HasColumnType("bit");
                b.Property<string>("IBAN").HasMaxLength(34).HasColumnType("nvarchar(34)");
                b.Property<string>("ILN").HasMaxLength(15).HasColumnType("nvarchar(15)");
                b.Property<int?>("Kilometer").HasColumnType("int");
                // decimal(12,2) keeps two places after the point and ten before it, so Kreditlimit
                // and MindestAuftragswert go up to 9,999,999,999.99. A value that needs more
                // integer digits cannot be stored.
                b.Property<decimal?>("Kreditlimit").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<string>("Kurzname").IsRequired().HasMaxLength(20).HasColumnType("nvarchar(20)");
                b.Property<string>("Land").HasMaxLength(30).HasColumnType("nvarchar(30)");
                b.Property<string>("LandArt").HasColumnType("char(1)");
                b.Property<string>("LandIso").IsRequired().HasMaxLength(60).HasColumnType("char(2)");
                b.Property<string>("LeitwegId").HasMaxLength(50).HasColumnType("nvarchar(50)");
                b.Property<string>("LiefGLN").HasMaxLength(15).HasColumnType("nvarchar(15)");
                b.Property<string>("LiefILN").HasMaxLength(15).HasColumnType("nvarchar(15)");
                b.Property<string>("Lieferbedingung").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<byte?>("Mahngruppe").HasColumnType("tinyint");
                b.Property<int?>("MaklerNr").HasColumnType("int");
                b.Property<decimal?>("MindestAuftragswert").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<string>("Mobil").HasMaxLength(30).HasColumnType("nvarchar(30)");
                b.Property<string>("Muster").HasMaxLength(int.MaxValue).HasColumnType("nvarchar(max)");
                b.Property<string>("Name1").IsRequired().HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Name2").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<int?>("NettoTage").HasColumnType("int");
                b.Property<string>("Notiz").HasMaxLength(int.MaxValue).HasColumnType("nvarchar(max)");
                b.Property<string>("Ort").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Plz").HasMaxLength(10).HasColumnType("nvarchar(10)");
                b.Property<byte?>("Preisliste").HasColumnType("tinyint");
                // The percentage columns in this entity use decimal(5,2): three digits before the
                // point and two after. So 19.5 is stored as 19.50, and 999.99 is the largest
                // value.
                b.Property<decimal?>("ProvisionProz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<decimal?>("Rabatt1Proz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<decimal?>("Rabatt2Proz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<decimal?>("Rabatt3Proz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                // RowVer is a SQL Server rowversion, which the database rewrites on every insert
                // and update. EF puts the loaded value into the WHERE clause of each UPDATE and
                // DELETE. If another writer changed the row in the meantime, no row matches, and
                // SaveChanges throws DbUpdateConcurrencyException instead of overwriting that
                // change.
                b.Property<byte[]>("RowVer").IsConcurrencyToken().IsRequired().ValueGeneratedOnAddOrUpdate().HasColumnType("rowversion");
                b.Property<decimal?>("Skonto1Proz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<int?>("Skonto1Tage").HasColumnType("int");
                b.Property<decimal?>("Skonto2Proz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<int?>("Skonto2Tage").HasColumnType("int");
                // StdLieferAdrNr and StdRechnungAdrNr are plain nullable ints. No relationship is
                // declared for them in this model, so the database does not check that they point
                // at an existing row.
                b.Property<int?>("StdLieferAdrNr").HasColumnType("int");
                b.Property<int?>("StdRechnungAdrNr").HasColumnType("int");
                // Steuerberechnung is required, so an Adresse without it is refused on insert.
                b.Property<string>("Steuerberechnung").IsRequired().HasColumnType("char(1)");
                b.Property<int?>("SteuerschluesselNr").HasColumnType("int");
                b.Property<string>("Strasse").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Telefax").HasMaxLength(30).HasColumnType("nvarchar(30)");
                b.Property<string>("Telefon").HasMaxLength(30).HasColumnType("nvarchar(30)");
                b.Property<string>("UnsereKdNrBeiLief").HasMaxLength(50).HasColumnType("nvarchar(50)");
                b.Property<string>("UstIdNr").HasMaxLength(30).HasColumnType("nvarchar(30)");
                b.Property<string>("VLiefNr").HasMaxLength(10).HasColumnType("nvarchar(10)");
                b.Property<int?>("VersandartNr").HasColumnType("int");
                b.Property<int?>("WaehrungNr").HasColumnType("int");
                b.Property<string>("Zahlart").HasColumnType("char(1)");
                b.Property<int?>("ZahlungskonditionNr").HasColumnType("int");
                b.Property<string>("ZentralReg").HasMaxLength(10).HasColumnType("nvarchar(10)");

                // The key is AdrNr alone. Other tables refer to an address through this int, as
                // Ansprechpartner, Lieferadresse and Beleg do below.
                b.HasKey("AdrNr");

                // Five of these single-column indexes cover the foreign keys declared further down
                // (AdressgruppeNr, MaklerNr, VersandartNr, WaehrungNr, ZahlungskonditionNr).
                // Kurzname and Name1 are indexed for lookups by name. None of these indexes is
                // unique, so two addresses may share a Kurzname.
                b.HasIndex("AdressgruppeNr");
                b.HasIndex("Kurzname");
                b.HasIndex("MaklerNr");
                b.HasIndex("Name1");
                b.HasIndex("VersandartNr");
                b.HasIndex("WaehrungNr");
                b.HasIndex("ZahlungskonditionNr");
                // In a composite index, column order matters: this index serves a filter on
                // AdressTyp alone or on AdressTyp plus AdrNr, but not a filter on AdrNr alone. The
                // primary key already covers that case.
                b.HasIndex("AdressTyp", "AdrNr");

                // Passing a null schema leaves the table in the connection's default schema.
                b.ToTable("Adresse", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.Adressgruppe", b =>
            {
                // Nr carries no value generation, so each group number is chosen by whoever
                // inserts the row.
                b.Property<int>("Nr").HasColumnType("int");
                b.Property<string>("Bezeichnung").IsRequired().HasMaxLength(30).HasColumnType("nvarchar(30)");

                b.HasKey("Nr");

                b.ToTable("Adressgruppe", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.Ansprechpartner", b =>
            {
                b.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("int");
                // Id is an IDENTITY column: SQL Server assigns it on insert and EF reads it back
                // into the entity. A new contact therefore has its real Id only after SaveChanges.
                SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));
                b.Property<string>("Abteilung").HasMaxLength(40).HasColumnType("nvarchar(40)");
                // AdrNr is a required int that ties each contact to one Adresse. The relationship
                // declared later deletes the contacts together with their address.
                b.Property<int>("AdrNr").HasColumnType("int");
                b.Property<string>("Anrede").HasMaxLength(30).HasColumnType("nvarchar(30)");
                b.Property<string>("Briefanrede").HasMaxLength(30).HasColumnType("nvarchar(30)");
                b.Property<string>("Email").HasMaxLength(100).HasColumnType("nvarchar(100)");
                // A date column stores only the calendar day, so any time part of the DateTime is
                // dropped.
                b.Property<DateTime?>("Geburtsdatum").HasColumnType("date");
                b.Property<string>("Mobil").HasMaxLength(30).HasColumnType("nvarchar(30)");
                b.Property<string>("Name").IsRequired().HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Notiz").HasMaxLength(int.MaxValue).HasColumnType("nvarchar(max)");
                b.Property<string>("Position").HasMaxLength(40).HasColumnType("nvarchar(40)");
                b.Property<byte[]>("RowVer").IsConcurrencyToken().IsRequired().ValueGeneratedOnAddOrUpdate().HasColumnType("rowversion");
                b.Property<string>("Telefax").HasMaxLength(40).HasColumnType("nvarchar(40)");
                b.Property<string>("Telefon").HasMaxLength(40).HasColumnType("nvarchar(40)");
                b.Property<string>("Titel").HasMaxLength(40).HasColumnType("nvarchar(40)");

                b.HasKey("Id");

                // This index on the foreign key speeds loading all contacts of one address, and
                // lets the cascade delete from Adresse find the matching rows.
                b.HasIndex("AdrNr");

                b.ToTable("Ansprechpartner", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
            {
                // ArtNr is a string key of up to 25 characters and is set by the application.
                // ArtikelPreis, ArtikelSet and BelegPosition refer to it with the same
                // nvarchar(25) type, which a foreign key to this column needs.
                b.Property<string>("ArtNr").HasMaxLength(25).HasColumnType("nvarchar(25)");
                // Quantities use decimal(12,3): three places after the point, for example 2.125,
                // up to 999,999,999.999.
                b.Property<decimal?>("Auftragsbestand").HasPrecision(12, 3).HasColumnType("decimal(12,3)");
                b.Property<bool>("Bestandsfuehrung").HasColumnType("bit");
                b.Property<decimal?>("Bestellt").HasPrecision(12, 3).HasColumnType("decimal(12,3)");
                b.Property<bool>("Bonusfaehig").HasColumnType("bit");
                b.Property<decimal?>("Breite").HasPrecision(10, 2).HasColumnType("decimal(10,2)");
                b.Property<decimal?>("Dicke").HasPrecision(10, 2).HasColumnType("decimal(10,2)");
                // Purchase prices keep four decimal places, for example 1.2345, with at most eight
                // digits before the point, so the largest is 99,999,999.9999.
                b.Property<decimal?>("DurchschnittEk").HasPrecision(12, 4).HasColumnType("decimal(12,4)");
                b.Property<string>("EanCode").HasMaxLength(25).HasColumnType("nvarchar(25)");
                b.Property<decimal?>("EkPreis").HasPrecision(12, 4).HasColumnType("decimal(12,4)");
                b.Property<DateTime?>("ErstelltAm").HasColumnType("datetime2");
                b.Property<int?>("ErstelltVon").HasColumnType("int");
                b.Property<decimal?>("Flaeche").HasPrecision(10, 3).HasColumnType("decimal(10,3)");
                b.Property<DateTime?>("GeaendertAm").HasColumnType("datetime2");
                b.Property<int?>("GeaendertVon").HasColumnType("int");
                b.Property<bool>("Gesperrt").HasColumnType("bit");
                b.Property<decimal?>("Gewicht").HasPrecision(10, 3).HasColumnType("decimal(10,3)");
                b.Property<decimal?>("InventurBestand").HasPrecision(12, 3).HasColumnType("decimal(12,3)");
                b.Property<DateTime?>("InventurDatum").HasColumnType("date");
                b.Property<bool>("IstTextbaustein").HasColumnType("bit");
                b.Property<decimal?>("KalkEk").HasPrecision(12, 4).HasColumnType("decimal(12,4)");
                b.Property<string>("Kurzname").HasMaxLength(20).HasColumnType("nvarchar(20)");
                b.Property<decimal?>("Laenge").HasPrecision(10, 2).HasColumnType("decimal(10,2)");
                b.Property<decimal?>("Lagerbestand").HasPrecision(12, 3).HasColumnType("decimal(12,3)");
                b.Property<decimal?>("LetzterEk").HasPrecision(12, 4).HasColumnType("decimal(12,4)");
                b.Property<DateTime?>("LetzterEkDatum").HasColumnType("date");
                b.Property<int?>("MengeneinheitNr").HasColumnType("int");
                b.Property<decimal?>("Mindestbestand").HasPrecision(12, 3).HasColumnType("decimal(12,3)");
                b.Property<string>("Notiz").HasMaxLength(int.MaxValue).HasColumnType("nvarchar(max)");
                b.Property<bool>("Provision").HasColumnType("bit");
                b.Property<decimal?>("ProvisionProz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<bool>("Rabattfaehig").HasColumnType("bit");
                // As with Adresse, every update changes RowVer, so an Artikel saved from a stale
                // copy fails with a concurrency exception instead of silently overwriting the
                // newer stock or price values.
                b.Property<byte[]>("RowVer").IsConcurrencyToken().IsRequired().ValueGeneratedOnAddOrUpdate().HasColumnType("rowversion");
                b.Property<int>("SetBerechnung").HasColumnType("int");
                b.Property<bool>("Skontofaehig").HasColumnType("bit");
                b.Property<int?>("SteuerschlWA").HasColumnType("int");
                b.Property<int?>("SteuerschlWE").HasColumnType("int");
                // Text1 is the only required text column besides the key, and it is indexed below
                // for lookups by description.
                b.Property<string>("Text1").IsRequired().HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Text2").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("WarengruppeNr").HasMaxLength(5).HasColumnType("nvarchar(5)");
                b.Property<bool>("Zusatzdruck").HasColumnType("bit");
                b.Property<string>("Zusatztext").HasMaxLength(int.MaxValue).HasColumnType("nvarchar(max)");

                b.HasKey("ArtNr");

                b.HasIndex("MengeneinheitNr");
                b.HasIndex("SteuerschlWA");
                b.HasIndex("SteuerschlWE");
                b.HasIndex("Text1");
                // SteuerschlWA, SteuerschlWE, MengeneinheitNr and WarengruppeNr are indexed
                // because each is a foreign key in the relationships further down.
                b.HasIndex("WarengruppeNr");

                b.ToTable("Artikel", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.ArtikelPreis", b =>
            {
                b.Property<string>("ArtNr").HasMaxLength(25).HasColumnType("nvarchar(25)");
                b.Property<byte>("Preisgruppe").HasColumnType("tinyint");
                b.Property<byte>("Preisliste").HasColumnType("tinyint");
                // Preis is non-nullable, so every price row carries an amount. Like the other
                // purchase values, it keeps four decimal places.
                b.Property<decimal>("Preis").HasPrecision(12, 4).HasColumnType("decimal(12,4)");

                // The composite key allows exactly one price per article, Preisgruppe and
                // Preisliste. Both are tinyint (0 to 255), so an article with 2 groups and 3 lists
                // can have up to 6 rows. Because ArtNr leads the key, the key also serves loading
                // all prices of one article, and no separate ArtNr index is declared.
                b.HasKey("ArtNr", "Preisgruppe", "Preisliste");

                b.ToTable("ArtikelPreis", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.ArtikelSet", b =>
            {
                b.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("int");
                SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));
                b.Property<string>("ArtNr").HasMaxLength(25).HasColumnType("nvarchar(25)");
                b.Property<string>("Bezeichnung").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<decimal?>("Gesamt").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<decimal>("Menge").HasPrecision(12, 3).HasColumnType("decimal(12,3)");
                b.Property<int>("PosNr").HasColumnType("int");
                // SetArtNr is required and names the article that owns this set row. ArtNr, the
                // component, may be null, so a set row can exist without a component article.
                b.Property<string>("SetArtNr").IsRequired().HasMaxLength(25).HasColumnType("nvarchar(25)");
                b.Property<string>("Spalte").HasMaxLength(60).HasColumnType("char(1)");
                b.Property<decimal?>("VkPreis").HasPrecision(12, 2).HasColumnType("decimal(12,2)");

                b.HasKey("Id");

                b.HasIndex("ArtNr");
                // (SetArtNr, PosNr) is not unique, so the database allows two rows of one set with
                // the same PosNr.
                b.HasIndex("SetArtNr", "PosNr");

                b.ToTable("ArtikelSet", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.Beleg", b =>
            {
                b.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("int");
                // Beleg.Id is the IDENTITY key that positions, taxes, payments and links refer to.
                // BelegNr below is a separate number.
                SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));
                b.Property<string>("AHausId").HasMaxLength(10).HasColumnType("nvarchar(10)");
                b.Property<int?>("AbschlagProz").HasColumnType("int");
                b.Property<int?>("AdrNr").HasColumnType("int");
                b.Property<int?>("AdressgruppeNr").HasColumnType("int");
                b.Property<string>("AltBelegart").HasMaxLength(60).HasColumnType("char(1)");
                b.Property<string>("AltIBelNr").HasMaxLength(10).HasColumnType("nvarchar(10)");
                b.Property<string>("Anrede").HasMaxLength(50).HasColumnType("nvarchar(50)");
                b.Property<int?>("AnsprechpartnerNr").HasColumnType("int");
                b.Property<DateTime?>("Auftragsdatum").HasColumnType("date");
                // BelegNr is a plain int with no generation. The unique index with Belegart makes
                // it unique per document type only: "RE" 100 and "AN" 100 can coexist, but a
                // second "RE" 100 is refused.
                b.Property<int>("BelegNr").HasColumnType("int");
                // Belegart is a required varchar(3) code, the same type as BelegartEintrag.Code
                // and Nummernkreis.Belegart. This model declares no foreign key between them.
                b.Property<string>("Belegart").IsRequired().HasColumnType("varchar(3)");
                // Belegdatum is a non-nullable date, so every document has a day without a time.
                // It leads, or follows Belegart, in two of the indexes below.
                b.Property<DateTime>("Belegdatum").HasColumnType("date");
                b.Property<string>("BestellNrKunde").HasMaxLength(20).HasColumnType("nvarchar(20)");
                b.Property<DateTime?>("Bestelldatum").HasColumnType("date");
                b.Property<string>("Branche").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Branche1").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<bool>("Erledigt").HasColumnType("bit");
                b.Property<DateTime?>("ErledigtAm").HasColumnType("date");
                b.Property<DateTime?>("ErstelltAm").HasColumnType("datetime2");
                b.Property<int?>("ErstelltVon").HasColumnType("int");
                b.Property<DateTime?>("FibuBuchDatum").HasColumnType("date");
                b.Property<string>("FibuErloeskonto").HasMaxLength(8).HasColumnType("nvarchar(8)");
                b.Property<bool>("FibuGebucht").HasColumnType("bit");
                b.Property<DateTime?>("FibuValutaDatum").HasColumnType("date");
                b.Property<bool>("FrachtBerechnen").HasColumnType("bit");
                // Kopftext, Fusstext and Notiz are nvarchar(max), so their length is not capped at
                // a fixed size the way the address fields are.
                b.Property<string>("Fusstext").HasMaxLength(int.MaxValue).HasColumnType("nvarchar(max)");
                b.Property<DateTime?>("GeaendertAm").HasColumnType("datetime2");
                b.Property<int?>("GeaendertVon").HasColumnType("int");
                b.Property<bool>("Gedruckt").HasColumnType("bit");
                b.Property<string>("IlnKaeufer").HasMaxLength(15).HasColumnType("nvarchar(15)");
                b.Property<string>("IlnLieferanschrift").HasMaxLength(15).HasColumnType("nvarchar(15)");
                b.Property<string>("IlnLieferant").HasMaxLength(15).HasColumnType("nvarchar(15)");
                b.Property<string>("IlnRechnungsempf").HasMaxLength(15).HasColumnType("nvarchar(15)");
                b.Property<string>("IlnWarenempf").HasMaxLength(15).HasColumnType("nvarchar(15)");
                b.Property<bool>("IstAbschlagsbeleg").HasColumnType("bit");
                b.Property<string>("Kopftext").HasMaxLength(int.MaxValue).HasColumnType("nvarchar(max)");
                b.Property<string>("Kundenreferenz").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Kurzname").HasMaxLength(20).HasColumnType("nvarchar(20)");
                b.Property<string>("LandIso").HasMaxLength(60).HasColumnType("char(2)");
                b.Property<DateTime?>("LeistungBis").HasColumnType("date");
                b.Property<DateTime?>("Leistungsdatum").HasColumnType("date");
                b.Property<string>("LiefLandIso").HasMaxLength(60).HasColumnType("char(2)");
                b.Property<string>("LiefName1").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("LiefName2").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("LiefOrt").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("LiefPlz").HasMaxLength(10).HasColumnType("nvarchar(10)");
                b.Property<string>("LiefStrasse").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("LiefZusatz").HasMaxLength(60).HasColumnType("nvarchar(60)");
                // LieferadresseId links to a Lieferadresse by its identity Id, while the LiefName,
                // LiefStrasse, LiefPlz and LiefOrt columns hold address text directly on the
                // document.
                b.Property<int?>("LieferadresseId").HasColumnType("int");
                b.Property<string>("Lieferbedingung").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<DateTime?>("Liefertermin").HasColumnType("date");
                b.Property<int?>("MaklerNr").HasColumnType("int");
                b.Property<string>("Name1").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Name2").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<int?>("NettoTage").HasColumnType("int");
                b.Property<string>("Notiz").HasMaxLength(int.MaxValue).HasColumnType("nvarchar(max)");
                b.Property<string>("Ort").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Plz").HasMaxLength(10).HasColumnType("nvarchar(10)");
                b.Property<byte?>("Preisliste").HasColumnType("tinyint");
                b.Property<int?>("ProjektNr").HasColumnType("int");
                b.Property<decimal?>("ProvisionProz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<decimal?>("ProvisionSumme").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<decimal?>("Rabatt1Proz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<decimal?>("Rabatt2Proz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<decimal?>("Rabatt3Proz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<int?>("RechnungAdrNr").HasColumnType("int");
                // Rohertrag and the four Summe columns are non-nullable decimal(12,2), so a
                // document always stores these totals, with two decimal places.
                b.Property<decimal>("Rohertrag").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<byte[]>("RowVer").IsConcurrencyToken().IsRequired().ValueGeneratedOnAddOrUpdate().HasColumnType("rowversion");
                b.Property<decimal?>("Skonto1Proz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<int?>("Skonto1Tage").HasColumnType("int");
                b.Property<decimal?>("Skonto2Proz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<int?>("Skonto2Tage").HasColumnType("int");
                b.Property<decimal?>("Skontobetrag").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<decimal?>("SkontofaehigBetrag").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                // Status is a required char(1). It is indexed together with Belegart, for queries
                // that select documents of one type in one status.
                b.Property<string>("Status").IsRequired().HasColumnType("char(1)");
                b.Property<string>("Steuerberechnung").IsRequired().HasColumnType("char(1)");
                // StornoBelegId points at another row of this same table. The Restrict rule below
                // stops a document from being deleted while another document names it here.
                b.Property<int?>("StornoBelegId").HasColumnType("int");
                b.Property<string>("Strasse").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<decimal>("SummeBrutto").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<decimal>("SummeMwSt").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<decimal>("SummeNetto").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<decimal>("SummeNettoPos").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<string>("VLiefNr").HasMaxLength(10).HasColumnType("nvarchar(10)");
                b.Property<int?>("VersandartNr").HasColumnType("int");
                b.Property<decimal?>("Versandbetrag").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<int?>("WaehrungNr").HasColumnType("int");
                // Waehrungsfaktor uses decimal(12,5), the same type as Waehrung.Kurs: five places
                // after the point, up to 9,999,999.99999.
                b.Property<decimal?>("Waehrungsfaktor").HasPrecision(12, 5).HasColumnType("decimal(12,5)");
                b.Property<string>("Zahlart").HasColumnType("char(1)");
                b.Property<int?>("ZahlungskonditionNr").HasColumnType("int");
                b.Property<string>("ZentralReg").HasMaxLength(10).HasColumnType("nvarchar(10)");

                b.HasKey("Id");

                b.HasIndex("LieferadresseId");
                b.HasIndex("MaklerNr");
                b.HasIndex("StornoBelegId");
                b.HasIndex("WaehrungNr");
                // Both columns are non-nullable, so the unique index needs no filter: every row
                // takes part, and each (Belegart, BelegNr) pair can occur once.
                b.HasIndex("Belegart", "BelegNr").IsUnique();
                b.HasIndex("Belegart", "Belegdatum");
                b.HasIndex("Belegart", "Status");
                // This index serves a filter on AdrNr, on AdrNr plus Belegart, or on all three
                // with a date range, for example the invoices of one address within a month. It
                // does not serve a filter on Belegdatum alone.
                b.HasIndex("AdrNr", "Belegart", "Belegdatum");

                b.ToTable("Beleg", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.BelegPosition", b =>
            {
                b.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("int");
                SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));
                b.Property<bool>("Aktiv").HasColumnType("bit");
                b.Property<string>("ArtNr").HasMaxLength(25).HasColumnType("nvarchar(25)");
                b.Property<string>("ArtText").HasMaxLength(200).HasColumnType("nvarchar(200)");
                b.Property<string>("Artikelgruppe").HasMaxLength(5).HasColumnType("nvarchar(5)");
                // BelegId is the required foreign key to the owning Beleg. Deleting the Beleg
                // deletes its positions through the cascade declared below.
                b.Property<int>("BelegId").HasColumnType("int");
                b.Property<decimal?>("BelegRabatt1").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<decimal?>("BelegRabatt2").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<decimal?>("BelegRabatt3").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<bool>("Bonusfaehig").HasColumnType("bit");
                b.Property<DateTime?>("BuchDatum").HasColumnType("date");
                b.Property<string>("EanCode").HasMaxLength(14).HasColumnType("nvarchar(14)");
                b.Property<string>("EinheitText").HasMaxLength(10).HasColumnType("nvarchar(10)");
                b.Property<decimal>("EinzelEk").HasPrecision(12, 4).HasColumnType("decimal(12,4)");
                b.Property<decimal>("Einzelpreis").HasPrecision(12, 4).HasColumnType("decimal(12,4)");
                b.Property<decimal?>("Einzelpreis2").HasPrecision(12, 4).HasColumnType("decimal(12,4)");
                // Erfassungsart is a tinyint (0 to 255) and is part of the unique position index.
                b.Property<byte>("Erfassungsart").HasColumnType("tinyint");
                b.Property<bool>("Erledigt").HasColumnType("bit");
                b.Property<string>("ErloesKonto").HasMaxLength(8).HasColumnType("nvarchar(8)");
                b.Property<decimal>("Gesamtbetrag").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<decimal?>("Gewicht").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<bool>("KeineVerbuchung").HasColumnType("bit");
                b.Property<int?>("KostenstelleNr").HasColumnType("int");
                b.Property<string>("Langtext").HasMaxLength(int.MaxValue).HasColumnType("nvarchar(max)");
                b.Property<DateTime?>("Liefertermin").HasColumnType("date");
                b.Property<decimal>("Menge").HasPrecision(12, 3).HasColumnType("decimal(12,3)");
                b.Property<int?>("MengeneinheitNr").HasColumnType("int");
                b.Property<string>("Notiz").HasMaxLength(int.MaxValue).HasColumnType("nvarchar(max)");
                b.Property<int>("PosNr").HasColumnType("int");
                b.Property<string>("PosNrText").HasMaxLength(10).HasColumnType("nvarchar(10)");
                b.Property<byte?>("Preisliste").HasColumnType("tinyint");
                b.Property<bool>("Provision").HasColumnType("bit");
                b.Property<decimal?>("RabattBetrag").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<decimal>("RabattProz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<bool>("Rabattfaehig").HasColumnType("bit");
                b.Property<decimal?>("RohertragBetrag").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<decimal?>("RohertragProz").HasPrecision(7, 2).HasColumnType("decimal(7,2)");
                b.Property<bool>("Skontofaehig").HasColumnType("bit");
                b.Property<decimal>("Steuersatz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<string>("TextIntern").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<decimal?>("UrGesamtbetrag").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<decimal?>("UrMenge").HasPrecision(12, 3).HasColumnType("decimal(12,3)");
                // Zeilenart is a required char(1) code on every position.
                b.Property<string>("Zeilenart").IsRequired().HasColumnType("char(1)");
                b.Property<string>("Zeilendruck").HasMaxLength(60).HasColumnType("char(1)");
                b.Property<DateTime?>("Zeitstempel").HasColumnType("datetime2");

                b.HasKey("Id");

                b.HasIndex("ArtNr");
                b.HasIndex("MengeneinheitNr");
                // Within one Beleg, a PosNr may repeat only with a different Erfassungsart. For
                // example, PosNr 1 with Erfassungsart 0 and PosNr 1 with Erfassungsart 1 can
                // coexist, but a second PosNr 1 with Erfassungsart 0 in the same Beleg is refused.
                b.HasIndex("BelegId", "Erfassungsart", "PosNr").IsUnique();

                b.ToTable("BelegPosition", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.BelegSteuer", b =>
            {
                b.Property<int>("BelegId").HasColumnType("int");
                b.Property<decimal>("Steuersatz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<decimal>("MwSt").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<decimal>("Netto").HasPrecision(12, 2).HasColumnType("decimal(12,2)");

                // The key allows one row per tax rate per document. A Beleg with positions at
                // 19.00 and 7.00 has two rows, and a second row for 19.00 violates the key.
                // Because Steuersatz is decimal(5,2), 19 and 19.00 are the same key value.
                b.HasKey("BelegId", "Steuersatz");

                b.ToTable("BelegSteuer", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.BelegVerknuepfung", b =>
            {
                b.Property<int>("VonBelegId").HasColumnType("int");
                b.Property<int>("NachBelegId").HasColumnType("int");

                // The pair (VonBelegId, NachBelegId) can be stored only once, while the reverse
                // pair is a separate row. The key's leading column serves lookups by VonBelegId,
                // and the index on NachBelegId below serves the reverse direction.
                b.HasKey("VonBelegId", "NachBelegId");

                b.HasIndex("NachBelegId");

                b.ToTable("BelegVerknuepfung", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.BelegZahlung", b =>
            {
                b.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("int");
                SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));
                // BelegId is required and not unique, so one Beleg can hold any number of payment
                // rows.
                b.Property<int>("BelegId").HasColumnType("int");
                b.Property<string>("Bemerkung").HasMaxLength(100).HasColumnType("nvarchar(100)");
                b.Property<decimal>("Betrag").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<DateTime?>("Datum").HasColumnType("date");
                b.Property<int?>("GutschriftNr").HasColumnType("int");
                b.Property<decimal>("Skonto").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<string>("Zahlart").HasColumnType("char(1)");

                b.HasKey("Id");

                b.HasIndex("BelegId");

                b.ToTable("BelegZahlung", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.BelegartEintrag", b =>
            {
                // Code is the key, stored as varchar(3), the same type as Beleg.Belegart.
                b.Property<string>("Code").HasMaxLength(60).HasColumnType("varchar(3)");
                b.Property<string>("AltCode").HasMaxLength(60).HasColumnType("char(1)");
                b.Property<string>("Bereich").IsRequired().HasMaxLength(60).HasColumnType("char(1)");
                b.Property<string>("Bezeichnung").IsRequired().HasMaxLength(40).HasColumnType("nvarchar(40)");
                b.Property<byte>("Reihenfolge").HasColumnType("tinyint");

                b.HasKey("Code");

                // The entity is mapped to the table named Belegart, not to a table named after the
                // class.
                b.ToTable("Belegart", (string)null);

                // Seed rows are part of the model: migrations insert them, and later models are
                // compared against them. Changing or removing an entry here makes the next
                // migration update or delete that row. Rows are matched by Code, so changing a
                // Code counts as deleting one row and inserting another. The seven rows carry
                // Reihenfolge 1 to 7.
                b.HasData(
                    new { Code = "AN", AltCode = "a", Bereich = "V", Bezeichnung = "Angebot", Reihenfolge = (byte)1 },
                    new { Code = "AU", AltCode = "f", Bereich = "V", Bezeichnung = "Auftrag", Reihenfolge = (byte)2 },
                    new { Code = "LS", AltCode = "l", Bereich = "V", Bezeichnung = "Lieferschein", Reihenfolge = (byte)3 },
                    new { Code = "RE", AltCode = "r", Bereich = "V", Bezeichnung = "Rechnung", Reihenfolge = (byte)4 },
                    new { Code = "AR", AltCode = "c", Bereich = "V", Bezeichnung = "Abschlagsrechnung", Reihenfolge = (byte)5 },
                    new { Code = "GU", AltCode = "g", Bereich = "V", Bezeichnung = "Gutschrift", Reihenfolge = (byte)6 },
                    new { Code = "IN", AltCode = "i", Bereich = "V", Bezeichnung = "Interner Beleg", Reihenfolge = (byte)7 });
            });

            modelBuilder.Entity("NorbeVio.Domain.Benutzer", b =>
            {
                // Nr has no value generation, so user numbers are set on insert by the
                // application.
                b.Property<int>("Nr").HasColumnType("int");
                b.Property<string>("Abteilung").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<bool>("Aktiv").HasColumnType("bit");
                b.Property<string>("Email").HasMaxLength(100).HasColumnType("nvarchar(100)");
                b.Property<DateTime?>("LetzteAnmeldung").HasColumnType("datetime2");
                b.Property<string>("Name").IsRequired().HasMaxLength(50).HasColumnType("nvarchar(50)");
                b.Property<int?>("RolleNr").HasColumnType("int");
                b.Property<string>("WindowsLogin").HasMaxLength(100).HasColumnType("nvarchar(100)");

                b.HasKey("Nr");

                // The filter leaves rows with a NULL WindowsLogin out of the unique index. Without
                // it, SQL Server would treat NULLs as equal and allow only one user without a
                // login. With it, any number of users may have none, while two users with the same
                // non-null login are refused.
                b.HasIndex("WindowsLogin").IsUnique().HasFilter("[WindowsLogin] IS NOT NULL");

                b.ToTable("Benutzer", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.Firma", b =>
            {
                // Firma.Id has no value generation, so the row's Id is set explicitly when the
                // company row is created.
                b.Property<int>("Id").HasColumnType("int");
                b.Property<string>("Branche").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("BriefpapierPfad").HasMaxLength(500).HasColumnType("nvarchar(500)");
                b.Property<int?>("DebitorBis").HasColumnType("int");
                b.Property<int?>("DebitorVon").HasColumnType("int");
                b.Property<string>("Email").HasMaxLength(100).HasColumnType("nvarchar(100)");
                b.Property<string>("EmailInfo").HasMaxLength(70).HasColumnType("nvarchar(70)");
                b.Property<string>("EmailRechnung").HasMaxLength(70).HasColumnType("nvarchar(70)");
                b.Property<string>("Fax").HasMaxLength(25).HasColumnType("nvarchar(25)");
                b.Property<string>("GLN").HasMaxLength(15).HasColumnType("nvarchar(15)");
                b.Property<string>("Geschaeftsfuehrer").HasMaxLength(100).HasColumnType("nvarchar(100)");
                b.Property<string>("Handelsregister").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("ILN").HasMaxLength(15).HasColumnType("nvarchar(15)");
                b.Property<string>("Internet").HasMaxLength(100).HasColumnType("nvarchar(100)");
                b.Property<int?>("KreditorBis").HasColumnType("int");
                b.Property<int?>("KreditorVon").HasColumnType("int");
                b.Property<string>("LandIso").IsRequired().HasMaxLength(60).HasColumnType("char(2)");
                b.Property<string>("Name").IsRequired().HasMaxLength(100).HasColumnType("nvarchar(100)");
                b.Property<string>("Notiz").HasMaxLength(int.MaxValue).HasColumnType("nvarchar(max)");
                b.Property<string>("Ort").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("PdfPfad").HasMaxLength(200).HasColumnType("nvarchar(200)");
                b.Property<string>("Plz").HasMaxLength(10).HasColumnType("nvarchar(10)");
                // Rechnungshinweis must stay exactly as Up creates it, nvarchar(1000) and
                // nullable. Otherwise the next migration sees a difference and alters the column.
                b.Property<string>("Rechnungshinweis").HasMaxLength(1000).HasColumnType("nvarchar(1000)");
                b.Property<string>("Registergericht").HasMaxLength(60).HasColumnType("nvarchar(60)");
                // Firma also carries a rowversion, so concurrent edits to the company row are
                // detected the same way as for Adresse.
                b.Property<byte[]>("RowVer").IsConcurrencyToken().IsRequired().ValueGeneratedOnAddOrUpdate().HasColumnType("rowversion");
                b.Property<string>("SteuerNr").HasMaxLength(20).HasColumnType("nvarchar(20)");
                b.Property<string>("Strasse").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("TaxId").HasMaxLength(15).HasColumnType("nvarchar(15)");
                b.Property<string>("Telefon").HasMaxLength(25).HasColumnType("nvarchar(25)");
                b.Property<string>("UstIdNr").HasMaxLength(20).HasColumnType("nvarchar(20)");
                b.Property<string>("ZugferdPfad").HasMaxLength(200).HasColumnType("nvarchar(200)");

                b.HasKey("Id");

                b.ToTable("Firma", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.FirmaBank", b =>
            {
                b.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("int");
                SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));
                b.Property<string>("BIC").HasMaxLength(11).HasColumnType("nvarchar(11)");
                b.Property<string>("Bankname").IsRequired().HasMaxLength(60).HasColumnType("nvarchar(60)");
                // Bankname and IBAN are required. IBAN allows 34 characters, the maximum length of
                // an IBAN, and BIC allows 11, the longer of the two BIC lengths.
                b.Property<string>("IBAN").IsRequired().HasMaxLength(34).HasColumnType("nvarchar(34)");
                // No relationship to Firma is declared for FirmaBank in this model, so bank rows
                // stand in their own table.
                b.Property<byte>("Reihenfolge").HasColumnType("tinyint");

                b.HasKey("Id");

                b.ToTable("FirmaBank", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.Lieferadresse", b =>
            {
                b.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("int");
                SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));
                b.Property<string>("AHausId").HasMaxLength(10).HasColumnType("nvarchar(10)");
                // AdrNr is a required foreign key: each delivery address belongs to exactly one
                // Adresse and is deleted with it.
                b.Property<int>("AdrNr").HasColumnType("int");
                b.Property<int?>("AltNr").HasColumnType("int");
                b.Property<string>("Bemerkung").HasMaxLength(int.MaxValue).HasColumnType("nvarchar(max)");
                b.Property<string>("Branche").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<DateTime?>("ErstelltAm").HasColumnType("datetime2");
                b.Property<int?>("ErstelltVon").HasColumnType("int");
                b.Property<string>("Filialnummer").HasMaxLength(30).HasColumnType("nvarchar(30)");
                b.Property<string>("GLN").HasMaxLength(15).HasColumnType("nvarchar(15)");
                b.Property<DateTime?>("GeaendertAm").HasColumnType("datetime2");
                b.Property<int?>("GeaendertVon").HasColumnType("int");
                b.Property<string>("ILN").HasMaxLength(15).HasColumnType("nvarchar(15)");
                b.Property<string>("Kurzname").HasMaxLength(20).HasColumnType("nvarchar(20)");
                b.Property<string>("LandIso").IsRequired().HasMaxLength(60).HasColumnType("char(2)");
                b.Property<string>("Name1").IsRequired().HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Name2").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Ort").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Plz").HasMaxLength(10).HasColumnType("nvarchar(10)");
                b.Property<byte[]>("RowVer").IsConcurrencyToken().IsRequired().ValueGeneratedOnAddOrUpdate().HasColumnType("rowversion");
                b.Property<int?>("Steuerschluessel").HasColumnType("int");
                b.Property<string>("Strasse").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Telefax").HasMaxLength(30).HasColumnType("nvarchar(30)");
                b.Property<string>("Telefon").HasMaxLength(30).HasColumnType("nvarchar(30)");
                b.Property<string>("VLiefNr").HasMaxLength(10).HasColumnType("nvarchar(10)");
                b.Property<string>("ZentralReg").HasMaxLength(10).HasColumnType("nvarchar(10)");

                b.HasKey("Id");

                b.HasIndex("AdrNr");

                b.ToTable("Lieferadresse", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.Lieferbedingung", b =>
            {
                b.Property<int>("Nr").HasColumnType("int");
                b.Property<string>("Bezeichnung").IsRequired().HasMaxLength(50).HasColumnType("nvarchar(50)");

                b.HasKey("Nr");

                b.ToTable("Lieferbedingung", (string)null);

                // The six rows get fixed Nr values 1 to 6 because Nr has no identity. Adresse and
                // Beleg keep Lieferbedingung as nvarchar(60) text, not as a number pointing here.
                b.HasData(
                    new { Nr = 1, Bezeichnung = "frei Baustelle" },
                    new { Nr = 2, Bezeichnung = "frei Haus" },
                    new { Nr = 3, Bezeichnung = "ab Werk" },
                    new { Nr = 4, Bezeichnung = "ab Lager" },
                    new { Nr = 5, Bezeichnung = "unfrei" },
                    new { Nr = 6, Bezeichnung = "Abholung durch Kunden" });
            });

            modelBuilder.Entity("NorbeVio.Domain.Makler", b =>
            {
                // Nr is the key that Adresse.MaklerNr and Beleg.MaklerNr refer to. Both
                // relationships use Restrict, so a Makler still referenced cannot be deleted.
                b.Property<int>("Nr").HasColumnType("int");
                b.Property<string>("Anrede").HasMaxLength(30).HasColumnType("nvarchar(30)");
                b.Property<string>("BIC").HasMaxLength(11).HasColumnType("nvarchar(11)");
                b.Property<string>("Bankname").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("IBAN").HasMaxLength(34).HasColumnType("nvarchar(34)");
                b.Property<string>("Kurzname").HasMaxLength(10).HasColumnType("nvarchar(10)");
                b.Property<string>("Name1").IsRequired().HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Name2").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Notiz").HasMaxLength(int.MaxValue).HasColumnType("nvarchar(max)");
                b.Property<string>("Ort").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Plz").HasMaxLength(10).HasColumnType("nvarchar(10)");
                b.Property<string>("ProvisionOhneFracht").HasMaxLength(60).HasColumnType("char(1)");
                b.Property<decimal?>("ProvisionProz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<byte[]>("RowVer").IsConcurrencyToken().IsRequired().ValueGeneratedOnAddOrUpdate().HasColumnType("rowversion");
                b.Property<string>("Strasse").HasMaxLength(60).HasColumnType("nvarchar(60)");
                b.Property<string>("Telefax").HasMaxLength(30).HasColumnType("nvarchar(30)");
                b.Property<string>("Telefon").HasMaxLength(30).HasColumnType("nvarchar(30)");

                b.HasKey("Nr");

                b.ToTable("Makler", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.Mengeneinheit", b =>
            {
                b.Property<int>("Nr").HasColumnType("int");
                b.Property<string>("Bezeichnung").IsRequired().HasMaxLength(50).HasColumnType("nvarchar(50)");
                b.Property<string>("Kurzname").HasMaxLength(10).HasColumnType("nvarchar(10)");
                // UneceCode is required, so every unit of measure must carry a code before it can
                // be saved.
                b.Property<string>("UneceCode").IsRequired().HasMaxLength(10).HasColumnType("nvarchar(10)");

                b.HasKey("Nr");

                b.ToTable("Mengeneinheit", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.Nummernkreis", b =>
            {
                // The key is the document type, so there is at most one NaechsteNr per Belegart.
                // The column type matches Beleg.Belegart.
                b.Property<string>("Belegart").HasColumnType("varchar(3)");
                b.Property<int>("NaechsteNr").HasColumnType("int");

                b.HasKey("Belegart");

                b.ToTable("Nummernkreis", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.Steuerschluessel", b =>
            {
                b.Property<int>("Nr").HasColumnType("int");
                b.Property<byte?>("Berechnung").HasColumnType("tinyint");
                b.Property<string>("Bezeichnung").IsRequired().HasMaxLength(30).HasColumnType("nvarchar(30)");
                b.Property<int?>("ErloesKonto").HasColumnType("int");
                b.Property<bool>("Erwerbsteuer").HasColumnType("bit");
                b.Property<int?>("ErwerbsteuerKonto").HasColumnType("int");
                b.Property<int?>("SkontoKonto").HasColumnType("int");
                b.Property<int?>("SteuerKonto").HasColumnType("int");
                // Steuersatz is a non-nullable decimal(5,2), for example 19.00, with 999.99 as its
                // largest value.
                b.Property<decimal>("Steuersatz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<int?>("ZwischenKonto").HasColumnType("int");

                b.HasKey("Nr");

                b.ToTable("Steuerschluessel", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.Versandart", b =>
            {
                b.Property<int>("Nr").HasColumnType("int");
                b.Property<decimal?>("Betrag").HasPrecision(12, 2).HasColumnType("decimal(12,2)");
                b.Property<string>("Bezeichnung1").IsRequired().HasMaxLength(50).HasColumnType("nvarchar(50)");
                b.Property<string>("Bezeichnung2").HasMaxLength(50).HasColumnType("nvarchar(50)");
                // SteuerschluesselNr is optional. The Restrict rule below stops deleting a
                // Steuerschluessel that a Versandart still uses.
                b.Property<int?>("SteuerschluesselNr").HasColumnType("int");

                b.HasKey("Nr");

                b.HasIndex("SteuerschluesselNr");

                b.ToTable("Versandart", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.Waehrung", b =>
            {
                b.Property<int>("Nr").HasColumnType("int");
                b.Property<string>("Bezeichnung").IsRequired().HasMaxLength(50).HasColumnType("nvarchar(50)");
                b.Property<int?>("FibuNr").HasColumnType("int");
                b.Property<bool>("IstEuro").HasColumnType("bit");
                b.Property<decimal?>("Kurs").HasPrecision(12, 5).HasColumnType("decimal(12,5)");
                b.Property<string>("Kurz").HasMaxLength(5).HasColumnType("nvarchar(5)");
                // Nachkommastellen is a non-nullable tinyint, so its range is 0 to 255.
                b.Property<byte>("Nachkommastellen").HasColumnType("tinyint");

                b.HasKey("Nr");

                b.ToTable("Waehrung", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.Warengruppe", b =>
            {
                // Warengruppe.Nr is an nvarchar(5) key that matches the type of
                // Artikel.WarengruppeNr.
                b.Property<string>("Nr").HasMaxLength(5).HasColumnType("nvarchar(5)");
                b.Property<string>("Bezeichnung").IsRequired().HasMaxLength(30).HasColumnType("nvarchar(30)");
                b.Property<string>("FibuKontoWA").HasMaxLength(8).HasColumnType("nvarchar(8)");
                b.Property<string>("FibuKontoWE").HasMaxLength(8).HasColumnType("nvarchar(8)");
                b.Property<int?>("SteuerschlWA").HasColumnType("int");
                b.Property<int?>("SteuerschlWE").HasColumnType("int");
                b.Property<bool>("VorgabeBestand").HasColumnType("bit");
                b.Property<bool>("VorgabeBonus").HasColumnType("bit");
                b.Property<bool>("VorgabeProvision").HasColumnType("bit");
                b.Property<bool>("VorgabeRabatt").HasColumnType("bit");
                b.Property<bool>("VorgabeSkonto").HasColumnType("bit");

                b.HasKey("Nr");

                b.ToTable("Warengruppe", (string)null);
            });

            modelBuilder.Entity("NorbeVio.Domain.Zahlungskondition", b =>
            {
                b.Property<int>("Nr").HasColumnType("int");
                b.Property<string>("Bezeichnung").IsRequired().HasMaxLength(50).HasColumnType("nvarchar(50)");
                b.Property<int?>("NettoTage").HasColumnType("int");
                b.Property<decimal?>("Skonto1Proz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<int?>("Skonto1Tage").HasColumnType("int");
                b.Property<decimal?>("Skonto2Proz").HasPrecision(5, 2).HasColumnType("decimal(5,2)");
                b.Property<int?>("Skonto2Tage").HasColumnType("int");
                // Text is nvarchar(max), the only unbounded column of the payment terms.
                b.Property<string>("Text").HasMaxLength(int.MaxValue).HasColumnType("nvarchar(max)");

                b.HasKey("Nr");

                b.ToTable("Zahlungskondition", (string)null);
            });

            // This second pass on Adresse adds its foreign keys. All use Restrict, so a group,
            // Makler, shipping method, currency or payment term still referenced by an Adresse
            // cannot be deleted; SQL Server reports the constraint conflict. The foreign key
            // columns are nullable, so each relationship is optional, and NULL means no link.
            modelBuilder.Entity("NorbeVio.Domain.Adresse", b =>
            {
                b.HasOne("NorbeVio.Domain.Adressgruppe", "Adressgruppe").WithMany().HasForeignKey("AdressgruppeNr").OnDelete(DeleteBehavior.Restrict);
                b.HasOne("NorbeVio.Domain.Makler", "Makler").WithMany().HasForeignKey("MaklerNr").OnDelete(DeleteBehavior.Restrict);
                // A null navigation name means Adresse has no property for the Versandart or the
                // Waehrung. Only the key values VersandartNr and WaehrungNr are kept on the
                // entity.
                b.HasOne("NorbeVio.Domain.Versandart", null).WithMany().HasForeignKey("VersandartNr").OnDelete(DeleteBehavior.Restrict);
                b.HasOne("NorbeVio.Domain.Waehrung", null).WithMany().HasForeignKey("WaehrungNr").OnDelete(DeleteBehavior.Restrict);
                b.HasOne("NorbeVio.Domain.Zahlungskondition", "Zahlungskondition").WithMany().HasForeignKey("ZahlungskonditionNr").OnDelete(DeleteBehavior.Restrict);

                // These are the reference navigations that Adresse does expose, matching the names
                // given to HasOne above.
                b.Navigation("Adressgruppe");
                b.Navigation("Makler");
                b.Navigation("Zahlungskondition");
            });

            modelBuilder.Entity("NorbeVio.Domain.Ansprechpartner", b =>
            {
                // Cascade means deleting an Adresse also deletes its contacts in the database.
                // IsRequired makes AdrNr mandatory, so a contact cannot exist without an address.
                // The contacts appear on Adresse as the collection AnsprechpartnerListe.
                b.HasOne("NorbeVio.Domain.Adresse", null).WithMany("AnsprechpartnerListe").HasForeignKey("AdrNr").OnDelete(DeleteBehavior.Cascade).IsRequired();
            });

            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
            {
                b.HasOne("NorbeVio.Domain.Mengeneinheit", "Mengeneinheit").WithMany().HasForeignKey("MengeneinheitNr").OnDelete(DeleteBehavior.Restrict);
                // Artikel has two foreign keys to Steuerschluessel. Only SteuerschlWA gets a
                // navigation (SteuerschluesselWA); SteuerschlWE is kept as a bare key. Both use
                // Restrict.
                b.HasOne("NorbeVio.Domain.Steuerschluessel", "SteuerschluesselWA").WithMany().HasForeignKey("SteuerschlWA").OnDelete(DeleteBehavior.Restrict);
                b.HasOne("NorbeVio.Domain.Steuerschluessel", null).WithMany().HasForeignKey("SteuerschlWE").OnDelete(DeleteBehavior.Restrict);
                b.HasOne("NorbeVio.Domain.Warengruppe", null).WithMany().HasForeignKey("WarengruppeNr").OnDelete(DeleteBehavior.Restrict);

                b.Navigation("Mengeneinheit");
                b.Navigation("SteuerschluesselWA");
            });

            modelBuilder.Entity("NorbeVio.Domain.ArtikelPreis", b =>
            {
                // Prices depend on their article: deleting an Artikel deletes all its ArtikelPreis
                // rows in the same statement.
                b.HasOne("NorbeVio.Domain.Artikel", null).WithMany("Preise").HasForeignKey("ArtNr").OnDelete(DeleteBehavior.Cascade).IsRequired();
            });

            modelBuilder.Entity("NorbeVio.Domain.ArtikelSet", b =>
            {
                b.HasOne("NorbeVio.Domain.Artikel", "Komponente").WithMany().HasForeignKey("ArtNr").OnDelete(DeleteBehavior.Restrict);
                // The two foreign keys to Artikel behave differently. Deleting set article X
                // removes all of X's set rows through the cascade on SetArtNr. Deleting article Y
                // while some set row names Y as its Komponente fails under Restrict until that row
                // is removed.
                b.HasOne("NorbeVio.Domain.Artikel", null).WithMany("SetPositionen").HasForeignKey("SetArtNr").OnDelete(DeleteBehavior.Cascade).IsRequired();

                b.Navigation("Komponente");
            });

            modelBuilder.Entity("NorbeVio.Domain.Beleg", b =>
            {
                // Every Beleg relationship uses Restrict, so an Adresse, Lieferadresse, Makler,
                // Waehrung or other Beleg still referenced by a document cannot be deleted while
                // that document exists.
                b.HasOne("NorbeVio.Domain.Adresse", "Adresse").WithMany().HasForeignKey("AdrNr").OnDelete(DeleteBehavior.Restrict);
                b.HasOne("NorbeVio.Domain.Lieferadresse", null).WithMany().HasForeignKey("LieferadresseId").OnDelete(DeleteBehavior.Restrict);
                b.HasOne("NorbeVio.Domain.Makler", null).WithMany().HasForeignKey("MaklerNr").OnDelete(DeleteBehavior.Restrict);
                // This is the self-reference for StornoBelegId. Restrict applies to rows of the
                // same table, so the document that another document names must be kept as long as
                // that reference stays.
                b.HasOne("NorbeVio.Domain.Beleg", null).WithMany().HasForeignKey("StornoBelegId").OnDelete(DeleteBehavior.Restrict);
                b.HasOne("NorbeVio.Domain.Waehrung", "Waehrung").WithMany().HasForeignKey("WaehrungNr").OnDelete(DeleteBehavior.Restrict);

                b.Navigation("Adresse");
                b.Navigation("Waehrung");
            });

            modelBuilder.Entity("NorbeVio.Domain.BelegPosition", b =>
            {
                // Positions depend on their Beleg: deleting the document deletes its positions.
                // MengeneinheitNr on the next line is optional and uses Restrict.
                b.HasOne("NorbeVio.Domain.Beleg", null).WithMany("Positionen").HasForeignKey("BelegId").OnDelete(DeleteBehavior.Cascade).IsRequired();
                b.HasOne("NorbeVio.Domain.Mengeneinheit", null).WithMany().HasForeignKey("MengeneinheitNr").OnDelete(DeleteBehavior.Restrict);
            });

            modelBuilder.Entity("NorbeVio.Domain.BelegSteuer", b =>
            {
                // Tax rows are owned by their Beleg and are removed with it through the cascade,
                // just like the positions.
                b.HasOne("NorbeVio.Domain.Beleg", null).WithMany("Steuern").HasForeignKey("BelegId").OnDelete(DeleteBehavior.Cascade).IsRequired();
            });

            modelBuilder.Entity("NorbeVio.Domain.BelegVerknuepfung", b =>
            {
                // Both sides of a link use Restrict. Before a Beleg can be deleted, every
                // BelegVerknuepfung row naming it on either side has to be removed first. Its
                // positions, tax rows and payments then go automatically through their cascades.
                b.HasOne("NorbeVio.Domain.Beleg", null).WithMany().HasForeignKey("NachBelegId").OnDelete(DeleteBehavior.Restrict).IsRequired();
                b.HasOne("NorbeVio.Domain.Beleg", null).WithMany().HasForeignKey("VonBelegId").OnDelete(DeleteBehavior.Restrict).IsRequired();
            });

            modelBuilder.Entity("NorbeVio.Domain.BelegZahlung", b =>
            {
                // Payments are deleted together with their Beleg through the cascade.
                b.HasOne("NorbeVio.Domain.Beleg", null).WithMany("Zahlungen").HasForeignKey("BelegId").OnDelete(DeleteBehavior.Cascade).IsRequired();
            });

            modelBuilder.Entity("NorbeVio.Domain.Lieferadresse", b =>
            {
                // Deleting an Adresse cascades to its delivery addresses. Because Beleg refers to
                // Lieferadresse with Restrict, the whole delete fails if any document still uses
                // one of those delivery addresses.
                b.HasOne("NorbeVio.Domain.Adresse", null).WithMany("Lieferadressen").HasForeignKey("AdrNr").OnDelete(DeleteBehavior.Cascade).IsRequired();
            });

            modelBuilder.Entity("NorbeVio.Domain.Versandart", b =>
            {
                // A Steuerschluessel still named by a Versandart cannot be deleted.
                b.HasOne("NorbeVio.Domain.Steuerschluessel", null).WithMany().HasForeignKey("SteuerschluesselNr").OnDelete(DeleteBehavior.Restrict);
            });

            // This third pass declares the collection navigations named in WithMany above. Adresse
            // exposes its contacts and its delivery addresses, the two collections that cascade
            // from it.
            modelBuilder.Entity("NorbeVio.Domain.Adresse", b =>
            {
                b.Navigation("AnsprechpartnerListe");
                b.Navigation("Lieferadressen");
            });

            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
            {
                // Preise and SetPositionen are the two cascading collections of an Artikel.
                // Components referenced through Komponente are not among them.
                b.Navigation("Preise");
                b.Navigation("SetPositionen");
            });

            modelBuilder.Entity("NorbeVio.Domain.Beleg", b =>
            {
                // Positionen, Steuern and Zahlungen are the document's cascading collections.
                // BelegVerknuepfung has no navigation on Beleg, so links are reached only through
                // their own table.
                b.Navigation("Positionen");
                b.Navigation("Steuern");
                b.Navigation("Zahlungen");
            });
        }
    }
}
