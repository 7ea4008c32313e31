/*
 * Adds three nullable columns to the Lieferadresse table: email as varchar(70), and UstIdNr and
 * Steuernummer as varchar(15). It also describes the whole entity model of FakturaDbContext as it
 * stands once they exist. Up sends raw SQL that tests each column with COL_LENGTH before altering
 * the table, so a database that already holds some of them gets only the missing ones. Down drops
 * all three in reverse order. BuildTargetModel runs no SQL; it gives the migrations framework the
 * full target model, whose Lieferadresse entry maps the new properties to the same names and types
 * that Up creates.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorbeVio.Data.Migrations;

/// <summary>Die Lieferadresse bekommt ein eigenes Mail-Feld sowie eigene UStIdNr/Steuernummer.</summary>
[DbContext(typeof(FakturaDbContext))]
[Migration("20261008141000_LieferadresseEmailSteuer")]
public class LieferadresseEmailSteuer : Migration
{
    /// <inheritdoc/>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The IF guard skips the ALTER when the column is already present, because COL_LENGTH
        // returns NULL only when it cannot find the column. Example: with email already in place
        // and the other two absent, this statement adds nothing and the next two add UstIdNr and
        // Steuernummer. The Lieferadresse table has to exist beforehand, because COL_LENGTH also
        // returns NULL for a missing table and the ALTER then fails. Each new column is nullable,
        // so existing rows simply read NULL and no default value is needed.
        migrationBuilder.Sql(
            "IF COL_LENGTH('dbo.Lieferadresse', 'email') IS NULL " +
            "ALTER TABLE [Lieferadresse] ADD [email] varchar(70) NULL;");
        // The varchar(15) type and the nullability must stay in step with the UstIdNr property of
        // Lieferadresse in the target model below, which is mapped as non-Unicode with length 15.
        // If only one side changes, the next migration computed against that model reports a
        // difference. A database that already has the column keeps its old definition, because the
        // guard checks only whether the column exists.
        migrationBuilder.Sql(
            "IF COL_LENGTH('dbo.Lieferadresse', 'UstIdNr') IS NULL " +
            "ALTER TABLE [Lieferadresse] ADD [UstIdNr] varchar(15) NULL;");
        // Same guard as the two statements above. An existing column of this name is left exactly
        // as it is, whatever its type or length, because the COL_LENGTH result is only compared
        // with NULL and never with the expected 15.
        migrationBuilder.Sql(
            "IF COL_LENGTH('dbo.Lieferadresse', 'Steuernummer') IS NULL " +
            "ALTER TABLE [Lieferadresse] ADD [Steuernummer] varchar(15) NULL;");
    }

    /// <inheritdoc/>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Down removes the columns without any existence check, in the reverse order of Up, and
        // any values stored in them are lost. Up may have skipped a column that was already there,
        // so rolling back can remove a column this migration did not create. Dropping a column
        // that is absent raises an error on SQL Server, so Down expects all three columns to
        // exist.
        migrationBuilder.DropColumn(name: "Steuernummer", table: "Lieferadresse");
        migrationBuilder.DropColumn(name: "UstIdNr", table: "Lieferadresse");
        // The name here is the lower-case database column, matching HasColumnName email in the
        // target model. The mapped property is called Email, but DropColumn works on column names.
        migrationBuilder.DropColumn(name: "email", table: "Lieferadresse");
    }

    /// <inheritdoc/>
    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
#pragma warning disable 612, 618
        modelBuilder
            .HasAnnotation("ProductVersion", "10.0.12")
            .HasAnnotation("Relational:MaxIdentifierLength", 128);

        // Makes IDENTITY the model-wide default for value generation on SQL Server. It takes
        // effect only for keys that are also marked ValueGeneratedOnAdd, such as
        // Ansprechpartner.Id or Beleg.Id below. Keys such as Adresse.AdrNr, Artikel.ArtNr or
        // Firma.Id carry no such mark, so each insert must supply their value.
        SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

        // Adresse is the widest master table in this model and the principal for Ansprechpartner,
        // Lieferadresse and Beleg. Entities are named here by string rather than by CLR type, so
        // this description stays valid even when the domain classes change later.
        modelBuilder.Entity("NorbeVio.Domain.Adresse", b =>
                {
                    // AdrNr is the primary key and has no value generation. The caller picks the
                    // number, and inserting a number that already exists fails on the key instead
                    // of receiving a fresh value. The same int is stored in Ansprechpartner.AdrNr,
                    // Lieferadresse.AdrNr and Beleg.AdrNr to point back at the address.
                    b.Property<int>("AdrNr")
                        .HasColumnType("int");

                    b.Property<string>("AHausId")
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    // AdressTyp is a required fixed-width char(1), so it always holds exactly one
                    // character. Together with AdrNr it forms the composite index further down,
                    // which lets queries filtered by type read their rows in number order.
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

                    // BankNr is smallint, so only values from -32768 to 32767 fit, a narrower
                    // range than the int numbers used elsewhere in this model.
                    b.Property<short?>("BankNr")
                        .HasColumnType("smallint");

                    b.Property<string>("Bankname")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    // 2147483647 is int.MaxValue. Paired with nvarchar(max), it marks the column
                    // as unbounded text stored up to about 2 GB, rather than a length the database
                    // checks. Every other nvarchar(max) column below uses the same value.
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

                    // Email here is nvarchar(100), whereas Lieferadresse stores its email as
                    // varchar(70). An address of 71 to 100 characters, or one with characters
                    // outside the column's code page, fits in this column but cannot be stored
                    // unchanged in that one.
                    b.Property<string>("Email")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    b.Property<string>("EmailRechnung")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    // A non-nullable bool mapped to bit: a row never stores NULL here, and a new
                    // entity that leaves the property unset is written as false.
                    b.Property<bool>("Entgeltminderung")
                        .HasColumnType("bit");

                    // The audit pairs ErstelltAm with ErstelltVon and GeaendertAm with
                    // GeaendertVon are nullable, so rows without audit values are valid. datetime2
                    // keeps the full range and precision of a DateTime.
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

                    // decimal(12,2) holds 12 digits, 2 of them after the point, so the largest
                    // value is 9,999,999,999.99. A value with more fractional digits cannot be
                    // kept exactly. MindestAuftragswert and the money columns of Beleg share this
                    // type.
                    b.Property<decimal?>("Kreditlimit")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    // Kurzname and Name1 are both required and both indexed below, so lookups by
                    // either can seek instead of scan. Neither index is unique, so two addresses
                    // may share a Kurzname or a Name1.
                    b.Property<string>("Kurzname")
                        .IsRequired()
                        .HasMaxLength(20)
                        .HasColumnType("nvarchar(20)");

                    b.Property<string>("Land")
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.Property<string>("LandArt")
                        .HasColumnType("char(1)");

                    // The stored type is char(2), so the database holds exactly two characters and
                    // pads a shorter value with a trailing space. The country code is required
                    // here but optional on Beleg.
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

                    // Percentages use decimal(5,2), which ranges up to 999.99: a value such as
                    // 12.5 fits, 1000 does not. ProvisionProz and the three Rabatt fields all
                    // share this type.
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

                    // RowVer is a SQL Server rowversion, which the database changes on every
                    // insert and update; the application never writes it, hence
                    // ValueGeneratedOnAddOrUpdate. As a concurrency token, EF adds the loaded
                    // value to the WHERE clause of each UPDATE and DELETE. If another writer
                    // changed the row in the meantime, no row matches and SaveChanges throws
                    // DbUpdateConcurrencyException.
                    b.Property<byte[]>("RowVer")
                        .IsConcurrencyToken()
                        .IsRequired()
                        .ValueGeneratedOnAddOrUpdate()
                        .HasColumnType("rowversion");

                    // There are two Skonto steps, each a percentage with its own day count. All
                    // four columns are nullable, so an address can carry one step, two or none.
                    // Zahlungskondition and Beleg repeat the same four columns.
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

                    // StdLieferAdrNr and StdRechnungAdrNr are plain nullable ints. No relationship
                    // in this model refers to them, so the database does not check that they point
                    // at an existing row.
                    b.Property<int?>("StdLieferAdrNr")
                        .HasColumnType("int");

                    b.Property<int?>("StdRechnungAdrNr")
                        .HasColumnType("int");

                    // Steuerberechnung is a required char(1), so every address needs a
                    // one-character value. Beleg has a column of the same name and type.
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

                    // The key is AdrNr alone, so every table that refers to an address stores just
                    // that int.
                    b.HasKey("AdrNr");

                    // The single-column indexes on AdressgruppeNr, MaklerNr, VersandartNr,
                    // WaehrungNr and ZahlungskonditionNr back the foreign keys declared in the
                    // relationship block near the end. Without them, deleting one of those lookup
                    // rows would make the database scan Adresse while it checks the Restrict rule.
                    b.HasIndex("AdressgruppeNr");

                    b.HasIndex("Kurzname");

                    b.HasIndex("MaklerNr");

                    b.HasIndex("Name1");

                    b.HasIndex("VersandartNr");

                    b.HasIndex("WaehrungNr");

                    b.HasIndex("ZahlungskonditionNr");

                    // Composite index on AdressTyp then AdrNr. An equality filter on the type
                    // followed by a range or sort on the number is served by one seek. A filter on
                    // AdrNr alone cannot use this index and relies on the primary key instead.
                    b.HasIndex("AdressTyp", "AdrNr");

                    // The null schema places the table in the connection's default schema. The
                    // table name is given explicitly and need not match the entity's type name, as
                    // Banken and Belegart show later.
                    b.ToTable("Adresse", (string)null);
                });

            // Adressgruppe is a lookup table keyed by a caller-supplied Nr. Adresse.AdressgruppeNr
            // refers to it with Restrict, so a group still assigned to any address cannot be
            // deleted.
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

            modelBuilder.Entity("NorbeVio.Domain.Ansprechpartner", b =>
                {
                    // Unlike Adresse, Ansprechpartner gets its Id from an IDENTITY column, set up
                    // by ValueGeneratedOnAdd together with UseIdentityColumn on the next line. EF
                    // leaves Id out of the INSERT and reads the generated value back during
                    // SaveChanges.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Abteilung")
                        .HasMaxLength(40)
                        .HasColumnType("nvarchar(40)");

                    // AdrNr is required and ties the contact to its Adresse. The relationship
                    // below cascades, so deleting the address also deletes its contacts.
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

                    // Geburtsdatum uses the date type, so any time portion of the DateTime is not
                    // kept.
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

            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
                {
                    // Artikel is keyed by a string article number of up to 25 characters, again
                    // without value generation. The ArtNr columns of ArtikelPreis, ArtikelSet and
                    // BelegPosition, and ArtikelSet.SetArtNr, all use the same nvarchar(25), so
                    // any value valid here fits there.
                    b.Property<string>("ArtNr")
                        .HasMaxLength(25)
                        .HasColumnType("nvarchar(25)");

                    // Stock quantities use decimal(12,3), with three decimal places and a maximum
                    // of 999,999,999.999. Auftragsbestand, Bestellt, InventurBestand, Lagerbestand
                    // and Mindestbestand share this type, as does BelegPosition.Menge.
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

                    // Purchase prices keep four decimals in decimal(12,4), up to 99,999,999.9999,
                    // while the totals on Beleg use two. Example: a unit cost of 0.0125 is stored
                    // exactly here, but would become a two-decimal amount in a (12,2) column.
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

                    // SetBerechnung is a non-nullable int with no default in the model, so an
                    // article written without setting it stores 0.
                    b.Property<int>("SetBerechnung")
                        .HasColumnType("int");

                    b.Property<bool>("Skontofaehig")
                        .HasColumnType("bit");

                    b.Property<int?>("SteuerschlWA")
                        .HasColumnType("int");

                    b.Property<int?>("SteuerschlWE")
                        .HasColumnType("int");

                    // Text1 is the only required text column of an article and is indexed below
                    // for searching. The index is not unique, so two articles may share the same
                    // Text1.
                    b.Property<string>("Text1")
                        .IsRequired()
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.Property<string>("Text2")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    // WarengruppeNr matches the nvarchar(5) key of Warengruppe and is enforced by
                    // a Restrict relationship near the end. An article may name only an existing
                    // group, and a group that still has articles cannot be deleted.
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

                    b.HasIndex("Text1");

                    b.HasIndex("WarengruppeNr");

                    b.ToTable("Artikel", (string)null);
                });

            modelBuilder.Entity("NorbeVio.Domain.ArtikelPreis", b =>
                {
                    b.Property<string>("ArtNr")
                        .HasMaxLength(25)
                        .HasColumnType("nvarchar(25)");

                    // Preisgruppe and Preisliste are bytes stored as tinyint, so each is limited
                    // to 0 through 255. Being part of the key, both are required.
                    b.Property<byte>("Preisgruppe")
                        .HasColumnType("tinyint");

                    b.Property<byte>("Preisliste")
                        .HasColumnType("tinyint");

                    // Preis is non-nullable and keeps four decimals, the same scale as the
                    // purchase prices of Artikel.
                    b.Property<decimal>("Preis")
                        .HasPrecision(12, 4)
                        .HasColumnType("decimal(12,4)");

                    // The key spans article, price group and price list, so each article has at
                    // most one price per group and list. Example: article A-1 may hold rows for
                    // (1,1), (1,2) and (2,1), but a second (1,1) row is rejected.
                    b.HasKey("ArtNr", "Preisgruppe", "Preisliste");

                    b.ToTable("ArtikelPreis", (string)null);
                });

            // Each row belongs to the set article named by SetArtNr and may name a component
            // article in ArtNr. PosNr orders the rows within the set. The rows hang off the set
            // through the SetPositionen collection of Artikel.
            modelBuilder.Entity("NorbeVio.Domain.ArtikelSet", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    // ArtNr is optional, so a set row may carry only a Bezeichnung and prices
                    // without pointing at a component. When ArtNr is given, it must name an
                    // existing Artikel.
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

                    b.Property<string>("Spalte")
                        .HasMaxLength(60)
                        .HasColumnType("char(1)");

                    b.Property<decimal?>("VkPreis")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    b.HasKey("Id");

                    b.HasIndex("ArtNr");

                    // The index on SetArtNr then PosNr reads the rows of one set already in
                    // position order. It is not unique, so two rows of the same set may share a
                    // PosNr.
                    b.HasIndex("SetArtNr", "PosNr");

                    b.ToTable("ArtikelSet", (string)null);
                });

            // Bank is a lookup of banks keyed by a caller-supplied Nr and stored in a table named
            // Banken.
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

                    // Land has a database default of DE, which is why it is also marked
                    // ValueGeneratedOnAdd. When the property is left null on insert, EF omits the
                    // column and the database fills in DE; any other value is written as given.
                    // The column is non-Unicode varchar(2).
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

                    // Bic alone, and Land with Blz together, are indexed. Neither index is unique,
                    // so lookups by BIC, or by bank code within one country, avoid a scan while
                    // duplicate rows remain possible.
                    b.HasIndex("Land", "Blz");

                    b.ToTable("Banken", (string)null);
                });

            // Beleg is the document header for every document type, and Belegart tells the types
            // apart. Besides AdrNr, it carries its own address, delivery, payment and pricing
            // columns. Its children Positionen, Steuern, Zahlungen and Abzuege are owned through
            // the cascading relationships near the end.
            modelBuilder.Entity("NorbeVio.Domain.Beleg", b =>
                {
                    // An IDENTITY key, as on Ansprechpartner. The document number within a
                    // document type is the separate BelegNr column.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("AHausId")
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.Property<decimal>("AbschlaegeBrutto")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    b.Property<int?>("AbschlagNr")
                        .HasColumnType("int");

                    b.Property<int?>("AbschlagProz")
                        .HasColumnType("int");

                    // AdrNr is nullable, so a document may exist without an Adresse. When it is
                    // set, the Restrict relationship keeps that address from being deleted while
                    // the document exists.
                    b.Property<int?>("AdrNr")
                        .HasColumnType("int");

                    b.Property<int?>("AdressgruppeNr")
                        .HasColumnType("int");

                    // AltBelegart is stored as char(1), while Belegart is varchar(3). This mirrors
                    // the AltCode and Code columns of the seeded Belegart table.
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

                    // BelegNr is the number within one document type, as enforced by the unique
                    // index on Belegart with BelegNr further down. Nummernkreis keeps one
                    // NaechsteNr per Belegart, but no relationship in this model links that table
                    // to Beleg.
                    b.Property<int>("BelegNr")
                        .HasColumnType("int");

                    b.Property<string>("Belegart")
                        .IsRequired()
                        .HasColumnType("varchar(3)");

                    // Belegdatum is a required date with no time part. It appears in two of the
                    // composite indexes below.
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

                    // LieferadresseId points at a Lieferadresse row through a Restrict
                    // relationship. The Lief-prefixed columns beside it hold delivery address text
                    // on the document itself.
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

                    // Rohertrag and the four Summe columns are non-nullable decimal(12,2), so a
                    // new document that leaves any of them unset writes 0 for it.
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

                    b.Property<string>("Status")
                        .IsRequired()
                        .HasColumnType("char(1)");

                    b.Property<string>("Steuerberechnung")
                        .IsRequired()
                        .HasColumnType("char(1)");

                    // StornoBelegId refers back to this same table. A document may point at
                    // another Beleg, and the Restrict rule stops deleting a document that is still
                    // referenced this way.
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

                    // Waehrungsfaktor keeps five decimals in decimal(12,5), up to 9,999,999.99999,
                    // the same type as Waehrung.Kurs.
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

                    // The indexes on LieferadresseId, MaklerNr, StornoBelegId and WaehrungNr back
                    // the foreign keys declared further down, so the Restrict checks can seek.
                    b.HasIndex("LieferadresseId");

                    b.HasIndex("MaklerNr");

                    b.HasIndex("StornoBelegId");

                    b.HasIndex("WaehrungNr");

                    // Document numbers are unique per document type. Example: (RE, 1001) and (AN,
                    // 1001) can both exist, but a second (RE, 1001) fails with a duplicate-key
                    // error on insert. Any code that assigns BelegNr must produce distinct numbers
                    // within each Belegart.
                    b.HasIndex("Belegart", "BelegNr")
                        .IsUnique();

                    // The two indexes, on Belegart with Belegdatum and on Belegart with Status,
                    // serve listings of one document type by date or by state. Neither is unique.
                    b.HasIndex("Belegart", "Belegdatum");

                    b.HasIndex("Belegart", "Status");

                    // This index serves the documents of one address, optionally narrowed to a
                    // type and a date range. Because AdrNr leads it, it also backs the AdrNr
                    // foreign key, so no separate AdrNr index is declared.
                    b.HasIndex("AdrNr", "Belegart", "Belegdatum");

                    b.ToTable("Beleg", (string)null);
                });

            // Each row links two Beleg rows: BelegId is the document that owns the row through its
            // Abzuege collection, and AbschlagBelegId is the other referenced document. The row
            // also stores its own BelegNr, Belegdatum and amounts.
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

                    // Brutto, MwSt and Netto are required decimal(12,2) amounts, so each row
                    // carries all three values.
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

            // These are the positions of a document. The Positionen collection of Beleg owns them,
            // and they are deleted together with the document.
            modelBuilder.Entity("NorbeVio.Domain.BelegPosition", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<bool>("Aktiv")
                        .HasColumnType("bit");

                    // ArtNr is only indexed. The relationships below tie a position to Beleg and
                    // Mengeneinheit but not to Artikel, so a position keeps its ArtNr value
                    // whether or not such an article exists.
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

                    // Erfassungsart is a required byte and part of the unique index below. The
                    // same PosNr may therefore appear more than once in a document, as long as
                    // Erfassungsart differs.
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

                    // RohertragProz is decimal(7,2), wider than the (5,2) percentages, so values
                    // up to 99,999.99 fit.
                    b.Property<decimal?>("RohertragProz")
                        .HasPrecision(7, 2)
                        .HasColumnType("decimal(7,2)");

                    b.Property<bool>("Skontofaehig")
                        .HasColumnType("bit");

                    // Steuersatz is stored on each position as decimal(5,2). BelegSteuer uses the
                    // same type as part of its key.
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

                    // Unique on BelegId, Erfassungsart and PosNr. Example: positions (7, 0, 1) and
                    // (7, 1, 1) can coexist, while a second (7, 0, 1) fails. EF writes each
                    // changed row with its own UPDATE, so swapping the PosNr values of two
                    // positions can collide in between.
                    b.HasIndex("BelegId", "Erfassungsart", "PosNr")
                        .IsUnique();

                    b.ToTable("BelegPosition", (string)null);
                });

            // There is one row per tax rate per document, holding that rate's net amount and tax.
            modelBuilder.Entity("NorbeVio.Domain.BelegSteuer", b =>
                {
                    b.Property<int>("BelegId")
                        .HasColumnType("int");

                    b.Property<decimal>("Steuersatz")
                        .HasPrecision(5, 2)
                        .HasColumnType("decimal(5,2)");

                    // MwSt and Netto are required decimal(12,2) amounts for the given rate.
                    b.Property<decimal>("MwSt")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    b.Property<decimal>("Netto")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    // With BelegId and Steuersatz as the key, a document with positions at 19.00
                    // and 7.00 holds two rows, and a second 19.00 row for the same document is
                    // rejected. Steuersatz is compared as a decimal value, so 19 and 19.00 count
                    // as the same key.
                    b.HasKey("BelegId", "Steuersatz");

                    b.ToTable("BelegSteuer", (string)null);
                });

            // A pure link table between two Beleg rows, with no columns beyond the two ids.
            modelBuilder.Entity("NorbeVio.Domain.BelegVerknuepfung", b =>
                {
                    b.Property<int>("VonBelegId")
                        .HasColumnType("int");

                    b.Property<int>("NachBelegId")
                        .HasColumnType("int");

                    // The composite key admits each ordered pair once: (5, 9) and (9, 5) are
                    // distinct rows, but a second (5, 9) is rejected. VonBelegId leads the key, so
                    // reads from the source side use it directly. The separate NachBelegId index
                    // serves the other direction.
                    b.HasKey("VonBelegId", "NachBelegId");

                    b.HasIndex("NachBelegId");

                    b.ToTable("BelegVerknuepfung", (string)null);
                });

            // Payments recorded against a Beleg. Betrag and Skonto are non-nullable amounts, while
            // Datum, GutschriftNr and Zahlart are optional.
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

                    // This index backs the required BelegId foreign key and loads the Zahlungen
                    // collection of one document.
                    b.HasIndex("BelegId");

                    b.ToTable("BelegZahlung", (string)null);
                });

            modelBuilder.Entity("NorbeVio.Domain.BelegartEintrag", b =>
                {
                    // Code is a string key of type varchar(3), the same type as the Belegart
                    // columns of Beleg, FormularKunde, FormularZuordnung, Formularvorlage and
                    // Nummernkreis. None of those columns is tied to this table by a relationship
                    // in this model.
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

                    // The entity BelegartEintrag is stored in a table named Belegart.
                    b.ToTable("Belegart", (string)null);

                    // HasData makes these seven rows part of the model, so they are inserted by a
                    // migration. Later edits, additions or removals here become update, insert or
                    // delete statements in the next migration. Rows are matched by Code, so
                    // renaming a Code counts as deleting one row and adding another. Reihenfolge
                    // runs from 1 to 7, and Bereich is V in each row.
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

                    // A filtered unique index: only rows with a WindowsLogin take part. Any number
                    // of users may have no login, while two users with the same login are
                    // rejected. Nr, the key, is supplied by the caller.
                    b.HasIndex("WindowsLogin")
                        .IsUnique()
                        .HasFilter("[WindowsLogin] IS NOT NULL");

                    b.ToTable("Benutzer", (string)null);
                });

            // Firma holds company data, mail and SMTP settings, and file paths. Its Id is supplied
            // by the caller, and no relationship in this model points at it.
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

                    // MailText is nvarchar(4000), the longest bounded nvarchar that SQL Server
                    // allows. Longer text would need nvarchar(max).
                    b.Property<string>("MailText")
                        .HasMaxLength(4000)
                        .HasColumnType("nvarchar(4000)");

                    // MailVersand is a non-nullable int with no default, so a new row stores 0
                    // unless it is set. SmtpPort, by contrast, is nullable.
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

            // Bank accounts with a required IBAN and Bankname and an IDENTITY key. No column of
            // this table refers to a Firma row.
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

                    // Reihenfolge is a tinyint, so the order values range from 0 to 255. It is not
                    // indexed or unique, so two accounts may share the same value.
                    b.Property<byte>("Reihenfolge")
                        .HasColumnType("tinyint");

                    b.HasKey("Id");

                    b.ToTable("FirmaBank", (string)null);
                });

            // Forms are stored as binary data: Frx is required varbinary(max), and Frt is
            // optional. Name has a unique index below and is nvarchar(60), the same type as
            // FormularZuordnung.Formular.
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

                    // ImportiertAm is a required datetime2 with no default, so each insert must
                    // set it; otherwise the default DateTime value is written.
                    b.Property<DateTime>("ImportiertAm")
                        .HasColumnType("datetime2");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.HasKey("Id");

                    // Two forms cannot share a Name, so inserting a second form under an existing
                    // name fails.
                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("Formular", (string)null);
                });

            // Images stored as required varbinary(max) under a unique Name of up to 260
            // characters.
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

                    // There is at most one row per Belegart and address, so the counts of
                    // originals and copies are defined once for each document type and address.
                    b.HasIndex("Belegart", "AdrNr")
                        .IsUnique();

                    b.ToTable("FormularKunde", (string)null);
                });

            modelBuilder.Entity("NorbeVio.Domain.FormularZuordnung", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    // Unlike in FormularKunde, AdrNr is nullable here, which matters for the
                    // filtered index below.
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

                    // Unique on Belegart, AdrNr and Reihenfolge, but the filter limits the check
                    // to rows that have an AdrNr. Rows with a NULL AdrNr are not checked, so two
                    // of them with the same Belegart and Reihenfolge can coexist. Only rows tied
                    // to an address are guaranteed a distinct Reihenfolge.
                    b.HasIndex("Belegart", "AdrNr", "Reihenfolge")
                        .IsUnique()
                        .HasFilter("[AdrNr] IS NOT NULL");

                    b.ToTable("FormularZuordnung", (string)null);
                });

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

                    // Inhalt is required text of unbounded length.
                    b.Property<string>("Inhalt")
                        .IsRequired()
                        .HasMaxLength(2147483647)
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.HasKey("Id");

                    // A unique index filtered on Aktiv = 1 allows at most one active template per
                    // Belegart, while inactive templates are unlimited. Activating a second
                    // template for the same Belegart fails until the first one has been
                    // deactivated.
                    b.HasIndex("Belegart")
                        .IsUnique()
                        .HasFilter("[Aktiv] = 1");

                    b.ToTable("Formularvorlage", (string)null);
                });

            // Delivery addresses of an Adresse, with an IDENTITY key, owned through
            // Adresse.Lieferadressen and deleted with it. This entry is where the model meets Up:
            // the three columns this migration adds are mapped below.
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

                    // The Email property maps to the lower-case column email through
                    // HasColumnName, the same name Up creates and Down drops. IsUnicode(false)
                    // with varchar(70) matches the ALTER statement. Without HasColumnName, the
                    // model would expect a column named Email and would report a rename in the
                    // next migration.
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

                    // Steuernummer, like UstIdNr below, is non-Unicode varchar(15), as in Up. EF
                    // does not check string lengths before saving, so a value longer than 15
                    // characters is rejected by the database when the row is written.
                    b.Property<string>("Steuernummer")
                        .HasMaxLength(15)
                        .IsUnicode(false)
                        .HasColumnType("varchar(15)");

                    // Steuerschluessel is a plain nullable int. No relationship in this model ties
                    // it to the Steuerschluessel table.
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

                    // Adresse.UstIdNr allows 30 Unicode characters, while this column allows 15
                    // non-Unicode characters, so a value taken from an Adresse does not always fit
                    // here.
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

                    // This index backs the cascading AdrNr foreign key, so deleting an Adresse
                    // finds its delivery addresses without a scan.
                    b.HasIndex("AdrNr");

                    b.ToTable("Lieferadresse", (string)null);
                });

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

                    // Six seed rows with fixed Nr values 1 to 6. Nr has no value generation, so
                    // rows added later by the application need numbers that avoid these. Adresse
                    // and Beleg store Lieferbedingung as text of up to 60 characters, not as a
                    // reference to Nr.
                    b.HasData(
                        new { Nr = 1, Bezeichnung = "frei Baustelle" },
                        new { Nr = 2, Bezeichnung = "frei Haus" },
                        new { Nr = 3, Bezeichnung = "ab Werk" },
                        new { Nr = 4, Bezeichnung = "ab Lager" },
                        new { Nr = 5, Bezeichnung = "unfrei" },
                        new { Nr = 6, Bezeichnung = "Abholung durch Kunden" });
                });

            // Makler rows have a caller-supplied Nr. Adresse and Beleg refer to them through
            // MaklerNr with Restrict, so a row still in use cannot be deleted.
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

                    // UneceCode is required, so each unit must carry a code of up to 10
                    // characters. Artikel and BelegPosition refer to units by Nr with Restrict.
                    b.Property<string>("UneceCode")
                        .IsRequired()
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.HasKey("Nr");

                    b.ToTable("Mengeneinheit", (string)null);
                });

            modelBuilder.Entity("NorbeVio.Domain.Nummernkreis", b =>
                {
                    // The key is the varchar(3) document type code, so each type has exactly one
                    // NaechsteNr row. The table holds only the value; reading and raising it is
                    // left to the code that uses it.
                    b.Property<string>("Belegart")
                        .HasColumnType("varchar(3)");

                    b.Property<int>("NaechsteNr")
                        .HasColumnType("int");

                    b.HasKey("Belegart");

                    b.ToTable("Nummernkreis", (string)null);
                });

            // Tax keys with a caller-supplied Nr. Steuersatz is a required decimal(5,2),
            // Erwerbsteuer is a required flag, and the Konto columns are nullable ints. Artikel
            // and Versandart refer to this table with Restrict.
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

                    // This index backs the optional SteuerschluesselNr foreign key declared near
                    // the end.
                    b.HasIndex("SteuerschluesselNr");

                    b.ToTable("Versandart", (string)null);
                });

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

                    // Kurs keeps five decimals, matching Beleg.Waehrungsfaktor. It is nullable, so
                    // a currency may exist without a rate.
                    b.Property<decimal?>("Kurs")
                        .HasPrecision(12, 5)
                        .HasColumnType("decimal(12,5)");

                    b.Property<string>("Kurz")
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)");

                    // Nachkommastellen is a byte stored as tinyint, so it ranges from 0 to 255. It
                    // is required and defaults to 0 when unset.
                    b.Property<byte>("Nachkommastellen")
                        .HasColumnType("tinyint");

                    b.HasKey("Nr");

                    b.ToTable("Waehrung", (string)null);
                });

            modelBuilder.Entity("NorbeVio.Domain.Warengruppe", b =>
                {
                    // Warengruppe is keyed by a caller-supplied string of up to 5 characters, the
                    // same type as Artikel.WarengruppeNr.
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

                    // SteuerschlWA and SteuerschlWE are plain ints here, unlike the same-named
                    // columns of Artikel, which have Restrict relationships to Steuerschluessel.
                    b.Property<int?>("SteuerschlWA")
                        .HasColumnType("int");

                    b.Property<int?>("SteuerschlWE")
                        .HasColumnType("int");

                    // The five Vorgabe flags are non-nullable bits, so a new group writes false
                    // for any flag left unset.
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

            // The payment terms carry the same Skonto and NettoTage columns as Adresse and Beleg,
            // plus an unbounded Text.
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

            // This second pass over each entity declares relationships only, since properties and
            // keys were given above. Every lookup reference from Adresse uses Restrict. Example:
            // deleting a Zahlungskondition still named by any address fails in the database,
            // instead of clearing or deleting those addresses.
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

                    // Versandart and Waehrung are linked without a navigation property, so the
                    // foreign key exists only as the int column. Adressgruppe, Makler and
                    // Zahlungskondition get navigations, declared at the end of this block.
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

                    b.Navigation("Adressgruppe");

                    b.Navigation("Makler");

                    b.Navigation("Zahlungskondition");
                });

            modelBuilder.Entity("NorbeVio.Domain.Ansprechpartner", b =>
                {
                    // Required with cascade: deleting an Adresse deletes its Ansprechpartner rows
                    // in the database, and EF also marks any tracked ones as deleted.
                    // AnsprechpartnerListe is the name of the collection on Adresse.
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

                    // Both tax-key references point at Steuerschluessel, but only SteuerschlWA has
                    // a navigation. SteuerschlWE is a bare column with the same Restrict rule.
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
                    // ArtikelPreis rows are owned by their Artikel through Preise and are deleted
                    // together with the article.
                    b.HasOne("NorbeVio.Domain.Artikel", null)
                        .WithMany("Preise")
                        .HasForeignKey("ArtNr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("NorbeVio.Domain.ArtikelSet", b =>
                {
                    // ArtikelSet has two relationships to Artikel: Komponente through ArtNr with
                    // Restrict, and the owning set through SetArtNr with cascade. Example:
                    // deleting set article S removes all its rows, whereas deleting article K,
                    // used as a component in some set, fails. SQL Server rejects two cascade paths
                    // into one table, so at most one of these relationships can cascade.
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
                    // Every reference from Beleg uses Restrict, so a document blocks deleting its
                    // Adresse, Lieferadresse, Makler and Waehrung.
                    b.HasOne("NorbeVio.Domain.Adresse", "Adresse")
                        .WithMany()
                        .HasForeignKey("AdrNr")
                        .OnDelete(DeleteBehavior.Restrict);

                    // Deleting an Adresse would cascade to its Lieferadressen, but a Lieferadresse
                    // still named by a Beleg blocks that cascade, so the whole delete fails. The
                    // Restrict on Beleg.AdrNr already stops the delete when the address itself has
                    // documents.
                    b.HasOne("NorbeVio.Domain.Lieferadresse", null)
                        .WithMany()
                        .HasForeignKey("LieferadresseId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("NorbeVio.Domain.Makler", null)
                        .WithMany()
                        .HasForeignKey("MaklerNr")
                        .OnDelete(DeleteBehavior.Restrict);

                    // The self-reference through StornoBelegId keeps a document from being deleted
                    // while another Beleg names it there.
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
                    // Two references to Beleg: AbschlagBelegId with Restrict, and BelegId with
                    // cascade through Abzuege. Deleting the document that owns the rows removes
                    // them, while deleting a Beleg still named as AbschlagBelegId is refused. As
                    // with ArtikelSet, SQL Server allows only one of the two to cascade.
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
                    // Positions are required children: BelegId must be set on insert, and
                    // positions are deleted together with their document.
                    b.HasOne("NorbeVio.Domain.Beleg", null)
                        .WithMany("Positionen")
                        .HasForeignKey("BelegId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // A unit of measure still used by any position cannot be deleted.
                    b.HasOne("NorbeVio.Domain.Mengeneinheit", null)
                        .WithMany()
                        .HasForeignKey("MengeneinheitNr")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("NorbeVio.Domain.BelegSteuer", b =>
                {
                    // Tax rows are deleted with their document and exposed through the Steuern
                    // collection.
                    b.HasOne("NorbeVio.Domain.Beleg", null)
                        .WithMany("Steuern")
                        .HasForeignKey("BelegId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("NorbeVio.Domain.BelegVerknuepfung", b =>
                {
                    // Both ends of a link use Restrict. A Beleg that appears in any
                    // BelegVerknuepfung row, as source or as target, cannot be deleted until those
                    // rows are removed, and the delete then fails as a whole.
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
                    // Payments are deleted together with their document and exposed through the
                    // Zahlungen collection.
                    b.HasOne("NorbeVio.Domain.Beleg", null)
                        .WithMany("Zahlungen")
                        .HasForeignKey("BelegId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("NorbeVio.Domain.Lieferadresse", b =>
                {
                    // Delivery addresses are owned by their Adresse and deleted with it. See the
                    // Beleg relationships above for when a Beleg blocks that cascade.
                    b.HasOne("NorbeVio.Domain.Adresse", null)
                        .WithMany("Lieferadressen")
                        .HasForeignKey("AdrNr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("NorbeVio.Domain.Versandart", b =>
                {
                    // A Versandart may name a Steuerschluessel, and Restrict keeps that key from
                    // being deleted while any Versandart uses it.
                    b.HasOne("NorbeVio.Domain.Steuerschluessel", null)
                        .WithMany()
                        .HasForeignKey("SteuerschluesselNr")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            // Collection navigations on the principal side come last, after all foreign keys are
            // declared. These are the names passed to WithMany above.
            modelBuilder.Entity("NorbeVio.Domain.Adresse", b =>
                {
                    b.Navigation("AnsprechpartnerListe");

                    b.Navigation("Lieferadressen");
                });

            // Preise and SetPositionen are the collections filled by the two cascading
            // relationships that point at Artikel.
            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
                {
                    b.Navigation("Preise");

                    b.Navigation("SetPositionen");
                });

            // Beleg owns four collections, and each is deleted with the document. Including these
            // names in a query loads the matching child rows.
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
