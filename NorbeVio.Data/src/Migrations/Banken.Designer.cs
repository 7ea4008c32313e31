using System;
using NorbeVio.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace NorbeVio.Data.Migrations
{
    [DbContext(typeof(FakturaDbContext))]
    [Migration("20261007142327_Banken")]
    partial class Banken
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Target model recorded for this migration. EF compares it with the current model to
            // work out the next migration, so edits here change what later migrations will
            // generate.
            modelBuilder
                .HasAnnotation("ProductVersion", "10.0.12")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Makes identity the default key strategy. Entities whose keys are listed without
            // ValueGeneratedOnAdd still get no identity.
            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

            // Customer and supplier master record. AdrNr is not an identity column, so callers
            // must assign it.
            modelBuilder.Entity("NorbeVio.Domain.Adresse", b =>
                {
                    b.Property<int>("AdrNr")
                        .HasColumnType("int");

                    b.Property<string>("AHausId")
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    // Required single character. No check constraint is defined, so the database
                    // accepts any one character.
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

                    // BankNr is a smallint and Banken.Nr is an int, and no foreign key links them.
                    // Bank numbers above 32767 cannot be stored here.
                    b.Property<short?>("BankNr")
                        .HasColumnType("smallint");

                    b.Property<string>("Bankname")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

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

                    // MaxLength 60 is declared, but the column type is char(2). The column type
                    // decides what the database holds, so values are two characters, blank-padded.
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
                        .HasMaxLength(int.MaxValue)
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

                    // rowversion is changed by the server on every update. EF sends the value it
                    // loaded in the WHERE clause, so a concurrent change makes SaveChanges throw a
                    // concurrency exception.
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

                    // There is no foreign key to Lieferadresse, so this number is not checked
                    // against existing delivery addresses.
                    b.Property<int?>("StdLieferAdrNr")
                        .HasColumnType("int");

                    b.Property<int?>("StdRechnungAdrNr")
                        .HasColumnType("int");

                    // Required char(1), so every address must carry a value for this column.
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

                    // Key is AdrNr alone. AdressTyp only appears in the composite index below.
                    b.HasKey("AdrNr");

                    b.HasIndex("AdressgruppeNr");

                    b.HasIndex("Kurzname");

                    b.HasIndex("MaklerNr");

                    b.HasIndex("Name1");

                    b.HasIndex("VersandartNr");

                    b.HasIndex("WaehrungNr");

                    b.HasIndex("ZahlungskonditionNr");

                    // Leading with AdressTyp lets queries that filter by type and then sort or
                    // seek by number use this index.
                    b.HasIndex("AdressTyp", "AdrNr");

                    b.ToTable("Adresse", (string)null);
                });

            // Lookup table with a manually assigned Nr.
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

            // Contact person of an address, with an identity key. Deleting the address deletes its
            // contacts, as set by the cascade further down.
            modelBuilder.Entity("NorbeVio.Domain.Ansprechpartner", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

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

                    b.HasKey("Id");

                    b.HasIndex("AdrNr");

                    b.ToTable("Ansprechpartner", (string)null);
                });

            // Article master, keyed by article number text of at most 25 characters.
            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
                {
                    b.Property<string>("ArtNr")
                        .HasMaxLength(25)
                        .HasColumnType("nvarchar(25)");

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

                    // Non-nullable int, so it defaults to 0 when not set.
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

                    b.Property<string>("WarengruppeNr")
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)");

                    b.Property<bool>("Zusatzdruck")
                        .HasColumnType("bit");

                    b.Property<string>("Zusatztext")
                        .HasMaxLength(int.MaxValue)
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ArtNr");

                    b.HasIndex("MengeneinheitNr");

                    b.HasIndex("SteuerschlWA");

                    b.HasIndex("SteuerschlWE");

                    b.HasIndex("Text1");

                    b.HasIndex("WarengruppeNr");

                    b.ToTable("Artikel", (string)null);
                });

            // Price per article, price group and price list. The composite key allows only one
            // price for each combination. Rows cascade away with their article.
            modelBuilder.Entity("NorbeVio.Domain.ArtikelPreis", b =>
                {
                    b.Property<string>("ArtNr")
                        .HasMaxLength(25)
                        .HasColumnType("nvarchar(25)");

                    // tinyint limits this to 0 to 255, and the same holds for Preisliste.
                    b.Property<byte>("Preisgruppe")
                        .HasColumnType("tinyint");

                    b.Property<byte>("Preisliste")
                        .HasColumnType("tinyint");

                    // Four decimal places leave room for sub-cent unit prices. decimal(12,4) holds
                    // values up to 99,999,999.9999.
                    b.Property<decimal>("Preis")
                        .HasPrecision(12, 4)
                        .HasColumnType("decimal(12,4)");

                    b.HasKey("ArtNr", "Preisgruppe", "Preisliste");

                    b.ToTable("ArtikelPreis", (string)null);
                });

            // Components of a set article. SetArtNr is the owning set and cascades, while ArtNr is
            // the component and is restricted.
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

                    // The column type char(1) overrides the declared MaxLength 60, so one
                    // character is stored.
                    b.Property<string>("Spalte")
                        .HasMaxLength(60)
                        .HasColumnType("char(1)");

                    b.Property<decimal?>("VkPreis")
                        .HasPrecision(12, 2)
                        .HasColumnType("decimal(12,2)");

                    b.HasKey("Id");

                    b.HasIndex("ArtNr");

                    // Non-unique, so two rows of the same set may share a PosNr.
                    b.HasIndex("SetArtNr", "PosNr");

                    b.ToTable("ArtikelSet", (string)null);
                });

            // Model of the Banken table created by this migration. Keep it in step with Up so the
            // next generated migration shows no spurious changes.
            modelBuilder.Entity("NorbeVio.Domain.Bank", b =>
                {
                    b.Property<int>("Nr")
                        .HasColumnType("int");

                    b.Property<string>("Bic")
                        .HasMaxLength(11)
                        .HasColumnType("nvarchar(11)");

                    b.Property<string>("Blz")
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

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

                    b.HasIndex("Blz");

                    b.ToTable("Banken", (string)null);
                });

            // Sales document header with an identity Id. BelegNr is the visible number within a
            // document type.
            modelBuilder.Entity("NorbeVio.Domain.Beleg", b =>
                {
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

                    // Stored as int, so fractional percentages cannot be recorded here, unlike the
                    // decimal(5,2) percent columns.
                    b.Property<int?>("AbschlagProz")
                        .HasColumnType("int");

                    b.Property<int?>("AdrNr")
                        .HasColumnType("int");

                    b.Property<int?>("AdressgruppeNr")
                        .HasColumnType("int");

                    // char(1) wins over the declared MaxLength 60.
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

                    // varchar(3) holds codes such as those seeded in Belegart, for example "AN" or
                    // "RE". No foreign key ties it to that table.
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

                    // Self-reference to the document this one relates to as a cancellation.
                    // Restrict blocks deleting a document that is still referenced.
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

                    // Five decimals for the currency factor, for example 1.08250. Values up to
                    // 9,999,999.99999 fit.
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

                    // A document number may repeat across document types but only once within a
                    // type. Inserting a duplicate pair fails.
                    b.HasIndex("Belegart", "BelegNr")
                        .IsUnique();

                    b.HasIndex("Belegart", "Belegdatum");

                    b.HasIndex("Belegart", "Status");

                    // Covers queries by customer, then type, then date, for example listing one
                    // customer's invoices by date.
                    b.HasIndex("AdrNr", "Belegart", "Belegdatum");

                    b.ToTable("Beleg", (string)null);
                });

            // Records a partial-invoice document deducted from another document. BelegId is the
            // document carrying the deduction and cascades. AbschlagBelegId is the deducted
            // document and is restricted, so it cannot be deleted while referenced.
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

                    // Part of the unique position key below, so the same PosNr may exist once per
                    // capture kind within one document.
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

                    // Wider than other percentages (7,2), so values beyond 999.99 %, up to
                    // 99,999.99, fit.
                    b.Property<decimal?>("RohertragProz")
                        .HasPrecision(7, 2)
                        .HasColumnType("decimal(7,2)");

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

                    // Uniqueness is per document, capture kind and position number. Renumbering
                    // positions must avoid transient duplicates.
                    b.HasIndex("BelegId", "Erfassungsart", "PosNr")
                        .IsUnique();

                    b.ToTable("BelegPosition", (string)null);
                });

            // Tax summary per document and tax rate. The composite key allows one row per rate,
            // for example 19.00 and 7.00, on the same document.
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

            // Links source and target documents. The pair key prevents duplicate links. Both sides
            // use Restrict, so linked documents cannot be deleted until their links are removed.
            modelBuilder.Entity("NorbeVio.Domain.BelegVerknuepfung", b =>
                {
                    b.Property<int>("VonBelegId")
                        .HasColumnType("int");

                    b.Property<int>("NachBelegId")
                        .HasColumnType("int");

                    b.HasKey("VonBelegId", "NachBelegId");

                    // The key already serves lookups by VonBelegId. This index covers lookups by
                    // the target.
                    b.HasIndex("NachBelegId");

                    b.ToTable("BelegVerknuepfung", (string)null);
                });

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

            // Document types, mapped to table Belegart and keyed by a code of up to three
            // characters.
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

                    // Seed rows are managed by migrations. Changing or removing one here generates
                    // update or delete statements in the next migration.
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

            // Users, keyed by a manually assigned number.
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

                    // The filter lets any number of users have no Windows login while keeping
                    // non-null logins unique.
                    b.HasIndex("WindowsLogin")
                        .IsUnique()
                        .HasFilter("[WindowsLogin] IS NOT NULL");

                    b.ToTable("Benutzer", (string)null);
                });

            // Company settings with a non-identity Id, so the key is chosen by the application.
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

                    b.ToTable("Firma", (string)null);
                });

            // Company bank accounts. Both IBAN and bank name are required.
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

            // Delivery address belonging to an address. It is deleted with its owner through the
            // cascade.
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

                    // Seeded delivery terms 1 to 6. Other rows that refer to them store
                    // Lieferbedingung as free text, not by number.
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

                    // Stored as char(1) despite the declared length of 60.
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

                    b.Property<string>("UneceCode")
                        .IsRequired()
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.HasKey("Nr");

                    b.ToTable("Mengeneinheit", (string)null);
                });

            // One counter row per document type. NaechsteNr is the next number to hand out, for
            // example 1001 after 1000 was issued. Together with the unique index on Beleg, a
            // reused number fails on insert.
            modelBuilder.Entity("NorbeVio.Domain.Nummernkreis", b =>
                {
                    b.Property<string>("Belegart")
                        .HasColumnType("varchar(3)");

                    b.Property<int>("NaechsteNr")
                        .HasColumnType("int");

                    b.HasKey("Belegart");

                    b.ToTable("Nummernkreis", (string)null);
                });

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

                    // Five digits with two decimals, so rates range from 0.00 to 999.99.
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

                    b.Property<decimal?>("Kurs")
                        .HasPrecision(12, 5)
                        .HasColumnType("decimal(12,5)");

                    b.Property<string>("Kurz")
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)");

                    // tinyint, so 0 to 255 decimal places can be recorded.
                    b.Property<byte>("Nachkommastellen")
                        .HasColumnType("tinyint");

                    b.HasKey("Nr");

                    b.ToTable("Waehrung", (string)null);
                });

            // Article group keyed by a code of up to five characters, matching
            // Artikel.WarengruppeNr.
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

            // Lookup references use Restrict, so a group, broker, shipping method, currency or
            // payment term still used by an address cannot be deleted.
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

            // Cascade: deleting an address deletes its contacts.
            modelBuilder.Entity("NorbeVio.Domain.Ansprechpartner", b =>
                {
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

                    // Both tax keys point to Steuerschluessel with Restrict, so a key in use by an
                    // article cannot be deleted. Only the WA side has a navigation.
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
                    b.HasOne("NorbeVio.Domain.Artikel", null)
                        .WithMany("Preise")
                        .HasForeignKey("ArtNr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Deleting a set article removes its component rows. Deleting an article still used as
            // a component is blocked.
            modelBuilder.Entity("NorbeVio.Domain.ArtikelSet", b =>
                {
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

            // Restrict everywhere, so deleting an address, delivery address, broker, currency or
            // referenced document fails while a document points to it.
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

            // Deleting the owning document removes its deduction rows, but the deducted partial
            // invoice stays protected while referenced.
            modelBuilder.Entity("NorbeVio.Domain.BelegAbschlagAbzug", b =>
                {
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

            // Positions are owned by the document and cascade with it.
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

            modelBuilder.Entity("NorbeVio.Domain.BelegSteuer", b =>
                {
                    b.HasOne("NorbeVio.Domain.Beleg", null)
                        .WithMany("Steuern")
                        .HasForeignKey("BelegId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Both foreign keys are Restrict, which also avoids multiple cascade paths from Beleg
            // in SQL Server.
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

            // Payments are deleted together with their document.
            modelBuilder.Entity("NorbeVio.Domain.BelegZahlung", b =>
                {
                    b.HasOne("NorbeVio.Domain.Beleg", null)
                        .WithMany("Zahlungen")
                        .HasForeignKey("BelegId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("NorbeVio.Domain.Lieferadresse", b =>
                {
                    b.HasOne("NorbeVio.Domain.Adresse", null)
                        .WithMany("Lieferadressen")
                        .HasForeignKey("AdrNr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("NorbeVio.Domain.Versandart", b =>
                {
                    b.HasOne("NorbeVio.Domain.Steuerschluessel", null)
                        .WithMany()
                        .HasForeignKey("SteuerschluesselNr")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            // Collection navigations that are filled by the relationships configured above.
            modelBuilder.Entity("NorbeVio.Domain.Adresse", b =>
                {
                    b.Navigation("AnsprechpartnerListe");

                    b.Navigation("Lieferadressen");
                });

            modelBuilder.Entity("NorbeVio.Domain.Artikel", b =>
                {
                    b.Navigation("Preise");

                    b.Navigation("SetPositionen");
                });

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
