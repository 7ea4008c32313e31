/*
 * Builds the application's starting SQL Server schema through EF Core's MigrationBuilder, and can
 * remove it again. Up creates the lookup and master tables first and the tables that point at them
 * afterwards, because a foreign key can only be declared once its principal table exists. It then
 * seeds the document types into Belegart and adds the indexes. Down drops every table that Up
 * creates, children before parents, so no drop targets a table that another table's foreign key
 * still references. The EF Core migrations runner calls Up and Down, and the two must stay exact
 * mirrors of each other.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorbeVio.Data.Migrations
{
    public partial class Erstanlage : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Adressgruppe and every table created before Versandart declare no foreign keys.
            // Their order among themselves therefore does not matter. They only have to exist
            // before Versandart, Artikel, Adresse and Beleg, which reference them.
            migrationBuilder.CreateTable(
                name: "Adressgruppe",
                columns: table => new
                {
                    Nr = table.Column<int>(type: "int", nullable: false),
                    Bezeichnung = table.Column<string>(type: "nvarchar(30)", maxLength: 30, nullable: false)
                },
                constraints: table =>
                {
                    // Nr has no identity annotation, unlike the Id columns of FirmaBank or Beleg.
                    // SQL Server does not generate it, so every insert must supply the number, and
                    // a duplicate fails on this primary key.
                    table.PrimaryKey("PK_Adressgruppe", x => x.Nr);
                });

            // Belegart is keyed by a text code of up to three non-Unicode characters.
            // Nummernkreis.Belegart and Beleg.Belegart use the same varchar(3) type, but neither
            // has a foreign key to this table, so the database does not check that their codes
            // exist here.
            migrationBuilder.CreateTable(
                name: "Belegart",
                columns: table => new
                {
                    Code = table.Column<string>(type: "varchar(3)", maxLength: 60, nullable: false),
                    AltCode = table.Column<string>(type: "char(1)", maxLength: 60, nullable: true),
                    Bereich = table.Column<string>(type: "char(1)", maxLength: 60, nullable: false),
                    Bezeichnung = table.Column<string>(type: "nvarchar(40)", maxLength: 40, nullable: false),
                    Reihenfolge = table.Column<byte>(type: "tinyint", nullable: false)
                },
                constraints: table =>
                {
                    // Because Code is the primary key, the seed rows inserted later in Up fail if
                    // a row with the same code already exists.
                    table.PrimaryKey("PK_Belegart", x => x.Code);
                });

            // Benutzer numbers are supplied by the caller. RolleNr is a nullable int with no
            // foreign key, so the database accepts any value there. LetzteAnmeldung is datetime2,
            // so it keeps the time of day as well as the date, and it stays null until something
            // writes it.
            migrationBuilder.CreateTable(
                name: "Benutzer",
                columns: table => new
                {
                    Nr = table.Column<int>(type: "int", nullable: false),
                    Abteilung = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Aktiv = table.Column<bool>(type: "bit", nullable: false),
                    Email = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true),
                    LetzteAnmeldung = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: false),
                    RolleNr = table.Column<int>(type: "int", nullable: true),
                    WindowsLogin = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // The primary key on Nr is the only uniqueness rule for users apart from the
                    // filtered unique index on WindowsLogin created near the end of Up.
                    table.PrimaryKey("PK_Benutzer", x => x.Nr);
                });

            // Firma holds company master data under a caller-supplied Id. RowVer is a rowversion
            // column: SQL Server replaces its value on every update of the row. Because it is
            // declared with rowVersion: true, EF Core adds it to the WHERE clause of updates and
            // deletes, so a save based on a stale read affects zero rows and raises a concurrency
            // exception instead of silently overwriting. The same pattern recurs on Makler,
            // Artikel, Adresse, Ansprechpartner, Lieferadresse and Beleg.
            migrationBuilder.CreateTable(
                name: "Firma",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false),
                    Branche = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    BriefpapierPfad = table.Column<string>(type: "nvarchar(500)", maxLength: 500, nullable: true),
                    DebitorBis = table.Column<int>(type: "int", nullable: true),
                    DebitorVon = table.Column<int>(type: "int", nullable: true),
                    Email = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true),
                    EmailInfo = table.Column<string>(type: "nvarchar(70)", maxLength: 70, nullable: true),
                    EmailRechnung = table.Column<string>(type: "nvarchar(70)", maxLength: 70, nullable: true),
                    Fax = table.Column<string>(type: "nvarchar(25)", maxLength: 25, nullable: true),
                    GLN = table.Column<string>(type: "nvarchar(15)", maxLength: 15, nullable: true),
                    Geschaeftsfuehrer = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true),
                    Handelsregister = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    ILN = table.Column<string>(type: "nvarchar(15)", maxLength: 15, nullable: true),
                    Internet = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true),
                    KreditorBis = table.Column<int>(type: "int", nullable: true),
                    KreditorVon = table.Column<int>(type: "int", nullable: true),
                    LandIso = table.Column<string>(type: "char(2)", maxLength: 60, nullable: false),
                    Name = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    Notiz = table.Column<string>(type: "nvarchar(max)", maxLength: 2147483647, nullable: true),
                    Ort = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    PdfPfad = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: true),
                    Plz = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true),
                    Registergericht = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    RowVer = table.Column<byte[]>(type: "rowversion", rowVersion: true, nullable: false),
                    SteuerNr = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Strasse = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    TaxId = table.Column<string>(type: "nvarchar(15)", maxLength: 15, nullable: true),
                    Telefon = table.Column<string>(type: "nvarchar(25)", maxLength: 25, nullable: true),
                    UstIdNr = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    ZugferdPfad = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: true)
                },
                constraints: table =>
                {
                    // Only Id, Name, LandIso and RowVer are mandatory in Firma. LandIso is
                    // fixed-width char(2), so a one-letter value is stored padded with a trailing
                    // space to two characters.
                    table.PrimaryKey("PK_Firma", x => x.Id);
                });

            // FirmaBank.Id is an identity column seeded at 1 with step 1. SQL Server assigns 1, 2,
            // 3 and so on at insert, and an insert that supplies the value fails unless
            // IDENTITY_INSERT is switched on. No column links a bank row to a Firma row, so the
            // schema does not tie banks to a particular company record.
            migrationBuilder.CreateTable(
                name: "FirmaBank",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    BIC = table.Column<string>(type: "nvarchar(11)", maxLength: 11, nullable: true),
                    Bankname = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: false),
                    IBAN = table.Column<string>(type: "nvarchar(34)", maxLength: 34, nullable: false),
                    Reihenfolge = table.Column<byte>(type: "tinyint", nullable: false)
                },
                constraints: table =>
                {
                    // Reihenfolge above is tinyint, which limits it to the range 0 to 255. A
                    // larger ordering value cannot be stored.
                    table.PrimaryKey("PK_FirmaBank", x => x.Id);
                });

            // Makler rows are keyed by a caller-supplied Nr, and Name1 is their only mandatory
            // text. ProvisionProz is decimal(5,2), which holds values up to 999.99 with two
            // decimals, for example 2.50. A value of 1000 overflows, and the write fails.
            migrationBuilder.CreateTable(
                name: "Makler",
                columns: table => new
                {
                    Nr = table.Column<int>(type: "int", nullable: false),
                    Anrede = table.Column<string>(type: "nvarchar(30)", maxLength: 30, nullable: true),
                    BIC = table.Column<string>(type: "nvarchar(11)", maxLength: 11, nullable: true),
                    Bankname = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    IBAN = table.Column<string>(type: "nvarchar(34)", maxLength: 34, nullable: true),
                    Kurzname = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true),
                    Name1 = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: false),
                    Name2 = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Notiz = table.Column<string>(type: "nvarchar(max)", maxLength: 2147483647, nullable: true),
                    Ort = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Plz = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true),
                    ProvisionOhneFracht = table.Column<string>(type: "char(1)", maxLength: 60, nullable: true),
                    ProvisionProz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    RowVer = table.Column<byte[]>(type: "rowversion", rowVersion: true, nullable: false),
                    Strasse = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Telefax = table.Column<string>(type: "nvarchar(30)", maxLength: 30, nullable: true),
                    Telefon = table.Column<string>(type: "nvarchar(30)", maxLength: 30, nullable: true)
                },
                constraints: table =>
                {
                    // Adresse.MaklerNr and Beleg.MaklerNr reference this key with Restrict. A
                    // broker that any address or document still names therefore cannot be deleted
                    // until those references are cleared.
                    table.PrimaryKey("PK_Makler", x => x.Nr);
                });

            // Mengeneinheit requires both a Bezeichnung and a UneceCode of up to ten characters,
            // while Kurzname may stay null.
            migrationBuilder.CreateTable(
                name: "Mengeneinheit",
                columns: table => new
                {
                    Nr = table.Column<int>(type: "int", nullable: false),
                    Bezeichnung = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: false),
                    Kurzname = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true),
                    UneceCode = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: false)
                },
                constraints: table =>
                {
                    // Artikel.MengeneinheitNr and BelegPosition.MengeneinheitNr reference this key
                    // with Restrict. A unit still used by an article or a document line cannot be
                    // deleted.
                    table.PrimaryKey("PK_Mengeneinheit", x => x.Nr);
                });

            // Nummernkreis holds at most one row per code because Belegart is the primary key.
            // NaechsteNr is a 32-bit int, so its largest value is 2,147,483,647. The code column
            // has no foreign key to Belegart.Code.
            migrationBuilder.CreateTable(
                name: "Nummernkreis",
                columns: table => new
                {
                    Belegart = table.Column<string>(type: "varchar(3)", nullable: false),
                    NaechsteNr = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // The key is the varchar(3) code itself, so looking up or updating the counter
                    // for one document type touches exactly one row.
                    table.PrimaryKey("PK_Nummernkreis", x => x.Belegart);
                });

            // Steuerschluessel requires a Steuersatz stored as decimal(5,2), so rates such as
            // 19.00 or 7.00 are kept exactly, and anything up to 999.99 fits. The various account
            // columns are nullable ints without foreign keys, and Erwerbsteuer is a mandatory bit.
            migrationBuilder.CreateTable(
                name: "Steuerschluessel",
                columns: table => new
                {
                    Nr = table.Column<int>(type: "int", nullable: false),
                    Berechnung = table.Column<byte>(type: "tinyint", nullable: true),
                    Bezeichnung = table.Column<string>(type: "nvarchar(30)", maxLength: 30, nullable: false),
                    ErloesKonto = table.Column<int>(type: "int", nullable: true),
                    Erwerbsteuer = table.Column<bool>(type: "bit", nullable: false),
                    ErwerbsteuerKonto = table.Column<int>(type: "int", nullable: true),
                    SkontoKonto = table.Column<int>(type: "int", nullable: true),
                    SteuerKonto = table.Column<int>(type: "int", nullable: true),
                    Steuersatz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: false),
                    ZwischenKonto = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    // Versandart.SteuerschluesselNr and Artikel.SteuerschlWA and SteuerschlWE
                    // reference this key with Restrict. A tax key still in use cannot be deleted,
                    // which is also why Down drops this table last.
                    table.PrimaryKey("PK_Steuerschluessel", x => x.Nr);
                });

            // Waehrung.Kurs is decimal(12,5). It holds up to 9,999,999.99999, so a rate such as
            // 1.08250 keeps all five decimals. Nachkommastellen is a mandatory tinyint, and
            // IstEuro a mandatory bit.
            migrationBuilder.CreateTable(
                name: "Waehrung",
                columns: table => new
                {
                    Nr = table.Column<int>(type: "int", nullable: false),
                    Bezeichnung = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: false),
                    FibuNr = table.Column<int>(type: "int", nullable: true),
                    IstEuro = table.Column<bool>(type: "bit", nullable: false),
                    Kurs = table.Column<decimal>(type: "decimal(12,5)", precision: 12, scale: 5, nullable: true),
                    Kurz = table.Column<string>(type: "nvarchar(5)", maxLength: 5, nullable: true),
                    Nachkommastellen = table.Column<byte>(type: "tinyint", nullable: false)
                },
                constraints: table =>
                {
                    // Adresse.WaehrungNr and Beleg.WaehrungNr reference this key with Restrict, so
                    // a currency that any address or document uses cannot be deleted.
                    table.PrimaryKey("PK_Waehrung", x => x.Nr);
                });

            // Warengruppe is keyed by text of up to five characters, so "01" and "1" are different
            // keys. Its SteuerschlWA and SteuerschlWE are plain nullable ints with no foreign key,
            // unlike the columns of the same names on Artikel. The five Vorgabe flags are
            // mandatory bits.
            migrationBuilder.CreateTable(
                name: "Warengruppe",
                columns: table => new
                {
                    Nr = table.Column<string>(type: "nvarchar(5)", maxLength: 5, nullable: false),
                    Bezeichnung = table.Column<string>(type: "nvarchar(30)", maxLength: 30, nullable: false),
                    FibuKontoWA = table.Column<string>(type: "nvarchar(8)", maxLength: 8, nullable: true),
                    FibuKontoWE = table.Column<string>(type: "nvarchar(8)", maxLength: 8, nullable: true),
                    SteuerschlWA = table.Column<int>(type: "int", nullable: true),
                    SteuerschlWE = table.Column<int>(type: "int", nullable: true),
                    VorgabeBestand = table.Column<bool>(type: "bit", nullable: false),
                    VorgabeBonus = table.Column<bool>(type: "bit", nullable: false),
                    VorgabeProvision = table.Column<bool>(type: "bit", nullable: false),
                    VorgabeRabatt = table.Column<bool>(type: "bit", nullable: false),
                    VorgabeSkonto = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // Artikel.WarengruppeNr uses the same nvarchar(5) type so that its foreign key
                    // can reference this text key.
                    table.PrimaryKey("PK_Warengruppe", x => x.Nr);
                });

            // Each Zahlungskondition carries up to two discount tiers (Skonto1 and Skonto2, each a
            // percentage plus a number of days) and a net term. All of these are nullable, so a
            // condition may define no discount at all. Percentages are decimal(5,2).
            migrationBuilder.CreateTable(
                name: "Zahlungskondition",
                columns: table => new
                {
                    Nr = table.Column<int>(type: "int", nullable: false),
                    Bezeichnung = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: false),
                    NettoTage = table.Column<int>(type: "int", nullable: true),
                    Skonto1Proz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    Skonto1Tage = table.Column<int>(type: "int", nullable: true),
                    Skonto2Proz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    Skonto2Tage = table.Column<int>(type: "int", nullable: true),
                    Text = table.Column<string>(type: "nvarchar(max)", maxLength: 2147483647, nullable: true)
                },
                constraints: table =>
                {
                    // Adresse.ZahlungskonditionNr references this key with Restrict.
                    // Beleg.ZahlungskonditionNr is a plain int with no such constraint.
                    table.PrimaryKey("PK_Zahlungskondition", x => x.Nr);
                });

            // Versandart is created after Steuerschluessel because it declares the first foreign
            // key in Up. Betrag is decimal(12,2), so it holds up to 9,999,999,999.99.
            migrationBuilder.CreateTable(
                name: "Versandart",
                columns: table => new
                {
                    Nr = table.Column<int>(type: "int", nullable: false),
                    Betrag = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: true),
                    Bezeichnung1 = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: false),
                    Bezeichnung2 = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: true),
                    SteuerschluesselNr = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Versandart", x => x.Nr);
                    // SteuerschluesselNr is nullable, so a shipping method may have no tax key.
                    // When the column is set, the value must exist in Steuerschluessel.Nr, and
                    // Restrict blocks deleting that tax key while any shipping method uses it.
                    table.ForeignKey(
                        name: "FK_Versandart_Steuerschluessel_SteuerschluesselNr",
                        column: x => x.SteuerschluesselNr,
                        principalTable: "Steuerschluessel",
                        principalColumn: "Nr",
                        onDelete: ReferentialAction.Restrict);
                });

            // Artikel is keyed by a text article number of up to 25 characters. Quantities such as
            // stock levels are decimal(12,3), which allows up to 999,999,999.999. Purchase prices
            // are decimal(12,4), which allows up to 99,999,999.9999, so a unit cost like 0.0125 is
            // stored exactly. InventurDatum and LetzterEkDatum are date only, while ErstelltAm and
            // GeaendertAm keep the time. Text1 is the only mandatory text besides the key.
            migrationBuilder.CreateTable(
                name: "Artikel",
                columns: table => new
                {
                    ArtNr = table.Column<string>(type: "nvarchar(25)", maxLength: 25, nullable: false),
                    MengeneinheitNr = table.Column<int>(type: "int", nullable: true),
                    SteuerschlWA = table.Column<int>(type: "int", nullable: true),
                    Auftragsbestand = table.Column<decimal>(type: "decimal(12,3)", precision: 12, scale: 3, nullable: true),
                    Bestandsfuehrung = table.Column<bool>(type: "bit", nullable: false),
                    Bestellt = table.Column<decimal>(type: "decimal(12,3)", precision: 12, scale: 3, nullable: true),
                    Bonusfaehig = table.Column<bool>(type: "bit", nullable: false),
                    Breite = table.Column<decimal>(type: "decimal(10,2)", precision: 10, scale: 2, nullable: true),
                    Dicke = table.Column<decimal>(type: "decimal(10,2)", precision: 10, scale: 2, nullable: true),
                    DurchschnittEk = table.Column<decimal>(type: "decimal(12,4)", precision: 12, scale: 4, nullable: true),
                    EanCode = table.Column<string>(type: "nvarchar(25)", maxLength: 25, nullable: true),
                    EkPreis = table.Column<decimal>(type: "decimal(12,4)", precision: 12, scale: 4, nullable: true),
                    ErstelltAm = table.Column<DateTime>(type: "datetime2", nullable: true),
                    ErstelltVon = table.Column<int>(type: "int", nullable: true),
                    Flaeche = table.Column<decimal>(type: "decimal(10,3)", precision: 10, scale: 3, nullable: true),
                    GeaendertAm = table.Column<DateTime>(type: "datetime2", nullable: true),
                    GeaendertVon = table.Column<int>(type: "int", nullable: true),
                    Gesperrt = table.Column<bool>(type: "bit", nullable: false),
                    Gewicht = table.Column<decimal>(type: "decimal(10,3)", precision: 10, scale: 3, nullable: true),
                    InventurBestand = table.Column<decimal>(type: "decimal(12,3)", precision: 12, scale: 3, nullable: true),
                    InventurDatum = table.Column<DateTime>(type: "date", nullable: true),
                    IstTextbaustein = table.Column<bool>(type: "bit", nullable: false),
                    KalkEk = table.Column<decimal>(type: "decimal(12,4)", precision: 12, scale: 4, nullable: true),
                    Kurzname = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Laenge = table.Column<decimal>(type: "decimal(10,2)", precision: 10, scale: 2, nullable: true),
                    Lagerbestand = table.Column<decimal>(type: "decimal(12,3)", precision: 12, scale: 3, nullable: true),
                    LetzterEk = table.Column<decimal>(type: "decimal(12,4)", precision: 12, scale: 4, nullable: true),
                    LetzterEkDatum = table.Column<DateTime>(type: "date", nullable: true),
                    Mindestbestand = table.Column<decimal>(type: "decimal(12,3)", precision: 12, scale: 3, nullable: true),
                    Notiz = table.Column<string>(type: "nvarchar(max)", maxLength: 2147483647, nullable: true),
                    Provision = table.Column<bool>(type: "bit", nullable: false),
                    ProvisionProz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    Rabattfaehig = table.Column<bool>(type: "bit", nullable: false),
                    RowVer = table.Column<byte[]>(type: "rowversion", rowVersion: true, nullable: false),
                    SetBerechnung = table.Column<int>(type: "int", nullable: false),
                    Skontofaehig = table.Column<bool>(type: "bit", nullable: false),
                    SteuerschlWE = table.Column<int>(type: "int", nullable: true),
                    Text1 = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: false),
                    Text2 = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    WarengruppeNr = table.Column<string>(type: "nvarchar(5)", maxLength: 5, nullable: true),
                    Zusatzdruck = table.Column<bool>(type: "bit", nullable: false),
                    Zusatztext = table.Column<string>(type: "nvarchar(max)", maxLength: 2147483647, nullable: true)
                },
                constraints: table =>
                {
                    // ArtikelPreis and ArtikelSet reference ArtNr through foreign keys.
                    // BelegPosition.ArtNr has the same type but no foreign key, so the database
                    // neither checks a line's article number against this table nor blocks
                    // deleting an article that lines still name.
                    table.PrimaryKey("PK_Artikel", x => x.ArtNr);
                    // MengeneinheitNr is nullable, so an article may have no unit. When the column
                    // is set, the unit must exist, and it cannot then be deleted.
                    table.ForeignKey(
                        name: "FK_Artikel_Mengeneinheit_MengeneinheitNr",
                        column: x => x.MengeneinheitNr,
                        principalTable: "Mengeneinheit",
                        principalColumn: "Nr",
                        onDelete: ReferentialAction.Restrict);
                    // SteuerschlWA and SteuerschlWE are two separate foreign keys to the same
                    // Steuerschluessel table, each with its own name and column. Deleting a tax
                    // key is blocked if any article uses it in either column.
                    table.ForeignKey(
                        name: "FK_Artikel_Steuerschluessel_SteuerschlWA",
                        column: x => x.SteuerschlWA,
                        principalTable: "Steuerschluessel",
                        principalColumn: "Nr",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Artikel_Steuerschluessel_SteuerschlWE",
                        column: x => x.SteuerschlWE,
                        principalTable: "Steuerschluessel",
                        principalColumn: "Nr",
                        onDelete: ReferentialAction.Restrict);
                    // The foreign key to Warengruppe compares nvarchar(5) values. An article's
                    // group must match an existing Warengruppe.Nr exactly, or be null.
                    table.ForeignKey(
                        name: "FK_Artikel_Warengruppe_WarengruppeNr",
                        column: x => x.WarengruppeNr,
                        principalTable: "Warengruppe",
                        principalColumn: "Nr",
                        onDelete: ReferentialAction.Restrict);
                });

            // Adresse is keyed by a caller-supplied AdrNr. AdressTyp and Steuerberechnung are
            // mandatory single-character codes, and Kurzname, Name1 and LandIso are also required.
            // Amounts such as Kreditlimit and MindestAuftragswert are decimal(12,2), and the three
            // discount percentages are decimal(5,2), each up to 999.99.
            migrationBuilder.CreateTable(
                name: "Adresse",
                columns: table => new
                {
                    AdrNr = table.Column<int>(type: "int", nullable: false),
                    AdressgruppeNr = table.Column<int>(type: "int", nullable: true),
                    MaklerNr = table.Column<int>(type: "int", nullable: true),
                    ZahlungskonditionNr = table.Column<int>(type: "int", nullable: true),
                    AHausId = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true),
                    AdressTyp = table.Column<string>(type: "char(1)", nullable: false),
                    Anrede = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: true),
                    Ansprechpartner = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: true),
                    BIC = table.Column<string>(type: "nvarchar(11)", maxLength: 11, nullable: true),
                    BankNr = table.Column<short>(type: "smallint", nullable: true),
                    Bankname = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Bemerkung = table.Column<string>(type: "nvarchar(max)", maxLength: 2147483647, nullable: true),
                    Branche = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Branche1 = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Briefanrede = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: true),
                    Email = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true),
                    EmailRechnung = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true),
                    Entgeltminderung = table.Column<bool>(type: "bit", nullable: false),
                    ErstelltAm = table.Column<DateTime>(type: "datetime2", nullable: true),
                    ErstelltVon = table.Column<int>(type: "int", nullable: true),
                    FibuKonto = table.Column<int>(type: "int", nullable: true),
                    GLN = table.Column<string>(type: "nvarchar(15)", maxLength: 15, nullable: true),
                    GeaendertAm = table.Column<DateTime>(type: "datetime2", nullable: true),
                    GeaendertVon = table.Column<int>(type: "int", nullable: true),
                    Gesperrt = table.Column<bool>(type: "bit", nullable: false),
                    IBAN = table.Column<string>(type: "nvarchar(34)", maxLength: 34, nullable: true),
                    ILN = table.Column<string>(type: "nvarchar(15)", maxLength: 15, nullable: true),
                    Kilometer = table.Column<int>(type: "int", nullable: true),
                    Kreditlimit = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: true),
                    Kurzname = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                    Land = table.Column<string>(type: "nvarchar(30)", maxLength: 30, nullable: true),
                    LandArt = table.Column<string>(type: "char(1)", nullable: true),
                    LandIso = table.Column<string>(type: "char(2)", maxLength: 60, nullable: false),
                    LeitwegId = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: true),
                    LiefGLN = table.Column<string>(type: "nvarchar(15)", maxLength: 15, nullable: true),
                    LiefILN = table.Column<string>(type: "nvarchar(15)", maxLength: 15, nullable: true),
                    Lieferbedingung = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Mahngruppe = table.Column<byte>(type: "tinyint", nullable: true),
                    MindestAuftragswert = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: true),
                    Mobil = table.Column<string>(type: "nvarchar(30)", maxLength: 30, nullable: true),
                    Muster = table.Column<string>(type: "nvarchar(max)", maxLength: 2147483647, nullable: true),
                    Name1 = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: false),
                    Name2 = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    NettoTage = table.Column<int>(type: "int", nullable: true),
                    Notiz = table.Column<string>(type: "nvarchar(max)", maxLength: 2147483647, nullable: true),
                    Ort = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Plz = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true),
                    Preisliste = table.Column<byte>(type: "tinyint", nullable: true),
                    ProvisionProz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    Rabatt1Proz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    Rabatt2Proz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    Rabatt3Proz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    RowVer = table.Column<byte[]>(type: "rowversion", rowVersion: true, nullable: false),
                    Skonto1Proz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    Skonto1Tage = table.Column<int>(type: "int", nullable: true),
                    Skonto2Proz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    Skonto2Tage = table.Column<int>(type: "int", nullable: true),
                    StdLieferAdrNr = table.Column<int>(type: "int", nullable: true),
                    StdRechnungAdrNr = table.Column<int>(type: "int", nullable: true),
                    Steuerberechnung = table.Column<string>(type: "char(1)", nullable: false),
                    SteuerschluesselNr = table.Column<int>(type: "int", nullable: true),
                    Strasse = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Telefax = table.Column<string>(type: "nvarchar(30)", maxLength: 30, nullable: true),
                    Telefon = table.Column<string>(type: "nvarchar(30)", maxLength: 30, nullable: true),
                    UnsereKdNrBeiLief = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: true),
                    UstIdNr = table.Column<string>(type: "nvarchar(30)", maxLength: 30, nullable: true),
                    VLiefNr = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true),
                    VersandartNr = table.Column<int>(type: "int", nullable: true),
                    WaehrungNr = table.Column<int>(type: "int", nullable: true),
                    Zahlart = table.Column<string>(type: "char(1)", nullable: true),
                    ZentralReg = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true)
                },
                constraints: table =>
                {
                    // StdLieferAdrNr, StdRechnungAdrNr and SteuerschluesselNr are plain nullable
                    // ints with no foreign key, so the database does not check that they point at
                    // existing rows.
                    table.PrimaryKey("PK_Adresse", x => x.AdrNr);
                    // Each of the five foreign keys below is nullable and uses Restrict. An
                    // address may leave any of them empty, and a referenced lookup row cannot be
                    // deleted while an address uses it.
                    table.ForeignKey(
                        name: "FK_Adresse_Adressgruppe_AdressgruppeNr",
                        column: x => x.AdressgruppeNr,
                        principalTable: "Adressgruppe",
                        principalColumn: "Nr",
                        onDelete: ReferentialAction.Restrict);
                    // MaklerNr links an address to a broker. The same broker may also be
                    // referenced directly by documents through Beleg.MaklerNr.
                    table.ForeignKey(
                        name: "FK_Adresse_Makler_MaklerNr",
                        column: x => x.MaklerNr,
                        principalTable: "Makler",
                        principalColumn: "Nr",
                        onDelete: ReferentialAction.Restrict);
                    // VersandartNr makes Adresse depend on Versandart, which in turn depends on
                    // Steuerschluessel. That chain fixes the creation order in Up and the reverse
                    // drop order in Down.
                    table.ForeignKey(
                        name: "FK_Adresse_Versandart_VersandartNr",
                        column: x => x.VersandartNr,
                        principalTable: "Versandart",
                        principalColumn: "Nr",
                        onDelete: ReferentialAction.Restrict);
                    // WaehrungNr must name an existing currency or be null.
                    table.ForeignKey(
                        name: "FK_Adresse_Waehrung_WaehrungNr",
                        column: x => x.WaehrungNr,
                        principalTable: "Waehrung",
                        principalColumn: "Nr",
                        onDelete: ReferentialAction.Restrict);
                    // ZahlungskonditionNr links a payment condition. Adresse also stores its own
                    // NettoTage and Skonto columns, which are kept separately from that
                    // condition's values.
                    table.ForeignKey(
                        name: "FK_Adresse_Zahlungskondition_ZahlungskonditionNr",
                        column: x => x.ZahlungskonditionNr,
                        principalTable: "Zahlungskondition",
                        principalColumn: "Nr",
                        onDelete: ReferentialAction.Restrict);
                });

            // ArtikelPreis has no surrogate key, and each row is identified by the article number
            // together with two tinyint selectors. Preis is mandatory, decimal(12,4).
            migrationBuilder.CreateTable(
                name: "ArtikelPreis",
                columns: table => new
                {
                    ArtNr = table.Column<string>(type: "nvarchar(25)", maxLength: 25, nullable: false),
                    Preisgruppe = table.Column<byte>(type: "tinyint", nullable: false),
                    Preisliste = table.Column<byte>(type: "tinyint", nullable: false),
                    Preis = table.Column<decimal>(type: "decimal(12,4)", precision: 12, scale: 4, nullable: false)
                },
                constraints: table =>
                {
                    // The composite key allows one price per article, Preisgruppe and Preisliste.
                    // For example, article "A100" with group 1 and list 2 can hold one price such
                    // as 12.5000, and a second row with the same three values fails. Both
                    // selectors range from 0 to 255.
                    table.PrimaryKey("PK_ArtikelPreis", x => new { x.ArtNr, x.Preisgruppe, x.Preisliste });
                    // Cascade means that deleting an Artikel row makes SQL Server delete all of
                    // its price rows in the same statement.
                    table.ForeignKey(
                        name: "FK_ArtikelPreis_Artikel_ArtNr",
                        column: x => x.ArtNr,
                        principalTable: "Artikel",
                        principalColumn: "ArtNr",
                        onDelete: ReferentialAction.Cascade);
                });

            // ArtikelSet rows are numbered by identity. SetArtNr, PosNr and Menge are required,
            // while ArtNr is nullable, so a row may carry only a Bezeichnung and no component
            // article. Quantity is decimal(12,3), and prices and totals are decimal(12,2).
            migrationBuilder.CreateTable(
                name: "ArtikelSet",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ArtNr = table.Column<string>(type: "nvarchar(25)", maxLength: 25, nullable: true),
                    Bezeichnung = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Gesamt = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: true),
                    Menge = table.Column<decimal>(type: "decimal(12,3)", precision: 12, scale: 3, nullable: false),
                    PosNr = table.Column<int>(type: "int", nullable: false),
                    SetArtNr = table.Column<string>(type: "nvarchar(25)", maxLength: 25, nullable: false),
                    Spalte = table.Column<string>(type: "char(1)", maxLength: 60, nullable: true),
                    VkPreis = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: true)
                },
                constraints: table =>
                {
                    // Id is only a technical key. The index on SetArtNr and PosNr created later is
                    // not unique, so the position numbers within one set are not enforced as
                    // distinct.
                    table.PrimaryKey("PK_ArtikelSet", x => x.Id);
                    // The component link uses Restrict. An article listed as a component in any
                    // set cannot be deleted until those rows are removed.
                    table.ForeignKey(
                        name: "FK_ArtikelSet_Artikel_ArtNr",
                        column: x => x.ArtNr,
                        principalTable: "Artikel",
                        principalColumn: "ArtNr",
                        onDelete: ReferentialAction.Restrict);
                    // SQL Server rejects a table with two cascading foreign keys to the same
                    // parent, because that creates multiple cascade paths. Only one of the pair
                    // can therefore cascade. Here, deleting the set article removes all of its
                    // component rows, while the other key blocks deletion instead.
                    table.ForeignKey(
                        name: "FK_ArtikelSet_Artikel_SetArtNr",
                        column: x => x.SetArtNr,
                        principalTable: "Artikel",
                        principalColumn: "ArtNr",
                        onDelete: ReferentialAction.Cascade);
                });

            // Ansprechpartner rows get identity Ids and must name their address in AdrNr.
            // Geburtsdatum is date only. Name is the only mandatory text.
            migrationBuilder.CreateTable(
                name: "Ansprechpartner",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Abteilung = table.Column<string>(type: "nvarchar(40)", maxLength: 40, nullable: true),
                    AdrNr = table.Column<int>(type: "int", nullable: false),
                    Anrede = table.Column<string>(type: "nvarchar(30)", maxLength: 30, nullable: true),
                    Briefanrede = table.Column<string>(type: "nvarchar(30)", maxLength: 30, nullable: true),
                    Email = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true),
                    Geburtsdatum = table.Column<DateTime>(type: "date", nullable: true),
                    Mobil = table.Column<string>(type: "nvarchar(30)", maxLength: 30, nullable: true),
                    Name = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: false),
                    Notiz = table.Column<string>(type: "nvarchar(max)", maxLength: 2147483647, nullable: true),
                    Position = table.Column<string>(type: "nvarchar(40)", maxLength: 40, nullable: true),
                    RowVer = table.Column<byte[]>(type: "rowversion", rowVersion: true, nullable: false),
                    Telefax = table.Column<string>(type: "nvarchar(40)", maxLength: 40, nullable: true),
                    Telefon = table.Column<string>(type: "nvarchar(40)", maxLength: 40, nullable: true),
                    Titel = table.Column<string>(type: "nvarchar(40)", maxLength: 40, nullable: true)
                },
                constraints: table =>
                {
                    // The primary key is the identity Id, so one address can have any number of
                    // contacts, including duplicates with the same name.
                    table.PrimaryKey("PK_Ansprechpartner", x => x.Id);
                    // Deleting an Adresse deletes its contacts in the same statement. The delete
                    // as a whole still fails if a Beleg references the address, because that
                    // foreign key is Restrict.
                    table.ForeignKey(
                        name: "FK_Ansprechpartner_Adresse_AdrNr",
                        column: x => x.AdrNr,
                        principalTable: "Adresse",
                        principalColumn: "AdrNr",
                        onDelete: ReferentialAction.Cascade);
                });

            // Lieferadresse rows get identity Ids and belong to one Adresse through the required
            // AdrNr. Name1 and LandIso are mandatory. The column named Steuerschluessel is a plain
            // nullable int with no foreign key.
            migrationBuilder.CreateTable(
                name: "Lieferadresse",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AHausId = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true),
                    AdrNr = table.Column<int>(type: "int", nullable: false),
                    AltNr = table.Column<int>(type: "int", nullable: true),
                    Bemerkung = table.Column<string>(type: "nvarchar(max)", maxLength: 2147483647, nullable: true),
                    Branche = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    ErstelltAm = table.Column<DateTime>(type: "datetime2", nullable: true),
                    ErstelltVon = table.Column<int>(type: "int", nullable: true),
                    Filialnummer = table.Column<string>(type: "nvarchar(30)", maxLength: 30, nullable: true),
                    GLN = table.Column<string>(type: "nvarchar(15)", maxLength: 15, nullable: true),
                    GeaendertAm = table.Column<DateTime>(type: "datetime2", nullable: true),
                    GeaendertVon = table.Column<int>(type: "int", nullable: true),
                    ILN = table.Column<string>(type: "nvarchar(15)", maxLength: 15, nullable: true),
                    Kurzname = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    LandIso = table.Column<string>(type: "char(2)", maxLength: 60, nullable: false),
                    Name1 = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: false),
                    Name2 = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Ort = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Plz = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true),
                    RowVer = table.Column<byte[]>(type: "rowversion", rowVersion: true, nullable: false),
                    Steuerschluessel = table.Column<int>(type: "int", nullable: true),
                    Strasse = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Telefax = table.Column<string>(type: "nvarchar(30)", maxLength: 30, nullable: true),
                    Telefon = table.Column<string>(type: "nvarchar(30)", maxLength: 30, nullable: true),
                    VLiefNr = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true),
                    ZentralReg = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true)
                },
                constraints: table =>
                {
                    // Because the key is an identity, Beleg.LieferadresseId must store this
                    // generated Id, not the owning AdrNr.
                    table.PrimaryKey("PK_Lieferadresse", x => x.Id);
                    // The cascade from Adresse tries to delete delivery addresses with their
                    // owner. If a Beleg still references one of them through the Restrict key on
                    // LieferadresseId, that delete fails, and so does the whole Adresse delete.
                    table.ForeignKey(
                        name: "FK_Lieferadresse_Adresse_AdrNr",
                        column: x => x.AdrNr,
                        principalTable: "Adresse",
                        principalColumn: "AdrNr",
                        onDelete: ReferentialAction.Cascade);
                });

            // Beleg rows get identity Ids. They keep their own name, address, delivery address,
            // discount, payment and total columns instead of only pointing at Adresse, so those
            // values stay independent of later edits to the address row. Totals are mandatory
            // decimal(12,2), and Waehrungsfaktor is decimal(12,5). AdressgruppeNr,
            // AnsprechpartnerNr, RechnungAdrNr, VersandartNr, ZahlungskonditionNr and ProjektNr
            // are plain ints with no foreign key.
            migrationBuilder.CreateTable(
                name: "Beleg",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AdrNr = table.Column<int>(type: "int", nullable: true),
                    WaehrungNr = table.Column<int>(type: "int", nullable: true),
                    AHausId = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true),
                    AbschlagProz = table.Column<int>(type: "int", nullable: true),
                    AdressgruppeNr = table.Column<int>(type: "int", nullable: true),
                    AltBelegart = table.Column<string>(type: "char(1)", maxLength: 60, nullable: true),
                    AltIBelNr = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true),
                    Anrede = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: true),
                    AnsprechpartnerNr = table.Column<int>(type: "int", nullable: true),
                    Auftragsdatum = table.Column<DateTime>(type: "date", nullable: true),
                    BelegNr = table.Column<int>(type: "int", nullable: false),
                    Belegart = table.Column<string>(type: "varchar(3)", nullable: false),
                    Belegdatum = table.Column<DateTime>(type: "date", nullable: false),
                    BestellNrKunde = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Bestelldatum = table.Column<DateTime>(type: "date", nullable: true),
                    Branche = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Branche1 = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Erledigt = table.Column<bool>(type: "bit", nullable: false),
                    ErledigtAm = table.Column<DateTime>(type: "date", nullable: true),
                    ErstelltAm = table.Column<DateTime>(type: "datetime2", nullable: true),
                    ErstelltVon = table.Column<int>(type: "int", nullable: true),
                    FibuBuchDatum = table.Column<DateTime>(type: "date", nullable: true),
                    FibuErloeskonto = table.Column<string>(type: "nvarchar(8)", maxLength: 8, nullable: true),
                    FibuGebucht = table.Column<bool>(type: "bit", nullable: false),
                    FibuValutaDatum = table.Column<DateTime>(type: "date", nullable: true),
                    FrachtBerechnen = table.Column<bool>(type: "bit", nullable: false),
                    Fusstext = table.Column<string>(type: "nvarchar(max)", maxLength: 2147483647, nullable: true),
                    GeaendertAm = table.Column<DateTime>(type: "datetime2", nullable: true),
                    GeaendertVon = table.Column<int>(type: "int", nullable: true),
                    Gedruckt = table.Column<bool>(type: "bit", nullable: false),
                    IlnKaeufer = table.Column<string>(type: "nvarchar(15)", maxLength: 15, nullable: true),
                    IlnLieferanschrift = table.Column<string>(type: "nvarchar(15)", maxLength: 15, nullable: true),
                    IlnLieferant = table.Column<string>(type: "nvarchar(15)", maxLength: 15, nullable: true),
                    IlnRechnungsempf = table.Column<string>(type: "nvarchar(15)", maxLength: 15, nullable: true),
                    IlnWarenempf = table.Column<string>(type: "nvarchar(15)", maxLength: 15, nullable: true),
                    IstAbschlagsbeleg = table.Column<bool>(type: "bit", nullable: false),
                    Kopftext = table.Column<string>(type: "nvarchar(max)", maxLength: 2147483647, nullable: true),
                    Kundenreferenz = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Kurzname = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    LandIso = table.Column<string>(type: "char(2)", maxLength: 60, nullable: true),
                    LeistungBis = table.Column<DateTime>(type: "date", nullable: true),
                    Leistungsdatum = table.Column<DateTime>(type: "date", nullable: true),
                    LiefLandIso = table.Column<string>(type: "char(2)", maxLength: 60, nullable: true),
                    LiefName1 = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    LiefName2 = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    LiefOrt = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    LiefPlz = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true),
                    LiefStrasse = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    LiefZusatz = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    LieferadresseId = table.Column<int>(type: "int", nullable: true),
                    Lieferbedingung = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Liefertermin = table.Column<DateTime>(type: "date", nullable: true),
                    MaklerNr = table.Column<int>(type: "int", nullable: true),
                    Name1 = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Name2 = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    NettoTage = table.Column<int>(type: "int", nullable: true),
                    Notiz = table.Column<string>(type: "nvarchar(max)", maxLength: 2147483647, nullable: true),
                    Ort = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    Plz = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true),
                    Preisliste = table.Column<byte>(type: "tinyint", nullable: true),
                    ProjektNr = table.Column<int>(type: "int", nullable: true),
                    ProvisionProz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    ProvisionSumme = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: true),
                    Rabatt1Proz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    Rabatt2Proz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    Rabatt3Proz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    RechnungAdrNr = table.Column<int>(type: "int", nullable: true),
                    Rohertrag = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: false),
                    RowVer = table.Column<byte[]>(type: "rowversion", rowVersion: true, nullable: false),
                    Skonto1Proz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    Skonto1Tage = table.Column<int>(type: "int", nullable: true),
                    Skonto2Proz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    Skonto2Tage = table.Column<int>(type: "int", nullable: true),
                    Skontobetrag = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: true),
                    SkontofaehigBetrag = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: true),
                    Status = table.Column<string>(type: "char(1)", nullable: false),
                    Steuerberechnung = table.Column<string>(type: "char(1)", nullable: false),
                    StornoBelegId = table.Column<int>(type: "int", nullable: true),
                    Strasse = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    SummeBrutto = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: false),
                    SummeMwSt = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: false),
                    SummeNetto = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: false),
                    SummeNettoPos = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: false),
                    VLiefNr = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true),
                    VersandartNr = table.Column<int>(type: "int", nullable: true),
                    Versandbetrag = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: true),
                    Waehrungsfaktor = table.Column<decimal>(type: "decimal(12,5)", precision: 12, scale: 5, nullable: true),
                    Zahlart = table.Column<string>(type: "char(1)", nullable: true),
                    ZahlungskonditionNr = table.Column<int>(type: "int", nullable: true),
                    ZentralReg = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true)
                },
                constraints: table =>
                {
                    // Documents are addressed internally by Id, while the unique index on Belegart
                    // and BelegNr created later guards the visible document number.
                    table.PrimaryKey("PK_Beleg", x => x.Id);
                    // AdrNr is nullable, so a document may exist without an address. When it is
                    // set, the address cannot be deleted while the document exists.
                    table.ForeignKey(
                        name: "FK_Beleg_Adresse_AdrNr",
                        column: x => x.AdrNr,
                        principalTable: "Adresse",
                        principalColumn: "AdrNr",
                        onDelete: ReferentialAction.Restrict);
                    // The self-reference lets one document point at another through StornoBelegId.
                    // With Restrict, a document that another references there cannot be deleted
                    // first. SQL Server also refuses cascade on such a self-referencing key,
                    // because it would form a cycle.
                    table.ForeignKey(
                        name: "FK_Beleg_Beleg_StornoBelegId",
                        column: x => x.StornoBelegId,
                        principalTable: "Beleg",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // LieferadresseId must hold an Id from Lieferadresse or be null. As long as it
                    // is set, that delivery address, and through the cascade its owning Adresse,
                    // cannot be deleted.
                    table.ForeignKey(
                        name: "FK_Beleg_Lieferadresse_LieferadresseId",
                        column: x => x.LieferadresseId,
                        principalTable: "Lieferadresse",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // MaklerNr stores a broker per document, independent of the broker stored on
                    // the address.
                    table.ForeignKey(
                        name: "FK_Beleg_Makler_MaklerNr",
                        column: x => x.MaklerNr,
                        principalTable: "Makler",
                        principalColumn: "Nr",
                        onDelete: ReferentialAction.Restrict);
                    // WaehrungNr may be null. When it is set, the currency cannot be deleted while
                    // any document uses it.
                    table.ForeignKey(
                        name: "FK_Beleg_Waehrung_WaehrungNr",
                        column: x => x.WaehrungNr,
                        principalTable: "Waehrung",
                        principalColumn: "Nr",
                        onDelete: ReferentialAction.Restrict);
                });

            // BelegPosition lines get identity Ids and must belong to a Beleg. Quantities are
            // decimal(12,3), unit prices decimal(12,4) and line totals decimal(12,2).
            // RohertragProz is decimal(7,2), which allows up to 99,999.99. ArtNr and Artikelgruppe
            // are plain text with no foreign key. Zeilenart is a mandatory single-character code.
            migrationBuilder.CreateTable(
                name: "BelegPosition",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Aktiv = table.Column<bool>(type: "bit", nullable: false),
                    ArtNr = table.Column<string>(type: "nvarchar(25)", maxLength: 25, nullable: true),
                    ArtText = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: true),
                    Artikelgruppe = table.Column<string>(type: "nvarchar(5)", maxLength: 5, nullable: true),
                    BelegId = table.Column<int>(type: "int", nullable: false),
                    BelegRabatt1 = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    BelegRabatt2 = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    BelegRabatt3 = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: true),
                    Bonusfaehig = table.Column<bool>(type: "bit", nullable: false),
                    BuchDatum = table.Column<DateTime>(type: "date", nullable: true),
                    EanCode = table.Column<string>(type: "nvarchar(14)", maxLength: 14, nullable: true),
                    EinheitText = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true),
                    EinzelEk = table.Column<decimal>(type: "decimal(12,4)", precision: 12, scale: 4, nullable: false),
                    Einzelpreis = table.Column<decimal>(type: "decimal(12,4)", precision: 12, scale: 4, nullable: false),
                    Einzelpreis2 = table.Column<decimal>(type: "decimal(12,4)", precision: 12, scale: 4, nullable: true),
                    Erfassungsart = table.Column<byte>(type: "tinyint", nullable: false),
                    Erledigt = table.Column<bool>(type: "bit", nullable: false),
                    ErloesKonto = table.Column<string>(type: "nvarchar(8)", maxLength: 8, nullable: true),
                    Gesamtbetrag = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: false),
                    Gewicht = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: true),
                    KeineVerbuchung = table.Column<bool>(type: "bit", nullable: false),
                    KostenstelleNr = table.Column<int>(type: "int", nullable: true),
                    Langtext = table.Column<string>(type: "nvarchar(max)", maxLength: 2147483647, nullable: true),
                    Liefertermin = table.Column<DateTime>(type: "date", nullable: true),
                    Menge = table.Column<decimal>(type: "decimal(12,3)", precision: 12, scale: 3, nullable: false),
                    MengeneinheitNr = table.Column<int>(type: "int", nullable: true),
                    Notiz = table.Column<string>(type: "nvarchar(max)", maxLength: 2147483647, nullable: true),
                    PosNr = table.Column<int>(type: "int", nullable: false),
                    PosNrText = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: true),
                    Preisliste = table.Column<byte>(type: "tinyint", nullable: true),
                    Provision = table.Column<bool>(type: "bit", nullable: false),
                    RabattBetrag = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: true),
                    RabattProz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: false),
                    Rabattfaehig = table.Column<bool>(type: "bit", nullable: false),
                    RohertragBetrag = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: true),
                    RohertragProz = table.Column<decimal>(type: "decimal(7,2)", precision: 7, scale: 2, nullable: true),
                    Skontofaehig = table.Column<bool>(type: "bit", nullable: false),
                    Steuersatz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: false),
                    TextIntern = table.Column<string>(type: "nvarchar(60)", maxLength: 60, nullable: true),
                    UrGesamtbetrag = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: true),
                    UrMenge = table.Column<decimal>(type: "decimal(12,3)", precision: 12, scale: 3, nullable: true),
                    Zeilenart = table.Column<string>(type: "char(1)", nullable: false),
                    Zeilendruck = table.Column<string>(type: "char(1)", maxLength: 60, nullable: true),
                    Zeitstempel = table.Column<DateTime>(type: "datetime2", nullable: true)
                },
                constraints: table =>
                {
                    // Lines are identified by Id. Their order within a document is carried by
                    // PosNr, whose uniqueness the later composite index enforces per
                    // Erfassungsart.
                    table.PrimaryKey("PK_BelegPosition", x => x.Id);
                    // Deleting a Beleg deletes all of its lines in the same statement.
                    table.ForeignKey(
                        name: "FK_BelegPosition_Beleg_BelegId",
                        column: x => x.BelegId,
                        principalTable: "Beleg",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // MengeneinheitNr is nullable. When it is set, the unit cannot be deleted
                    // while any line uses it.
                    table.ForeignKey(
                        name: "FK_BelegPosition_Mengeneinheit_MengeneinheitNr",
                        column: x => x.MengeneinheitNr,
                        principalTable: "Mengeneinheit",
                        principalColumn: "Nr",
                        onDelete: ReferentialAction.Restrict);
                });

            // BelegSteuer stores the net amount and the tax for each tax rate of a document. Both
            // are mandatory decimal(12,2), and the rate is decimal(5,2).
            migrationBuilder.CreateTable(
                name: "BelegSteuer",
                columns: table => new
                {
                    BelegId = table.Column<int>(type: "int", nullable: false),
                    Steuersatz = table.Column<decimal>(type: "decimal(5,2)", precision: 5, scale: 2, nullable: false),
                    MwSt = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: false),
                    Netto = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: false)
                },
                constraints: table =>
                {
                    // The composite key allows one row per document and rate. For example,
                    // document 42 with items at 19.00 and 7.00 gets two rows, and a second 19.00
                    // row fails. Because the key compares decimal values, 19 and 19.00 count as
                    // the same rate.
                    table.PrimaryKey("PK_BelegSteuer", x => new { x.BelegId, x.Steuersatz });
                    // Deleting a Beleg deletes its tax rows in the same statement.
                    table.ForeignKey(
                        name: "FK_BelegSteuer_Beleg_BelegId",
                        column: x => x.BelegId,
                        principalTable: "Beleg",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // BelegVerknuepfung records directed links between two documents. It holds only the
            // pair of Ids, both of them required.
            migrationBuilder.CreateTable(
                name: "BelegVerknuepfung",
                columns: table => new
                {
                    VonBelegId = table.Column<int>(type: "int", nullable: false),
                    NachBelegId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key forbids the same directed link twice. Links (5, 9) and (9,
                    // 5) are different rows and may both exist. VonBelegId leads the key, so
                    // lookups by source document use this key.
                    table.PrimaryKey("PK_BelegVerknuepfung", x => new { x.VonBelegId, x.NachBelegId });
                    // Both foreign keys to Beleg use Restrict, because two cascading keys to the
                    // same parent form multiple cascade paths, which SQL Server rejects.
                    table.ForeignKey(
                        name: "FK_BelegVerknuepfung_Beleg_NachBelegId",
                        column: x => x.NachBelegId,
                        principalTable: "Beleg",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Because this key is Restrict, deleting a Beleg fails while any link row
                    // names it on either side. The link rows must be removed first, even though
                    // the document's lines, taxes and payments would cascade.
                    table.ForeignKey(
                        name: "FK_BelegVerknuepfung_Beleg_VonBelegId",
                        column: x => x.VonBelegId,
                        principalTable: "Beleg",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // BelegZahlung rows get identity Ids and must belong to a Beleg. Betrag and Skonto are
            // mandatory decimal(12,2), so a payment always stores a discount amount, which may be
            // 0.00. GutschriftNr is a plain nullable int.
            migrationBuilder.CreateTable(
                name: "BelegZahlung",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    BelegId = table.Column<int>(type: "int", nullable: false),
                    Bemerkung = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true),
                    Betrag = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: false),
                    Datum = table.Column<DateTime>(type: "date", nullable: true),
                    GutschriftNr = table.Column<int>(type: "int", nullable: true),
                    Skonto = table.Column<decimal>(type: "decimal(12,2)", precision: 12, scale: 2, nullable: false),
                    Zahlart = table.Column<string>(type: "char(1)", nullable: true)
                },
                constraints: table =>
                {
                    // Any number of payments may be recorded per document, because only the
                    // identity Id must be unique.
                    table.PrimaryKey("PK_BelegZahlung", x => x.Id);
                    // Deleting a Beleg deletes its payment rows in the same statement.
                    table.ForeignKey(
                        name: "FK_BelegZahlung_Beleg_BelegId",
                        column: x => x.BelegId,
                        principalTable: "Beleg",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This seeds the document types after Belegart exists. Every row has Bereich "V", and
            // Reihenfolge runs 1 to 7, so sorting by it gives AN, AU, LS, RE, AR, GU, IN. The
            // (byte) casts make each boxed value a byte, the CLR type of the tinyint column. Down
            // removes these rows by dropping the whole table.
            migrationBuilder.InsertData(
                table: "Belegart",
                columns: new[] { "Code", "AltCode", "Bereich", "Bezeichnung", "Reihenfolge" },
                values: new object[,]
                {
                    { "AN", "a", "V", "Angebot", (byte)1 },
                    { "AR", "c", "V", "Abschlagsrechnung", (byte)5 },
                    { "AU", "f", "V", "Auftrag", (byte)2 },
                    { "GU", "g", "V", "Gutschrift", (byte)6 },
                    { "IN", "i", "V", "Interner Beleg", (byte)7 },
                    { "LS", "l", "V", "Lieferschein", (byte)3 },
                    { "RE", "r", "V", "Rechnung", (byte)4 }
                });

            // SQL Server creates no index for a foreign key on its own. This index and the other
            // single-column foreign key indexes below let joins, and the Restrict checks that run
            // when a principal row is deleted, seek instead of scanning the child table.
            migrationBuilder.CreateIndex(
                name: "IX_Adresse_AdressgruppeNr",
                table: "Adresse",
                column: "AdressgruppeNr");

            // The composite index serves queries that filter by AdressTyp and order or filter by
            // AdrNr. Because AdressTyp leads, it also serves filters on AdressTyp alone. Lookups
            // by AdrNr alone use the primary key.
            migrationBuilder.CreateIndex(
                name: "IX_Adresse_AdressTyp_AdrNr",
                table: "Adresse",
                columns: new[] { "AdressTyp", "AdrNr" });

            // The Kurzname index is not unique, so several addresses may share a short name. It
            // only speeds up searching and sorting.
            migrationBuilder.CreateIndex(
                name: "IX_Adresse_Kurzname",
                table: "Adresse",
                column: "Kurzname");

            // This index supports the Restrict check when a Makler row is deleted, so that check
            // does not scan every address.
            migrationBuilder.CreateIndex(
                name: "IX_Adresse_MaklerNr",
                table: "Adresse",
                column: "MaklerNr");

            // The Name1 index is also non-unique and serves name searches and ordering.
            migrationBuilder.CreateIndex(
                name: "IX_Adresse_Name1",
                table: "Adresse",
                column: "Name1");

            // This index supports joins from addresses to shipping methods and the Restrict check
            // on deleting a Versandart.
            migrationBuilder.CreateIndex(
                name: "IX_Adresse_VersandartNr",
                table: "Adresse",
                column: "VersandartNr");

            // This index supports the Restrict check on deleting a Waehrung.
            migrationBuilder.CreateIndex(
                name: "IX_Adresse_WaehrungNr",
                table: "Adresse",
                column: "WaehrungNr");

            // This index supports the Restrict check on deleting a Zahlungskondition.
            migrationBuilder.CreateIndex(
                name: "IX_Adresse_ZahlungskonditionNr",
                table: "Adresse",
                column: "ZahlungskonditionNr");

            // This index lets the cascade from Adresse find an address's contacts by seek instead
            // of scanning Ansprechpartner.
            migrationBuilder.CreateIndex(
                name: "IX_Ansprechpartner_AdrNr",
                table: "Ansprechpartner",
                column: "AdrNr");

            // The three Artikel foreign key indexes speed the Restrict checks when a unit or a tax
            // key is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_Artikel_MengeneinheitNr",
                table: "Artikel",
                column: "MengeneinheitNr");

            migrationBuilder.CreateIndex(
                name: "IX_Artikel_SteuerschlWA",
                table: "Artikel",
                column: "SteuerschlWA");

            migrationBuilder.CreateIndex(
                name: "IX_Artikel_SteuerschlWE",
                table: "Artikel",
                column: "SteuerschlWE");

            // The Text1 index is non-unique and serves searches and sorting by the article's main
            // text.
            migrationBuilder.CreateIndex(
                name: "IX_Artikel_Text1",
                table: "Artikel",
                column: "Text1");

            // This index supports the Restrict check on deleting a Warengruppe and the listing of
            // articles by group.
            migrationBuilder.CreateIndex(
                name: "IX_Artikel_WarengruppeNr",
                table: "Artikel",
                column: "WarengruppeNr");

            // The ArtNr index lets the Restrict check find every set that uses an article as a
            // component.
            migrationBuilder.CreateIndex(
                name: "IX_ArtikelSet_ArtNr",
                table: "ArtikelSet",
                column: "ArtNr");

            // Because SetArtNr leads this composite index, it also serves the cascading foreign
            // key on SetArtNr, so no separate index exists for it. The index is not unique, so the
            // same PosNr can repeat within one set.
            migrationBuilder.CreateIndex(
                name: "IX_ArtikelSet_SetArtNr_PosNr",
                table: "ArtikelSet",
                columns: new[] { "SetArtNr", "PosNr" });

            // AdrNr leads this index, so it also covers the foreign key to Adresse, and Beleg has
            // no separate AdrNr index. It fits queries such as all invoices of one address ordered
            // by date.
            migrationBuilder.CreateIndex(
                name: "IX_Beleg_AdrNr_Belegart_Belegdatum",
                table: "Beleg",
                columns: new[] { "AdrNr", "Belegart", "Belegdatum" });

            // This index serves queries by document type over a date range. The one above needs an
            // address first, so it cannot serve those queries.
            migrationBuilder.CreateIndex(
                name: "IX_Beleg_Belegart_Belegdatum",
                table: "Beleg",
                columns: new[] { "Belegart", "Belegdatum" });

            // The unique index allows each BelegNr only once per Belegart. For example, "RE" 1001
            // and "LS" 1001 may coexist, but a second "RE" 1001 fails when inserted.
            migrationBuilder.CreateIndex(
                name: "IX_Beleg_Belegart_BelegNr",
                table: "Beleg",
                columns: new[] { "Belegart", "BelegNr" },
                unique: true);

            // This index serves filtering documents of one type by their Status code.
            migrationBuilder.CreateIndex(
                name: "IX_Beleg_Belegart_Status",
                table: "Beleg",
                columns: new[] { "Belegart", "Status" });

            // The LieferadresseId index supports the Restrict check, including the check reached
            // through the cascade from Adresse.
            migrationBuilder.CreateIndex(
                name: "IX_Beleg_LieferadresseId",
                table: "Beleg",
                column: "LieferadresseId");

            // This index supports the Restrict check on deleting a Makler row.
            migrationBuilder.CreateIndex(
                name: "IX_Beleg_MaklerNr",
                table: "Beleg",
                column: "MaklerNr");

            // With this index, the Restrict check on deleting a document can find the documents
            // whose StornoBelegId points at it without scanning.
            migrationBuilder.CreateIndex(
                name: "IX_Beleg_StornoBelegId",
                table: "Beleg",
                column: "StornoBelegId");

            // This index supports the Restrict check on deleting a Waehrung row for documents.
            migrationBuilder.CreateIndex(
                name: "IX_Beleg_WaehrungNr",
                table: "Beleg",
                column: "WaehrungNr");

            // ArtNr has no foreign key on BelegPosition but is still indexed, so finding the lines
            // for an article seeks instead of scanning.
            migrationBuilder.CreateIndex(
                name: "IX_BelegPosition_ArtNr",
                table: "BelegPosition",
                column: "ArtNr");

            // The unique index allows a PosNr only once per document and Erfassungsart. For
            // example, lines (42, 0, 10) and (42, 1, 10) may coexist, but a second (42, 0, 10)
            // fails. BelegId leads, so the index also serves the cascade from Beleg.
            migrationBuilder.CreateIndex(
                name: "IX_BelegPosition_BelegId_Erfassungsart_PosNr",
                table: "BelegPosition",
                columns: new[] { "BelegId", "Erfassungsart", "PosNr" },
                unique: true);

            // This index supports the Restrict check on deleting a Mengeneinheit row for document
            // lines.
            migrationBuilder.CreateIndex(
                name: "IX_BelegPosition_MengeneinheitNr",
                table: "BelegPosition",
                column: "MengeneinheitNr");

            // Only NachBelegId needs its own index. VonBelegId already leads the primary key, so
            // lookups by either side of a link can seek.
            migrationBuilder.CreateIndex(
                name: "IX_BelegVerknuepfung_NachBelegId",
                table: "BelegVerknuepfung",
                column: "NachBelegId");

            // This index lets the cascade from Beleg and per-document payment queries find the
            // payments by seek.
            migrationBuilder.CreateIndex(
                name: "IX_BelegZahlung_BelegId",
                table: "BelegZahlung",
                column: "BelegId");

            // The filter limits the unique rule to rows with a login. Any number of users may
            // leave WindowsLogin null, while two users with the same non-null login fail. Without
            // the filter, SQL Server would allow only one null.
            migrationBuilder.CreateIndex(
                name: "IX_Benutzer_WindowsLogin",
                table: "Benutzer",
                column: "WindowsLogin",
                unique: true,
                filter: "[WindowsLogin] IS NOT NULL");

            // This index lets the cascade from Adresse find delivery addresses by seek.
            migrationBuilder.CreateIndex(
                name: "IX_Lieferadresse_AdrNr",
                table: "Lieferadresse",
                column: "AdrNr");

            // This index supports the Restrict check on deleting a Steuerschluessel row that
            // shipping methods still use.
            migrationBuilder.CreateIndex(
                name: "IX_Versandart_SteuerschluesselNr",
                table: "Versandart",
                column: "SteuerschluesselNr");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down first drops tables that nothing references, such as Ansprechpartner and
            // ArtikelPreis. Their foreign keys disappear with them and no longer hold their
            // parents.
            migrationBuilder.DropTable(
                name: "Ansprechpartner");

            migrationBuilder.DropTable(
                name: "ArtikelPreis");

            // Dropping ArtikelSet removes both of its foreign keys to Artikel, which must be gone
            // before Artikel itself is dropped.
            migrationBuilder.DropTable(
                name: "ArtikelSet");

            // Belegart has no foreign keys in either direction, so its drop, which also removes
            // the seeded rows, could sit anywhere in the sequence.
            migrationBuilder.DropTable(
                name: "Belegart");

            // BelegPosition, BelegSteuer, BelegVerknuepfung and BelegZahlung all reference Beleg,
            // so they must be dropped before Beleg.
            migrationBuilder.DropTable(
                name: "BelegPosition");

            migrationBuilder.DropTable(
                name: "BelegSteuer");

            migrationBuilder.DropTable(
                name: "BelegVerknuepfung");

            migrationBuilder.DropTable(
                name: "BelegZahlung");

            // Benutzer, Firma, FirmaBank and Nummernkreis have no foreign keys to other tables and
            // none that point at them.
            migrationBuilder.DropTable(
                name: "Benutzer");

            migrationBuilder.DropTable(
                name: "Firma");

            migrationBuilder.DropTable(
                name: "FirmaBank");

            migrationBuilder.DropTable(
                name: "Nummernkreis");

            // Artikel can be dropped once ArtikelPreis and ArtikelSet are gone. It must go before
            // Mengeneinheit, Warengruppe and Steuerschluessel, which it references.
            migrationBuilder.DropTable(
                name: "Artikel");

            // Beleg is dropped together with its self-reference. It must precede Lieferadresse,
            // Adresse, Makler and Waehrung, because it references them.
            migrationBuilder.DropTable(
                name: "Beleg");

            // Mengeneinheit is dropped only after both Artikel and BelegPosition, which reference
            // it, are gone.
            migrationBuilder.DropTable(
                name: "Mengeneinheit");

            migrationBuilder.DropTable(
                name: "Warengruppe");

            // Lieferadresse goes after Beleg, which referenced it, and before Adresse, which it
            // references.
            migrationBuilder.DropTable(
                name: "Lieferadresse");

            // Adresse is dropped only after Ansprechpartner, Lieferadresse and Beleg, the three
            // tables that referenced it.
            migrationBuilder.DropTable(
                name: "Adresse");

            migrationBuilder.DropTable(
                name: "Adressgruppe");

            migrationBuilder.DropTable(
                name: "Makler");

            // Versandart can be dropped once Adresse is gone, and it must come before
            // Steuerschluessel.
            migrationBuilder.DropTable(
                name: "Versandart");

            migrationBuilder.DropTable(
                name: "Waehrung");

            migrationBuilder.DropTable(
                name: "Zahlungskondition");

            // Steuerschluessel is dropped last because Versandart and Artikel both referenced it.
            migrationBuilder.DropTable(
                name: "Steuerschluessel");
        }
    }
}
