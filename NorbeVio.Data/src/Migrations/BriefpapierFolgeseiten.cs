/*
 * Adds a nullable BriefpapierFolgePfad column of up to 500 characters to the Firma table, and
 * removes it again when the database is rolled back. The migration belongs to FakturaDbContext,
 * and its id string fixes where it sorts among that context's migrations; that id is also what is
 * recorded in the migrations history table once Up has run. Up and Down mirror each other in
 * schema. Down throws away whatever the column held, so running Down and then Up leaves every
 * Firma row with NULL there. BuildTargetModel changes nothing in the database: it rebuilds the
 * whole SQL Server model the schema should match after Up, entity by entity, with keys, indexes,
 * delete rules and seeded lookup rows. Its Firma block describes the same column that Up adds.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorbeVio.Data.Migrations
{
    [DbContext(typeof(FakturaDbContext))]
    [Migration("20261016090831_BriefpapierFolgeseiten")]
    public partial class BriefpapierFolgeseiten : Migration
    {
        /// <summary>
        /// Runs when the migration is applied. The new column allows NULL, so SQL Server can add it
        /// to a Firma table that already has rows without being given a default value. Each
        /// existing row simply gets NULL, and any code that reads the property has to cope with
        /// NULL on rows that were never updated after this migration.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The maxLength argument and the column type both give 500 characters and should be
            // changed together, along with the BriefpapierFolgePfad entry in the Firma block of
            // BuildTargetModel. With default settings, SQL Server rejects an insert or update
            // whose value is longer than 500 characters instead of storing it. For nvarchar, that
            // length counts UTF-16 code units, not bytes.
            migrationBuilder.AddColumn<string>(
                name: "BriefpapierFolgePfad",
                table: "Firma",
                type: "nvarchar(500)",
                maxLength: 500,
                nullable: true);
        }

        /// <summary>
        /// Runs when the database is rolled back past this migration. Dropping the column deletes
        /// every value stored in it for good. Applying Up again recreates the column, but empty:
        /// every row reads NULL until the application writes to it again.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Only the column is named, and no index or foreign key in this model covers
            // BriefpapierFolgePfad, so nothing else has to be dropped first. The drop fails if the
            // table is no longer called Firma, or if the column is missing, when Down runs.
            migrationBuilder.DropColumn(
                name: "BriefpapierFolgePfad",
                table: "Firma");
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // ProductVersion records the EF Core version this model was built with.
            // MaxIdentifierLength 128 matches SQL Server's limit on identifier names, so EF
            // shortens any index, key or constraint name it derives that would run past 128
            // characters.
            modelBuilder
                .HasAnnotation("ProductVersion", "10.0.12")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Makes SQL Server IDENTITY the default strategy for keys marked ValueGeneratedOnAdd.
            // Int keys that carry no ValueGeneratedOnAdd, such as Adresse.AdrNr, Firma.Id or
            // Waehrung.Nr, get no value from the database. The caller must set them before insert,
            // and a second row with the same number fails on the primary key.
            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

            // Adresse is keyed by a number the application assigns. Its five lookup foreign keys
            // are declared in the relationship pass further down. Its two child collections,
            // AnsprechpartnerListe and Lieferadressen, are registered in the final pass.
            modelBuilder.Entity("NorbeVio.Domain.Adresse", b =>
                {
                    // AdrNr is the primary key, and Ansprechpartner.AdrNr, Lieferadresse.AdrNr and
                    // Beleg.AdrNr point at it through foreign keys. No value generation is
                    // declared, so numbering is left entirely to the application.
                    b.Property<int>("AdrNr")
                        .HasColumnType("int");

                    // A string column without IsRequired is nullable under the disabled nullable
                    // context. Its HasMaxLength value and the nvarchar length carry the same
                    // number, as on every other text column where both appear.
                    b.Property<string>("AHausId")
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    // char(1) is fixed width, so a non-null value is always exactly one character,
                    // and IsRequired makes the column NOT NULL. AdressTyp also leads the composite
                    // index (AdressTyp, AdrNr) declared below, which serves lookups by type that
                    // then narrow or sort by number.
                    b.Property<string>("AdressTyp")
                        .IsRequired()
                        .HasColumnType("char(1)");

                    // AdressgruppeNr is int?, so an address may belong to no group. When set, the
                    // Restrict foreign key declared later requires the number to exist in
                    // Adressgruppe.
                    b.Property<int?>("AdressgruppeNr")
                        .HasColumnType("int");

                    b.Property<string>("Anrede")
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)");

                    b.Property<string>("Ansprechpartner")
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)");

                    // Eleven characters is the longest form of a BIC under ISO 9362. The IBAN
                    // column below is limited to 34, the longest IBAN ISO 13616 allows.
                    b.Property<string>("BIC")
                        .HasMaxLength(11)
                        .HasColumnType("nvarchar(11)");

                    // short? maps to a nullable smallint, which holds values from -32768 to 32767.
                    // A larger number cannot be stored here.
                    b.Property<short?>("BankNr")
                        .HasColumnType("smallint");

                    b.Property<string>("Bankname")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    // HasMaxLength(int.MaxValue) together with nvarchar(max) removes the fixed
                    // limit. SQL Server stores up to 2 GB per value, and such columns cannot be
                    // index key columns.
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

                    // A non-nullable bool becomes a NOT NULL bit. A new Adresse object starts with
                    // false unless the code sets it, and that false is what gets written.
                    b.Property<bool>("Entgeltminderung")
                        .HasColumnType("bit");

                    // The four audit columns (ErstelltAm, ErstelltVon, GeaendertAm, GeaendertVon)
                    // are nullable, and no default value or value generation is configured for
                    // them. They hold only what the application writes. datetime2 keeps the time
                    // of day down to 100 nanoseconds.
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

                    // decimal(12,2) allows 12 digits, 2 of them after the point, so the largest
                    // magnitude is 9,999,999,999.99. A value with a third decimal place, such as
                    // 1500.505, cannot be stored with that third digit intact.
                    b.Property<decimal?>("Kreditlimit")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    // Kurzname is required and indexed, but the index is not unique. Two addresses
                    // may share the same Kurzname, and the database does not prevent it.
                    b.Property<string>("Kurzname")
                        .IsRequired()
                        .HasMaxLength(20)
                        .HasColumnType("nvarchar(20)");

                    b.Property<string>("Land")
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.Property<string>("LandArt")
                        .HasColumnType("char(1)");

                    // char(2) pads shorter values with spaces. A one-letter value comes back with
                    // a trailing space, and a two-letter code such as "DE" fills the column
                    // exactly. IsRequired makes it NOT NULL.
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

                    // byte? maps to a nullable tinyint, whose range is 0 to 255. Negative numbers
                    // and anything above 255 cannot be stored, and the same holds for Preisliste
                    // below.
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
                        .HasMaxLength(int.MaxValue)
                        .HasColumnType("nvarchar(max)");

                    // Name1 is the other required text column besides Kurzname, AdressTyp, LandIso
                    // and Steuerberechnung, and it has its own non-unique index for lookups by
                    // name.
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

                    // decimal(5,2) gives five digits, two of them after the point, so the range is
                    // -999.99 to 999.99. A rate such as 12.50 fits, but 1000 does not. The Rabatt
                    // and Skonto percentages below use the same type.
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

                    // rowversion is set by SQL Server on every insert and every update of the row,
                    // so it is marked ValueGeneratedOnAddOrUpdate, and EF reads it back after
                    // saving. As a concurrency token it goes into the WHERE clause of EF's UPDATE
                    // and DELETE statements. If another writer changed the row in the meantime, no
                    // row matches and SaveChanges throws DbUpdateConcurrencyException.
                    b.Property<byte[]>("RowVer")
                        .IsConcurrencyToken()
                        .IsRequired()
                        .ValueGeneratedOnAddOrUpdate()
                        .HasColumnType("rowversion");

                    // Skonto1Proz and Skonto1Tage, like the second pair below them, are separate
                    // nullable columns. Nothing in the model requires that both of a pair are set,
                    // or that both are null.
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

                    // Steuerberechnung is a required single character, like AdressTyp. Zahlart and
                    // LandArt are also char(1) but allow NULL.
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

                    // The primary key on AdrNr is the table's clustered index unless configured
                    // otherwise, which is SQL Server's default for a primary key that EF creates.
                    b.HasKey("AdrNr");

                    // Each optional foreign key column (AdressgruppeNr, MaklerNr, VersandartNr,
                    // WaehrungNr, ZahlungskonditionNr) gets its own index. When someone tries to
                    // delete a referenced lookup row, SQL Server can then check the Restrict rule
                    // without scanning all of Adresse.
                    b.HasIndex("AdressgruppeNr");

                    b.HasIndex("Kurzname");

                    b.HasIndex("MaklerNr");

                    b.HasIndex("Name1");

                    b.HasIndex("VersandartNr");

                    b.HasIndex("WaehrungNr");

                    b.HasIndex("ZahlungskonditionNr");

                    // Two-column index with AdressTyp first. A query on AdrNr alone cannot seek on
                    // it, and the primary key serves that case.
                    b.HasIndex("AdressTyp", "AdrNr");

                    // A null schema leaves the table in the model's default schema. The table name
                    // is given explicitly instead of relying on a naming convention.
                    b.ToTable("Adresse", (string)null);
                });

            // Adressgruppe has a plain application-assigned Nr key and one required text column.
            // Adresse points at it with Restrict, so a group still in use by any address cannot be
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

            // Ansprechpartner rows belong to one Adresse through the required AdrNr column. The
            // relationship pass gives them cascade delete, so removing the Adresse removes its
            // contact rows too.
            modelBuilder.Entity("NorbeVio.Domain.Ansprechpartner", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    // UseIdentityColumn makes Id an IDENTITY column, starting at 1 and stepping by
                    // 1 by default. New entities should leave Id at 0: EF then lets SQL Server
                    // assign the value and reads it back. A non-zero Id would be sent explicitly,
                    // and SQL Server refuses explicit values for an IDENTITY column unless
                    // IDENTITY_INSERT is on.
                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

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

                    // The date type stores no time of day. A DateTime with a time part loses that
                    // part when saved.
                    b.Property<DateTime?>("Geburtsdatum")
                        .HasColumnType("date");

                    b.Property<string>("Mobil")
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    // Name is the only required text column on Ansprechpartner. The other contact
                    // fields may be NULL.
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

                    // Same optimistic-concurrency token as on Adresse: stale updates or deletes of
                    // a contact make SaveChanges throw rather than overwrite.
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

                    // This index on the foreign key column speeds up loading one address's
                    // contacts and the cascade delete from Adresse.
                    b.HasIndex("AdrNr");

                    b.ToTable("Ansprechpartner", (string)null);
                });

            // Artikel is keyed by the string ArtNr. String keys compare under the column's
            // collation, so under a case-insensitive collation "A1" and "a1" count as the same key
            // and cannot both be stored.
            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
                {
                    // ArtNr (nvarchar(25)) is the target of ArtikelPreis.ArtNr and of both
                    // ArtikelSet foreign keys. Those columns use the same length, so any change
                    // here has to be made there as well.
                    b.Property<string>("ArtNr")
                        .HasMaxLength(25)
                        .HasColumnType("nvarchar(25)");

                    // Quantity columns use decimal(12,3): three decimals and at most
                    // 999,999,999.999. A quantity such as 12.125 fits exactly, but a fourth
                    // decimal place does not.
                    b.Property<decimal?>("Auftragsbestand")
                        .HasPrecision(12, 3)
                        .HasColumnType("decimal(12,3)");

                    // The bool flags on Artikel, such as Bestandsfuehrung, Bonusfaehig, Gesperrt
                    // and Rabattfaehig, are NOT NULL bits that default to false on new objects.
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

                    // Purchase-price columns use decimal(12,4): four decimals and at most
                    // 99,999,999.9999. A unit price such as 0.1234 keeps all four places.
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

                    // decimal(10,3) tops out at 9,999,999.999. Flaeche and Gewicht use this type,
                    // while Breite, Dicke and Laenge use decimal(10,2), which keeps only two
                    // decimals.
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

                    // The two date columns on Artikel, InventurDatum and LetzterEkDatum, keep only
                    // the day. ErstelltAm and GeaendertAm use datetime2 and keep the time as well.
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

                    b.Property<byte[]>("RowVer")
                        .IsConcurrencyToken()
                        .IsRequired()
                        .ValueGeneratedOnAddOrUpdate()
                        .HasColumnType("rowversion");

                    // SetBerechnung is a non-nullable int with no default value in the model. A
                    // new Artikel therefore writes 0 unless the code sets another value.
                    b.Property<int>("SetBerechnung")
                        .HasColumnType("int");

                    b.Property<bool>("Skontofaehig")
                        .HasColumnType("bit");

                    // SteuerschlWA and SteuerschlWE both point at Steuerschluessel.Nr, each with
                    // Restrict and each indexed below. Only SteuerschlWA has a navigation, named
                    // SteuerschluesselWA.
                    b.Property<int?>("SteuerschlWA")
                        .HasColumnType("int");

                    b.Property<int?>("SteuerschlWE")
                        .HasColumnType("int");

                    // Text1 is required and indexed without uniqueness. Kurzname on Artikel,
                    // unlike on Adresse, is optional and not indexed.
                    b.Property<string>("Text1")
                        .IsRequired()
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.Property<string>("Text2")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    // WarengruppeNr has the same nvarchar(5) type as Warengruppe.Nr, which it
                    // references with Restrict. A Warengruppe used by any article cannot be
                    // deleted.
                    b.Property<string>("WarengruppeNr")
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)");

                    b.Property<bool>("Zusatzdruck")
                        .HasColumnType("bit");

                    b.Property<string>("Zusatztext")
                        .HasMaxLength(int.MaxValue)
                        .HasColumnType("nvarchar(max)");

                    // The primary key on the string ArtNr also makes it the clustered index by
                    // default. Inserts with arbitrary article numbers land wherever that key sorts
                    // in the index, not at its end.
                    b.HasKey("ArtNr");

                    b.HasIndex("MengeneinheitNr");

                    b.HasIndex("SteuerschlWA");

                    b.HasIndex("SteuerschlWE");

                    b.HasIndex("Text1");

                    b.HasIndex("WarengruppeNr");

                    b.ToTable("Artikel", (string)null);
                });

            // ArtikelPreis has no surrogate Id. Its three-part key makes one price row per
            // article, Preisgruppe and Preisliste.
            modelBuilder.Entity("NorbeVio.Domain.ArtikelPreis", b =>
                {
                    b.Property<string>("ArtNr")
                        .HasMaxLength(25)
                        .HasColumnType("nvarchar(25)");

                    // Preisgruppe and Preisliste are non-nullable tinyint key parts, so each
                    // ranges from 0 to 255. No row can leave either one unset.
                    b.Property<byte>("Preisgruppe")
                        .HasColumnType("tinyint");

                    b.Property<byte>("Preisliste")
                        .HasColumnType("tinyint");

                    b.Property<decimal>("Preis")
                        .HasPrecision(12, 4)
                        .HasColumnType("decimal(12,4)");

                    // Example: article "X" with Preisgruppe 1 and Preisliste 2 can hold exactly
                    // one Preis, and inserting a second row with those three values fails on the
                    // key. Because ArtNr leads the key, the key itself serves the cascade from
                    // Artikel, and no extra ArtNr index is declared.
                    b.HasKey("ArtNr", "Preisgruppe", "Preisliste");

                    b.ToTable("ArtikelPreis", (string)null);
                });

            // ArtikelSet rows belong to the article named by SetArtNr, which is required and
            // cascades on delete. They may also name another article, through ArtNr, as their
            // Komponente, and that foreign key is Restrict.
            modelBuilder.Entity("NorbeVio.Domain.ArtikelSet", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    // IDENTITY Id as on Ansprechpartner. The row's place within a set is kept
                    // separately in PosNr, which is not unique.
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

                    // Menge is required here, unlike most quantities on Artikel, so a set row
                    // always has a quantity. With decimal(12,3) it has at most three decimals.
                    b.Property<decimal>("Menge")
                        .HasPrecision(12, 3)
                        .HasColumnType("decimal(12,3)");

                    b.Property<int>("PosNr")
                        .HasColumnType("int");

                    // SetArtNr is the required owner column. Deleting the owning Artikel deletes
                    // its rows here through the cascade declared later.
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

                    // The index (SetArtNr, PosNr) serves loading a set's rows in position order,
                    // and it also covers the SetArtNr foreign key. It is not unique, so two rows
                    // of one set may share a PosNr.
                    b.HasIndex("SetArtNr", "PosNr");

                    b.ToTable("ArtikelSet", (string)null);
                });

            // Bank is keyed by an application-assigned Nr and maps to the table "Banken", whose
            // name differs from the entity name.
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

                    // When a new Bank is saved with Land still null, EF leaves the column out of
                    // the INSERT and SQL Server fills in "DE". ValueGeneratedOnAdd tells EF to
                    // read that value back. IsUnicode(false) with varchar(2) stores one byte per
                    // character instead of two.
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

                    // Neither Bic nor the (Land, Blz) index is unique, so the same Blz can appear
                    // more than once within one country.
                    b.HasIndex("Bic");

                    b.HasIndex("Land", "Blz");

                    b.ToTable("Banken", (string)null);
                });

            // Beleg is the largest entity. Its identity Id is the target of the position, tax,
            // payment and Abschlag tables, and its type and number are kept unique through the
            // (Belegart, BelegNr) index.
            modelBuilder.Entity("NorbeVio.Domain.Beleg", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("AHausId")
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    // The non-nullable money columns on Beleg, such as AbschlaegeBrutto, Rohertrag
                    // and the Summe columns, are NOT NULL decimal(12,2) and default to 0 on new
                    // objects.
                    b.Property<decimal>("AbschlaegeBrutto")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    b.Property<int?>("AbschlagNr")
                        .HasColumnType("int");

                    // AbschlagProz is a whole-number int?, unlike the decimal(5,2) percentages
                    // elsewhere. A value of 30 fits, while 33.5 cannot be stored.
                    b.Property<int?>("AbschlagProz")
                        .HasColumnType("int");

                    // AdrNr is optional on Beleg, so a Beleg may exist without an Adresse. When
                    // set, Restrict blocks deleting that Adresse.
                    b.Property<int?>("AdrNr")
                        .HasColumnType("int");

                    b.Property<int?>("AdressgruppeNr")
                        .HasColumnType("int");

                    // AltBelegart is a nullable single character. The seeded BelegartEintrag rows
                    // carry single-character AltCode values of the same type.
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

                    // BelegNr is a required int. Together with Belegart it forms the unique index
                    // further down, so numbers have to be unique within each Belegart.
                    b.Property<int>("BelegNr")
                        .HasColumnType("int");

                    // Belegart is a required varchar(3), the same type as BelegartEintrag.Code.
                    // This model declares no foreign key between them, so the database does not
                    // check the value against that table.
                    b.Property<string>("Belegart")
                        .IsRequired()
                        .HasColumnType("varchar(3)");

                    // Belegdatum is a required date without a time part. It appears in two
                    // composite indexes below, together with Belegart and with AdrNr.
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

                    b.Property<bool>("IstAbschlagsbeleg")
                        .HasColumnType("bit");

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

                    b.Property<decimal>("Rohertrag")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    // Concurrency token as on Adresse. Two users saving the same Beleg one after
                    // the other get a DbUpdateConcurrencyException for the second save if it was
                    // loaded before the first one.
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

                    // Status is a required single character and is indexed together with Belegart,
                    // which serves lookups by type and status.
                    b.Property<string>("Status")
                        .IsRequired()
                        .HasColumnType("char(1)");

                    b.Property<string>("Steuerberechnung")
                        .IsRequired()
                        .HasColumnType("char(1)");

                    // StornoBelegId points back into Beleg itself, and the relationship pass
                    // declares it Restrict. A Beleg referenced this way cannot be deleted while
                    // the reference exists.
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

                    // decimal(12,5) keeps five decimals, so a factor such as 1.08500 is stored
                    // exactly. The largest magnitude is 9,999,999.99999.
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

                    // These single-column indexes cover the foreign keys to Lieferadresse, Makler,
                    // Beleg itself and Waehrung. No separate AdrNr index is declared because the
                    // (AdrNr, Belegart, Belegdatum) index below starts with AdrNr.
                    b.HasIndex("LieferadresseId");

                    b.HasIndex("MaklerNr");

                    b.HasIndex("StornoBelegId");

                    b.HasIndex("WaehrungNr");

                    // Unique per type: "RE" 1001 and "AN" 1001 can both exist, but a second "RE"
                    // 1001 is rejected by SQL Server on insert or update.
                    b.HasIndex("Belegart", "BelegNr")
                        .IsUnique();

                    b.HasIndex("Belegart", "Belegdatum");

                    b.HasIndex("Belegart", "Status");

                    // AdrNr leads this index, so it serves the Adresse foreign key as well as
                    // queries for one address's Belege of a given type in date order.
                    b.HasIndex("AdrNr", "Belegart", "Belegdatum");

                    b.ToTable("Beleg", (string)null);
                });

            // BelegAbschlagAbzug rows connect two Belege: the one they belong to (BelegId) and the
            // one they deduct (AbschlagBelegId). Both are required foreign keys into Beleg.
            modelBuilder.Entity("NorbeVio.Domain.BelegAbschlagAbzug", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    // AbschlagBelegId is required and becomes a Restrict key later, so a Beleg
                    // that is deducted somewhere cannot be deleted until these rows are gone.
                    b.Property<int>("AbschlagBelegId")
                        .HasColumnType("int");

                    b.Property<int?>("AbschlagNr")
                        .HasColumnType("int");

                    b.Property<int>("BelegId")
                        .HasColumnType("int");

                    // BelegNr, Belegdatum and the three amounts are ordinary NOT NULL columns on
                    // this table. Nothing in the model ties them to the values on the referenced
                    // Beleg.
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

                    // Identity key, with a separate index on each of the two foreign key columns.
                    // The table can therefore be searched quickly from either Beleg.
                    b.HasKey("Id");

                    b.HasIndex("AbschlagBelegId");

                    b.HasIndex("BelegId");

                    b.ToTable("BelegAbschlagAbzug", (string)null);
                });

            // BelegPosition rows belong to one Beleg through the required BelegId and are deleted
            // with it. Their order and uniqueness within a Beleg come from the (BelegId,
            // Erfassungsart, PosNr) index.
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

                    // The three BelegRabatt columns are nullable decimal(5,2), so each holds
                    // -999.99 to 999.99 or NULL. RabattProz further down is the NOT NULL
                    // percentage.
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

                    // Fourteen characters fit the longest GTIN, which has 14 digits. The EanCode
                    // column on Artikel allows up to 25.
                    b.Property<string>("EanCode")
                        .HasMaxLength(14)
                        .HasColumnType("nvarchar(14)");

                    b.Property<string>("EinheitText")
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    // The unit price columns EinzelEk, Einzelpreis and Einzelpreis2 keep four
                    // decimals, while the line total Gesamtbetrag keeps two. A price of 1.2345
                    // times 3 gives 3.7035, which has to be brought to two decimals before it fits
                    // Gesamtbetrag.
                    b.Property<decimal>("EinzelEk")
                        .HasPrecision(12, 4)
                        .HasColumnType("decimal(12,4)");

                    b.Property<decimal>("Einzelpreis")
                        .HasPrecision(12, 4)
                        .HasColumnType("decimal(12,4)");

                    b.Property<decimal?>("Einzelpreis2")
                        .HasPrecision(12, 4)
                        .HasColumnType("decimal(12,4)");

                    // Erfassungsart is a required tinyint, 0 to 255, and the middle part of the
                    // unique index. The same PosNr can therefore appear once for each
                    // Erfassungsart value within a Beleg.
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
                        .HasMaxLength(int.MaxValue)
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("Liefertermin")
                        .HasColumnType("date");

                    // Menge is required on positions, with three decimals. UrMenge and
                    // UrGesamtbetrag further down are nullable columns of the same precision as
                    // Menge and Gesamtbetrag.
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

                    // decimal(7,2) gives RohertragProz a range up to 99,999.99, wider than the
                    // decimal(5,2) used for other percentages. A margin of 1250.00 percent fits
                    // here, although it would not fit in decimal(5,2).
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

                    // IsUnicode(false) with varchar(7) limits Schriftfarbe to seven single-byte
                    // characters.
                    b.Property<string>("Schriftfarbe")
                        .HasMaxLength(7)
                        .IsUnicode(false)
                        .HasColumnType("varchar(7)");

                    b.Property<bool>("Skontofaehig")
                        .HasColumnType("bit");

                    // Steuersatz is required decimal(5,2), so a rate is stored as, for example,
                    // 19.00. BelegSteuer uses the same type as part of its key.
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

                    // Zeilenart is a required single character. Zeilendruck just below is char(1)
                    // but nullable.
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

                    // Example: Beleg 42 may hold PosNr 3 twice if the rows differ in
                    // Erfassungsart, say 0 and 1, but not twice with the same Erfassungsart.
                    // BelegId leads the index, so it also covers the foreign key, and no separate
                    // BelegId index is declared.
                    b.HasIndex("BelegId", "Erfassungsart", "PosNr")
                        .IsUnique();

                    b.ToTable("BelegPosition", (string)null);
                });

            // BelegSteuer has no surrogate Id. Its key is (BelegId, Steuersatz), so each Beleg
            // holds at most one row per tax rate.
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

                    // Example: Beleg 42 with positions at 19.00 and at 7.00 holds two rows, (42,
                    // 19.00) and (42, 7.00). Adding another 19.00 row for Beleg 42 fails on the
                    // key, so amounts for one rate must be added into the existing row.
                    b.HasKey("BelegId", "Steuersatz");

                    b.ToTable("BelegSteuer", (string)null);
                });

            // BelegVerknuepfung is a pure link table between two Belege, with both columns
            // required and both part of the key.
            modelBuilder.Entity("NorbeVio.Domain.BelegVerknuepfung", b =>
                {
                    b.Property<int>("VonBelegId")
                        .HasColumnType("int");

                    b.Property<int>("NachBelegId")
                        .HasColumnType("int");

                    // The key is ordered, so the link (5, 9) is a different row from (9, 5), and
                    // each ordered pair can be stored only once.
                    b.HasKey("VonBelegId", "NachBelegId");

                    // The key starts with VonBelegId, which already covers that foreign key. Only
                    // NachBelegId needs its own index for lookups and for delete checks.
                    b.HasIndex("NachBelegId");

                    b.ToTable("BelegVerknuepfung", (string)null);
                });

            // BelegZahlung rows belong to one Beleg and are deleted with it. Betrag and Skonto are
            // required amounts, while Datum, Zahlart and GutschriftNr may be NULL.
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

            // BelegartEintrag maps to the table "Belegart", keyed by Code. Its type varchar(3) is
            // the same as the Belegart columns on Beleg, FormularKunde, FormularZuordnung,
            // Formularvorlage and Nummernkreis.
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

                    // Reihenfolge is a tinyint, so it holds 0 to 255. The seed rows use 1 through
                    // 7.
                    b.Property<byte>("Reihenfolge")
                        .HasColumnType("tinyint");

                    b.HasKey("Code");

                    b.ToTable("Belegart", (string)null);

                    // Seeds seven rows, AN, AU, LS, RE, AR, GU and IN, all with Bereich "V". Seed
                    // rows are part of the model, so changing, adding or removing one here must be
                    // matched by a migration that changes the data. Their Code values are the
                    // keys, and rows in other tables may hold them in their Belegart columns.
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

            // Benutzer has an application-assigned Nr key. A user without a WindowsLogin is
            // allowed.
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

                    // LetzteAnmeldung is a nullable datetime2 and stays NULL until the application
                    // writes a value.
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

                    // The unique index applies only to rows where WindowsLogin is not NULL, so any
                    // number of users may have no login, while two users with the same login are
                    // rejected.
                    b.HasIndex("WindowsLogin")
                        .IsUnique()
                        .HasFilter("[WindowsLogin] IS NOT NULL");

                    b.ToTable("Benutzer", (string)null);
                });

            // Firma has an application-assigned Id and holds company-wide settings such as mail,
            // SMTP and path columns. Its RowVer token makes concurrent edits of the same row fail
            // rather than overwrite each other.
            modelBuilder.Entity("NorbeVio.Domain.Firma", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("int");

                    b.Property<string>("Branche")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    // This is the column Up adds: nullable nvarchar(500), the same size as
                    // BriefpapierPfad just below. This entry and the AddColumn call must describe
                    // the same column, otherwise the model this migration reports differs from the
                    // schema it creates.
                    b.Property<string>("BriefpapierFolgePfad")
                        .HasMaxLength(500)
                        .HasColumnType("nvarchar(500)");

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

                    // LandIso on Firma is required char(2), as on Adresse and Lieferadresse, so
                    // every company row needs a value.
                    b.Property<string>("LandIso")
                        .IsRequired()
                        .HasMaxLength(60)
                        .HasColumnType("char(2)");

                    b.Property<string>("MailBetreff")
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    b.Property<bool>("MailKopieAnAbsender")
                        .HasColumnType("bit");

                    // 4000 is the largest fixed length nvarchar accepts. Anything longer would
                    // need nvarchar(max), as used for Notiz.
                    b.Property<string>("MailText")
                        .HasMaxLength(4000)
                        .HasColumnType("nvarchar(4000)");

                    // MailVersand is a required int. New objects write 0 unless the application
                    // sets another value.
                    b.Property<int>("MailVersand")
                        .HasColumnType("int");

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

                    b.Property<string>("Rechnungshinweis")
                        .HasMaxLength(1000)
                        .HasColumnType("nvarchar(1000)");

                    b.Property<string>("Registergericht")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    // Concurrency token on the settings row. Two screens saving Firma one after
                    // the other cause the second save to throw if it was loaded before the first
                    // one.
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

                    // SmtpPort is a nullable int, and the model puts no range limit on it. SmtpSsl
                    // is a NOT NULL bit that defaults to false.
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

            // FirmaBank has an identity key, and no foreign key to Firma is declared in this
            // model. Bankname and IBAN are required, while BIC is optional.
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

            // Formular rows store their content as binary data. Frx is required varbinary(max),
            // and Frt may be NULL. Name is unique, so it can serve as a lookup key.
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

                    // ImportiertAm is a non-nullable datetime2 with no default value, so the
                    // application has to set it. An unset DateTime would be written as 0001-01-01.
                    b.Property<DateTime>("ImportiertAm")
                        .HasColumnType("datetime2");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.HasKey("Id");

                    // The unique index on Name makes a second Formular with the same Name fail on
                    // insert. Under a case-insensitive collation that includes names that differ
                    // only in case.
                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("Formular", (string)null);
                });

            // FormularBild stores binary Daten under a unique Name of up to 260 characters.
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

            // FormularKunde has one row per (Belegart, AdrNr). AdrNr is a required int, so the
            // unique index covers every row. No foreign key to Adresse is declared here.
            modelBuilder.Entity("NorbeVio.Domain.FormularKunde", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<int>("AdrNr")
                        .HasColumnType("int");

                    // AnzahlKopie and AnzahlOriginal are NOT NULL tinyint counts from 0 to 255,
                    // and they default to 0 on new objects.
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

            // FormularZuordnung may have no AdrNr, since the column is int?. The filtered unique
            // index below only constrains rows that do have one.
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

                    // Example: two rows ("RE", 17, 1) are rejected, but two rows ("RE", NULL, 1)
                    // are both accepted, because the filter leaves out rows whose AdrNr is NULL.
                    b.HasIndex("Belegart", "AdrNr", "Reihenfolge")
                        .IsUnique()
                        .HasFilter("[AdrNr] IS NOT NULL");

                    b.ToTable("FormularZuordnung", (string)null);
                });

            // Formularvorlage keeps templates per Belegart, with the content in the required
            // nvarchar(max) column Inhalt. The filtered unique index limits how many can be active
            // at once.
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

                    // GeaendertAm is required here, unlike the nullable audit columns on Adresse
                    // or Artikel, and no default value is configured.
                    b.Property<DateTime>("GeaendertAm")
                        .HasColumnType("datetime2");

                    b.Property<string>("Herkunft")
                        .HasMaxLength(260)
                        .HasColumnType("nvarchar(260)");

                    b.Property<string>("Inhalt")
                        .IsRequired()
                        .HasMaxLength(int.MaxValue)
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.HasKey("Id");

                    // At most one row per Belegart may have Aktiv = 1. Any number of inactive rows
                    // may share a Belegart. Switching templates therefore needs the old row set to
                    // inactive before, or in the same save as, the new one is set active, or SQL
                    // Server rejects the statement that would leave two active rows.
                    b.HasIndex("Belegart")
                        .IsUnique()
                        .HasFilter("[Aktiv] = 1");

                    b.ToTable("Formularvorlage", (string)null);
                });

            // Lieferadresse rows belong to one Adresse through the required AdrNr and are deleted
            // with it. A Beleg can still point at one of them, and that reference blocks the
            // delete.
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
                        .HasMaxLength(int.MaxValue)
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Branche")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    // HasColumnName maps the Email property to a column named "email". It is
                    // non-Unicode varchar(70), so one byte per character and at most 70 of them.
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

                    // Steuernummer and UstIdNr on this entity are non-Unicode varchar(15), unlike
                    // the nvarchar columns of the same kind on Adresse and Firma.
                    b.Property<string>("Steuernummer")
                        .HasMaxLength(15)
                        .IsUnicode(false)
                        .HasColumnType("varchar(15)");

                    // Steuerschluessel here is a plain nullable int, and no relationship to the
                    // Steuerschluessel table is declared for it in this model.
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

            // Lieferbedingung has an application-assigned Nr and is filled with six seed rows
            // below.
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

                    // Seeds Nr 1 to 6. Nr has no value generation, so these keys are inserted
                    // exactly as given, and rows the application adds later need a Nr outside 1 to
                    // 6 or they fail on the key. Changing these rows is a model change and needs a
                    // migration that changes the data.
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

            // Makler has an application-assigned Nr and a RowVer concurrency token. Adresse and
            // Beleg both point at it with Restrict, so a Makler still referenced by either cannot
            // be deleted.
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

                    // ProvisionOhneFracht is a nullable single character, declared like the other
                    // char(1) flag columns.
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

            // Mengeneinheit has an application-assigned Nr. Bezeichnung and UneceCode are
            // required, while Kurzname is optional.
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

            // Nummernkreis is keyed by Belegart, so it holds at most one row per Belegart.
            // NaechsteNr is a non-nullable int with a maximum of 2,147,483,647.
            modelBuilder.Entity("NorbeVio.Domain.Nummernkreis", b =>
                {
                    b.Property<string>("Belegart")
                        .HasColumnType("varchar(3)");

                    b.Property<int>("NaechsteNr")
                        .HasColumnType("int");

                    b.HasKey("Belegart");

                    b.ToTable("Nummernkreis", (string)null);
                });

            // Steuerschluessel has an application-assigned Nr. Its Steuersatz is required
            // decimal(5,2), and its account columns are nullable ints. Artikel and Versandart
            // point at it with Restrict.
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

                    // A rate such as 19.00 is stored exactly. The type cannot hold more than two
                    // decimal places or more than 999.99.
                    b.Property<decimal>("Steuersatz")
                        .HasPrecision(5, 2)
                        .HasColumnType("decimal(5,2)");

                    b.Property<int?>("ZwischenKonto")
                        .HasColumnType("int");

                    b.HasKey("Nr");

                    b.ToTable("Steuerschluessel", (string)null);
                });

            // Versandart has an application-assigned Nr. Bezeichnung1 is required, and Betrag is
            // an optional decimal(12,2).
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

            // Waehrung has an application-assigned Nr. Kurs keeps five decimals, and
            // Nachkommastellen is a tinyint from 0 to 255. Adresse and Beleg reference it with
            // Restrict.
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

            // Warengruppe is keyed by a string Nr of up to five characters, matching
            // Artikel.WarengruppeNr. The bool Vorgabe columns are NOT NULL bits.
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

            // Zahlungskondition has an application-assigned Nr. Its Skonto and NettoTage columns
            // use the same types as the same-named columns on Adresse and Beleg.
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

                    b.ToTable("Zahlungskondition", (string)null);
                });

            // The relationship pass starts here, after every entity type above has declared its
            // columns. Every foreign key from Adresse is optional and Restrict, which on SQL
            // Server means the database rejects deleting a lookup row that any address still
            // references.
            modelBuilder.Entity("NorbeVio.Domain.Adresse", b =>
                {
                    // Adressgruppe, Makler and Zahlungskondition have navigation properties on
                    // Adresse. Versandart and Waehrung further down are plain foreign keys without
                    // one, because their HasOne passes null as the navigation name.
                    b.HasOne("NorbeVio.Domain.Adressgruppe", "Adressgruppe")
                        .WithMany()
                        .HasForeignKey("AdressgruppeNr")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("NorbeVio.Domain.Makler", "Makler")
                        .WithMany()
                        .HasForeignKey("MaklerNr")
                        .OnDelete(DeleteBehavior.Restrict);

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

                    // These register the three reference navigations declared above, so they can
                    // be loaded through Adresse.
                    b.Navigation("Adressgruppe");

                    b.Navigation("Makler");

                    b.Navigation("Zahlungskondition");
                });

            // The only relationship of Ansprechpartner: required and cascading. Deleting an
            // Adresse deletes all its contact rows in the same statement on the database side.
            modelBuilder.Entity("NorbeVio.Domain.Ansprechpartner", b =>
                {
                    // WithMany names the collection AnsprechpartnerListe on Adresse. Passing null
                    // to HasOne means Ansprechpartner has no navigation back to its address.
                    b.HasOne("NorbeVio.Domain.Adresse", null)
                        .WithMany("AnsprechpartnerListe")
                        .HasForeignKey("AdrNr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // All four Artikel foreign keys are optional and Restrict. A Mengeneinheit,
            // Steuerschluessel or Warengruppe still used by an article cannot be deleted.
            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
                {
                    b.HasOne("NorbeVio.Domain.Mengeneinheit", "Mengeneinheit")
                        .WithMany()
                        .HasForeignKey("MengeneinheitNr")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("NorbeVio.Domain.Steuerschluessel", "SteuerschluesselWA")
                        .WithMany()
                        .HasForeignKey("SteuerschlWA")
                        .OnDelete(DeleteBehavior.Restrict);

                    // The second foreign key to Steuerschluessel, on SteuerschlWE, has no
                    // navigation. With both foreign keys Restrict, deleting a Steuerschluessel
                    // meets no cascade paths, only checks.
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

            // Prices are owned by their article. Deleting an Artikel deletes all of its
            // ArtikelPreis rows, and the Artikel's Preise collection exposes them.
            modelBuilder.Entity("NorbeVio.Domain.ArtikelPreis", b =>
                {
                    b.HasOne("NorbeVio.Domain.Artikel", null)
                        .WithMany("Preise")
                        .HasForeignKey("ArtNr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // ArtikelSet has two foreign keys to Artikel. SQL Server rejects two cascading paths
            // from one parent to the same child table, which is why at most one of them can
            // cascade, as is the case here.
            modelBuilder.Entity("NorbeVio.Domain.ArtikelSet", b =>
                {
                    // Komponente is Restrict: an article used as a component in some set cannot be
                    // deleted while that set row exists.
                    b.HasOne("NorbeVio.Domain.Artikel", "Komponente")
                        .WithMany()
                        .HasForeignKey("ArtNr")
                        .OnDelete(DeleteBehavior.Restrict);

                    // The owning set article cascades. Deleting set article "S" deletes all rows
                    // whose SetArtNr is "S", and the SetPositionen collection on Artikel holds
                    // those rows.
                    b.HasOne("NorbeVio.Domain.Artikel", null)
                        .WithMany("SetPositionen")
                        .HasForeignKey("SetArtNr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Komponente");
                });

            // Every Beleg foreign key here is optional and Restrict. Example: deleting an Adresse
            // would cascade to its Lieferadressen, but the delete fails if a Beleg still holds
            // that AdrNr, or a LieferadresseId pointing at one of those rows.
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

                    // The self-reference through StornoBelegId is Restrict. A Beleg that another
                    // Beleg points at cannot be deleted, and SQL Server would not allow a
                    // cascading self-reference on this table in any case.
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

            // Two required foreign keys into Beleg. BelegId cascades, so deleting the owning Beleg
            // removes its deductions. AbschlagBelegId is Restrict, so the referenced Beleg cannot
            // be deleted while deductions point at it. Keeping one of them non-cascading also
            // avoids two cascade paths from Beleg.
            modelBuilder.Entity("NorbeVio.Domain.BelegAbschlagAbzug", b =>
                {
                    b.HasOne("NorbeVio.Domain.Beleg", null)
                        .WithMany()
                        .HasForeignKey("AbschlagBelegId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    // WithMany("Abzuege") ties this foreign key, not AbschlagBelegId, to the
                    // Abzuege collection on Beleg.
                    b.HasOne("NorbeVio.Domain.Beleg", null)
                        .WithMany("Abzuege")
                        .HasForeignKey("BelegId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Positions cascade with their Beleg. The Mengeneinheit reference is optional and
            // Restrict, so a unit still used on any position cannot be deleted.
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

            // Tax rows cascade with their Beleg and form its Steuern collection.
            modelBuilder.Entity("NorbeVio.Domain.BelegSteuer", b =>
                {
                    b.HasOne("NorbeVio.Domain.Beleg", null)
                        .WithMany("Steuern")
                        .HasForeignKey("BelegId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Both link columns are Restrict, so a Beleg that appears on either side of any link
            // cannot be deleted until those link rows are removed. Two cascading paths from Beleg
            // into this table would be rejected by SQL Server.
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

            // Payment rows cascade with their Beleg and form its Zahlungen collection.
            modelBuilder.Entity("NorbeVio.Domain.BelegZahlung", b =>
                {
                    b.HasOne("NorbeVio.Domain.Beleg", null)
                        .WithMany("Zahlungen")
                        .HasForeignKey("BelegId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Delivery addresses cascade with their Adresse and form its Lieferadressen
            // collection. As traced at Beleg, the cascade fails if a Beleg still references one of
            // them.
            modelBuilder.Entity("NorbeVio.Domain.Lieferadresse", b =>
                {
                    b.HasOne("NorbeVio.Domain.Adresse", null)
                        .WithMany("Lieferadressen")
                        .HasForeignKey("AdrNr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Versandart's tax-key reference is optional and Restrict, and indexed through
            // SteuerschluesselNr.
            modelBuilder.Entity("NorbeVio.Domain.Versandart", b =>
                {
                    b.HasOne("NorbeVio.Domain.Steuerschluessel", null)
                        .WithMany()
                        .HasForeignKey("SteuerschluesselNr")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            // The final pass registers the principal-side collections named in the WithMany calls
            // above, once the relationships that define them exist.
            modelBuilder.Entity("NorbeVio.Domain.Adresse", b =>
                {
                    b.Navigation("AnsprechpartnerListe");

                    b.Navigation("Lieferadressen");
                });

            // Preise and SetPositionen correspond to the cascading relationships from
            // ArtikelPreis.ArtNr and ArtikelSet.SetArtNr.
            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
                {
                    b.Navigation("Preise");

                    b.Navigation("SetPositionen");
                });

            // All four Beleg collections are the cascading children declared earlier. Deleting a
            // Beleg removes its Abzuege, Positionen, Steuern and Zahlungen, as long as no Restrict
            // reference elsewhere blocks the delete.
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
