/*
 * Maps the invoicing domain classes to database tables with Entity Framework Core: table names,
 * column types and lengths, keys, indexes, relationships, delete rules and seed rows for two
 * lookup tables. ConfigureConventions sets defaults for every decimal, string and DateTime
 * property, and OnModelCreating then overrides them per property where a column needs more or
 * less. Enum values are stored as short text codes through the value converters declared above
 * OnModelCreating. On every save, both SaveChanges overrides first run Protokollieren, which fills
 * the audit fields of tracked IProtokolliert entities using the BenutzerNr the caller has set on
 * this context.
 */
using NorbeVio.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System.Linq.Expressions;

namespace NorbeVio.Data;

/// <summary>
/// One context instance carries the current user in BenutzerNr, so that value belongs to the
/// instance and has to be set on each new context before saving; otherwise the audit user fields
/// are written as null.
/// </summary>
public class FakturaDbContext : DbContext
{
    public FakturaDbContext ( DbContextOptions<FakturaDbContext> options ) : base ( options ) { }

    // Nr des angemeldeten Benutzers; die Protokollierung in SaveChanges setzt damit
    // ErstelltVon / GeaendertVon.
    public int? BenutzerNr { get; set; }

    // Firma
    public DbSet<Firma> Firma => Set<Firma>();
    public DbSet<FirmaBank> FirmaBanken => Set<FirmaBank>();
    public DbSet<Benutzer> Benutzer => Set<Benutzer>();

    // Adressen
    public DbSet<Adresse> Adressen => Set<Adresse>();
    public DbSet<Lieferadresse> Lieferadressen => Set<Lieferadresse>();
    public DbSet<Ansprechpartner> Ansprechpartner => Set<Ansprechpartner>();
    public DbSet<Adressgruppe> Adressgruppen => Set<Adressgruppe>();
    public DbSet<Makler> Makler => Set<Makler>();

    // Artikel
    public DbSet<Artikel> Artikel => Set<Artikel>();
    public DbSet<ArtikelPreis> ArtikelPreise => Set<ArtikelPreis>();
    public DbSet<ArtikelSet> ArtikelSets => Set<ArtikelSet>();
    public DbSet<Mengeneinheit> Mengeneinheiten => Set<Mengeneinheit>();
    public DbSet<Steuerschluessel> Steuerschluessel => Set<Steuerschluessel>();
    public DbSet<Versandart> Versandarten => Set<Versandart>();
    public DbSet<Waehrung> Waehrungen => Set<Waehrung>();
    public DbSet<Warengruppe> Warengruppen => Set<Warengruppe>();
    public DbSet<Zahlungskondition> Zahlungskonditionen => Set<Zahlungskondition>();
    public DbSet<Lieferbedingung> Lieferbedingungen => Set<Lieferbedingung>();
    // Banken-Stammdatei
    public DbSet<Bank> Banken => Set<Bank>();
    // Belegformulare
    public DbSet<Formular> Formulare => Set<Formular>();
    public DbSet<FormularBild> FormularBilder => Set<FormularBild>();
    // Druckformular-Zuordnungen (Belegart + Kunde -> Formular)
    public DbSet<FormularZuordnung> FormularZuordnungen => Set<FormularZuordnung>();
    public DbSet<Formularvorlage> Formularvorlagen => Set<Formularvorlage>();
    public DbSet<FormularKunde> FormularKunden => Set<FormularKunde>();
    // Belege
    public DbSet<BelegartEintrag> Belegarten => Set<BelegartEintrag>();
    public DbSet<Nummernkreis> Nummernkreise => Set<Nummernkreis>();
    /// <summary>
    /// Beleg is the document header; positions, payments and taxes hang off it through BelegId with
    /// cascade delete, while links, storno and deposit references use Restrict (see
    /// OnModelCreating).
    /// </summary>
    public DbSet<Beleg> Belege => Set<Beleg>();
    public DbSet<BelegPosition> BelegPositionen => Set<BelegPosition>();
    public DbSet<BelegZahlung> BelegZahlungen => Set<BelegZahlung>();

    public DbSet<BelegAnhang> BelegAnhaenge => Set<BelegAnhang>();

    public DbSet<BelegSteuer> BelegSteuern => Set<BelegSteuer>();
    public DbSet<BelegVerknuepfung> BelegVerknuepfungen => Set<BelegVerknuepfung>();
    public DbSet<BelegAbschlagAbzug> BelegAbschlagAbzuege => Set<BelegAbschlagAbzug>();

    // Lagerbewegungen je Artikel
    public DbSet<Lagerbewegung> Lagerbewegungen => Set<Lagerbewegung>();

    // Konverter: Aufzählung <-> einstelliges Zeichen in der Datenbank. Der Aufzählungswert
    // ist der Zeichencode dieses Zeichens.
    static ValueConverter<T, string> ZeichenCode<T> ( ) where T : struct, Enum =>
        new(v => ((char) Convert.ToInt32(v)).ToString(),
            v => (T) Enum.ToObject(typeof(T), (int) v[0]));

    // Belegart wird als Kurzzeichen abgelegt.
    static readonly ValueConverter<Belegart, string> BelegartCode = new(
        v => Codes.Code(v), v => Codes.BelegartAus(v));

    // Zeilenart ist ein einzelnes Zeichen, die Spalte also char(1).
    static readonly ValueConverter<PositionsArt, string> ZeilenartCode = new(
        v => Codes.Code(v).ToString(), v => Codes.PositionsArtAus(v[0]));

    // Steuerfall
    static readonly ValueConverter<Steuerfall, string> SteuerCode = new(v => Codes.Code(v).ToString(), v => Codes.SteuerfallAus(v[0]));

    /// <summary>
    /// Runs before OnModelCreating, so these are only defaults: any HasPrecision, HasMaxLength or
    /// HasColumnType set on a single property below replaces them for that column.
    /// </summary>
    protected override void ConfigureConventions ( ModelConfigurationBuilder b )
    {
        // Einheitliche Vorgaben über die ganze Datenbank: Beträge mit zwei Dezimalstellen,
        // Texte höchstens 60 Zeichen, Datumswerte als datetime2.
        b.Properties<decimal>().HavePrecision(12, 2);
        // Every string column is capped at 60 unless a property sets its own length;
        // HasMaxLength(int.MaxValue) below is how a column escapes the cap and becomes an
        // unlimited text column.
        b.Properties<string>().HaveMaxLength(60);
        // Properties set to "date" further down override this and drop the time part.
        b.Properties<DateTime>().HaveColumnType("datetime2");
    }

    /// <summary>
    /// The entity blocks are independent of one another, but key and foreign key column types must
    /// agree across blocks: ArtNr is 25 characters in Artikel and in every table that references
    /// it, WarengruppeNr and Warengruppe.Nr are both 5, and Belegart is varchar(3) everywhere.
    /// </summary>
    protected override void OnModelCreating ( ModelBuilder m )
    {
        m.Entity<Firma> ( e => {
            e.ToTable("Firma");
            // The key is never generated by the database; an inserted Firma keeps whatever Id the
            // caller set, which is 0 if it was left unset.
            e.Property(x => x.Id).ValueGeneratedNever();
            e.Property(x => x.Name).HasMaxLength(100);
            e.Property(x => x.LandIso).HasColumnType("char(2)");
            e.Property(x => x.Plz).HasMaxLength(10);
            e.Property(x => x.Email).HasMaxLength(100);
            e.Property(x => x.EmailRechnung).HasMaxLength(70);
            e.Property(x => x.EmailInfo).HasMaxLength(70);
            e.Property(x => x.Internet).HasMaxLength(100);
            e.Property(x => x.Telefon).HasMaxLength(25);
            e.Property(x => x.Fax).HasMaxLength(25);
            e.Property(x => x.UstIdNr).HasMaxLength(20);
            e.Property(x => x.SteuerNr).HasMaxLength(20);
            e.Property(x => x.TaxId).HasMaxLength(15);
            e.Property(x => x.SatzPauschal24).HasPrecision(5, 2);
            e.Property(x => x.GLN).HasMaxLength(15);
            e.Property(x => x.ILN).HasMaxLength(15);
            e.Property(x => x.Geschaeftsfuehrer).HasMaxLength(100);
            e.Property(x => x.PdfPfad).HasMaxLength(200);
            e.Property(x => x.ZugferdPfad).HasMaxLength(200);
            e.Property(x => x.BildPfad).HasMaxLength(260);
            e.Property(x => x.AnhangPfad).HasMaxLength(260);
            e.Property(x => x.BriefpapierPfad).HasMaxLength(500);
            e.Property(x => x.BriefpapierFolgePfad).HasMaxLength(500);
            e.Property(x => x.AgbPfad).HasMaxLength(500);
            // Longer than the 60 default; exceeding any of these lengths makes the database reject
            // the save, while the model itself does not check it.
            e.Property(x => x.Rechnungshinweis).HasMaxLength(1000);
            // Notiz: unbegrenzt (wie Adresse/Beleg)
            e.Property(x => x.Notiz).HasMaxLength(int.MaxValue);
            // Mail-Versand: Standard-Zugangsdaten des Mail-Servers, Betreff und Text
            e.Property(x => x.SmtpServer).HasMaxLength(100);
            e.Property(x => x.SmtpBenutzer).HasMaxLength(100);
            e.Property(x => x.SmtpAbsender).HasMaxLength(100);
            e.Property(x => x.MailBetreff).HasMaxLength(200);
            e.Property(x => x.MailText).HasMaxLength(4000);
            // A row version column gives optimistic concurrency: EF includes the loaded value in
            // the WHERE clause of an update or delete, and if another save changed the row in the
            // meantime, no row matches and SaveChanges throws DbUpdateConcurrencyException. The
            // same pattern is used on Adresse, Lieferadresse, Ansprechpartner, Makler, Artikel and
            // Beleg.
            e.Property(x => x.RowVer).IsRowVersion();
        } );

        m.Entity<FirmaBank> ( e => {
            e.ToTable("FirmaBank");
            // 34 characters holds the longest IBAN; 11 is the length of a full BIC.
            e.Property(x => x.IBAN).HasMaxLength(34);
            e.Property(x => x.BIC).HasMaxLength(11);
        } );

        m.Entity<Benutzer> ( e => {
            e.ToTable("Benutzer");
            // Nr is the key and is supplied by the application; it is the same number that is
            // assigned to BenutzerNr and written into the ErstelltVon/GeaendertVon fields.
            e.HasKey(x => x.Nr);
            e.Property(x => x.Nr).ValueGeneratedNever();
            e.Property(x => x.Name).HasMaxLength(50);
            e.Property(x => x.WindowsLogin).HasMaxLength(100);
            e.Property(x => x.Email).HasMaxLength(100);
            // eindeutig, aber mehrere Benutzer ohne WindowsLogin zulässig
            e.HasIndex(x => x.WindowsLogin).IsUnique().HasFilter("[WindowsLogin] IS NOT NULL");
        } );

        m.Entity<Adresse> ( e => {
            e.ToTable("Adresse");
            e.HasKey(x => x.AdrNr);
            // Customer and supplier numbers are assigned by the caller, not by an identity column,
            // so two inserts with the same AdrNr fail on the primary key.
            e.Property(x => x.AdrNr).ValueGeneratedNever();

            // AdressTyp als einstelliges Zeichen -> Aufzählung
            e.Property(x => x.AdressTyp).HasColumnType("char(1)").HasConversion<string> ( ZeichenCode<Adresstyp> ( ) );

            e.Property(x => x.Kurzname).HasMaxLength(20);
            e.Property(x => x.Anrede).HasMaxLength(50);
            e.Property(x => x.Briefanrede).HasMaxLength(50);
            e.Property(x => x.Plz).HasMaxLength(10);
            e.Property(x => x.LandIso).HasColumnType("char(2)");
            e.Property(x => x.Land).HasMaxLength(30);
            // Same converter as AdressTyp; HasConversion without a type argument infers the string
            // provider type from the converter itself.
            e.Property(x => x.LandArt).HasColumnType("char(1)").HasConversion ( ZeichenCode<LandArt> ( ) );
            e.Property(x => x.Ansprechpartner).HasMaxLength(50);
            e.Property(x => x.Telefon).HasMaxLength(30);
            e.Property(x => x.Telefax).HasMaxLength(30);
            e.Property(x => x.Mobil).HasMaxLength(30);
            e.Property(x => x.Email).HasMaxLength(100);
            e.Property(x => x.EmailRechnung).HasMaxLength(100);
            e.Property(x => x.LeitwegId).HasMaxLength(50);
            e.Property(x => x.UstIdNr).HasMaxLength(30);
            e.Property(x => x.SteuerNr).HasMaxLength(20);
            e.Property(x => x.GLN).HasMaxLength(15);
            e.Property(x => x.ILN).HasMaxLength(15);
            e.Property(x => x.LiefGLN).HasMaxLength(15);
            e.Property(x => x.LiefILN).HasMaxLength(15);
            e.Property(x => x.VLiefNr).HasMaxLength(10);
            e.Property(x => x.AHausId).HasMaxLength(10);
            e.Property(x => x.ZentralReg).HasMaxLength(10);
            e.Property(x => x.UnsereKdNrBeiLief).HasMaxLength(50);
            e.Property(x => x.IBAN).HasMaxLength(34);
            e.Property(x => x.BIC).HasMaxLength(11);
            // The payment method is stored through ZeichenCode, so each Zahlungsart member's
            // numeric value must be the character code it is stored as; a member whose value is,
            // for example, 75 ends up in the column as "K".
            e.Property(x => x.Zahlart).HasColumnType("char(1)").HasConversion ( ZeichenCode<Zahlungsart> ( ) );
            e.Property(x => x.Skonto1Proz).HasPrecision(5, 2);
            e.Property(x => x.Skonto2Proz).HasPrecision(5, 2);
            e.Property(x => x.Rabatt1Proz).HasPrecision(5, 2);
            e.Property(x => x.Rabatt2Proz).HasPrecision(5, 2);
            e.Property(x => x.Rabatt3Proz).HasPrecision(5, 2);
            e.Property(x => x.ProvisionProz).HasPrecision(5, 2);
            // SteuerCode writes Codes.Code(v) as one character and reads it back through
            // Codes.SteuerfallAus on the first character only, so the char(1) type and the
            // converter must stay together.
            e.Property(x => x.Steuerberechnung).HasColumnType("char(1)").HasConversion<string> ( SteuerCode );
            e.Property(x => x.Notiz).HasMaxLength(int.MaxValue);
            e.Property(x => x.Bemerkung).HasMaxLength(int.MaxValue);
            e.Property(x => x.Muster).HasMaxLength(int.MaxValue);
            // Stored as a single byte; the property's values are converted to and from that number
            // on every read and write.
            e.Property(x => x.AgbVersand).HasConversion<byte>();

            e.Property(x => x.RowVer).IsRowVersion();

            e.HasIndex(x => x.Kurzname);
            e.HasIndex(x => x.Name1);
            // The index leads with AdressTyp, so queries that select addresses by type and then
            // order or seek by number can use it; a query by AdrNr alone uses the primary key
            // instead.
            e.HasIndex(x => new { x.AdressTyp, x.AdrNr });  // Filter IstKunde/IstLieferant

            // Restrict means an Adressgruppe, Zahlungskondition or Makler that is still referenced
            // by any address cannot be deleted; the database rejects the delete until the
            // references are cleared or changed.
            e.HasOne<Adressgruppe> ( x => x.Adressgruppe ).WithMany ( ).HasForeignKey ( x => x.AdressgruppeNr ).OnDelete ( DeleteBehavior.Restrict );
            e.HasOne<Zahlungskondition> ( x => x.Zahlungskondition ).WithMany ( ).HasForeignKey ( x => x.ZahlungskonditionNr ).OnDelete ( DeleteBehavior.Restrict );
            e.HasOne<Makler> ( x => x.Makler ).WithMany ( ).HasForeignKey ( x => x.MaklerNr ).OnDelete ( DeleteBehavior.Restrict );
            // Here no navigation property is given, so the relationship exists only as the
            // WaehrungNr and VersandartNr foreign keys; the same Restrict rule applies.
            e.HasOne<Waehrung> ( ).WithMany ( ).HasForeignKey ( x => x.WaehrungNr ).OnDelete ( DeleteBehavior.Restrict );
            e.HasOne<Versandart> ( ).WithMany ( ).HasForeignKey ( x => x.VersandartNr ).OnDelete ( DeleteBehavior.Restrict );

            // Löschen eines Kunden entfernt seine Lieferadressen und Ansprechpartner.
            e.HasMany<Lieferadresse> ( x => x.Lieferadressen ).WithOne ( ).HasForeignKey ( l => l.AdrNr ).OnDelete ( DeleteBehavior.Cascade );
            // WithOne() without a lambda means Lieferadresse and Ansprechpartner have no
            // navigation back to Adresse; they are linked only through their own AdrNr column.
            e.HasMany<Ansprechpartner> ( x => x.AnsprechpartnerListe ).WithOne ( ).HasForeignKey ( a => a.AdrNr ).OnDelete ( DeleteBehavior.Cascade );
            // Ignored properties are computed in the domain class and have no column, so LINQ
            // queries that filter or sort on them cannot be translated to SQL.
            e.Ignore(x => x.IstKunde);
            e.Ignore(x => x.IstLieferant);
            e.Ignore(x => x.Anzeigename);
        } );

        m.Entity<Lieferadresse> ( e => {
            e.ToTable("Lieferadresse");
            e.Property(x => x.Kurzname).HasMaxLength(20);
            e.Property(x => x.Plz).HasMaxLength(10);
            e.Property(x => x.LandIso).HasColumnType("char(2)");
            e.Property(x => x.Telefon).HasMaxLength(30);
            e.Property(x => x.Telefax).HasMaxLength(30);
            // The column name is lowercase "email", unlike the other Email columns, and
            // IsUnicode(false) makes it varchar, so characters outside the database code page
            // cannot be stored here.
            e.Property(x => x.Email).HasColumnName("email")
                                    .HasMaxLength(70).IsUnicode(false);
            // Also varchar; with 15 characters these columns are narrower than the matching
            // UstIdNr (30) and SteuerNr (20) on Adresse, so values copied from a customer can be
            // too long for a delivery address.
            e.Property(x => x.UstIdNr).HasMaxLength(15).IsUnicode(false);
            e.Property(x => x.Steuernummer).HasMaxLength(15).IsUnicode(false);
            e.Property(x => x.GLN).HasMaxLength(15);
            e.Property(x => x.ILN).HasMaxLength(15);
            e.Property(x => x.VLiefNr).HasMaxLength(10);
            e.Property(x => x.AHausId).HasMaxLength(10);
            e.Property(x => x.ZentralReg).HasMaxLength(10);
            e.Property(x => x.Filialnummer).HasMaxLength(30);
            e.Property(x => x.Bemerkung).HasMaxLength(int.MaxValue);
            e.Property(x => x.RowVer).IsRowVersion();
            // Lieferadresse rows are read per customer through AdrNr, which is also the cascade
            // foreign key configured in the Adresse block.
            e.HasIndex(x => x.AdrNr);
            e.Ignore(x => x.Anzeige);

            // IstStandard ist nur ein Merker im Modell, keine Spalte.
            e.Ignore(x => x.IstStandard);
        } );

        m.Entity<Ansprechpartner> ( e => {
            e.ToTable("Ansprechpartner");
            e.Property(x => x.Anrede).HasMaxLength(30);
            e.Property(x => x.Briefanrede).HasMaxLength(30);
            e.Property(x => x.Titel).HasMaxLength(40);
            e.Property(x => x.Position).HasMaxLength(40);
            e.Property(x => x.Abteilung).HasMaxLength(40);
            e.Property(x => x.Telefon).HasMaxLength(40);
            e.Property(x => x.Mobil).HasMaxLength(30);
            e.Property(x => x.Telefax).HasMaxLength(40);
            e.Property(x => x.Email).HasMaxLength(100);
            // Birthdays are stored without a time part.
            e.Property(x => x.Geburtsdatum).HasColumnType("date");
            
            e.Property(x => x.Notiz).HasMaxLength(int.MaxValue);
            e.Property(x => x.RowVer).IsRowVersion();
        } );

        m.Entity<Adressgruppe> ( e => {
            e.ToTable("Adressgruppe");
            e.HasKey(x => x.Nr);
            e.Property(x => x.Nr).ValueGeneratedNever();
            e.Property(x => x.Bezeichnung).HasMaxLength(30);
        } );

        m.Entity<Makler> ( e => {
            e.ToTable("Makler");
            e.HasKey(x => x.Nr);
            e.Property(x => x.Nr).ValueGeneratedNever();
            e.Property(x => x.Kurzname).HasMaxLength(10);
            e.Property(x => x.Anrede).HasMaxLength(30);
            e.Property(x => x.Plz).HasMaxLength(10);
            e.Property(x => x.Telefon).HasMaxLength(30);
            e.Property(x => x.Telefax).HasMaxLength(30);
            e.Property(x => x.IBAN).HasMaxLength(34);
            e.Property(x => x.BIC).HasMaxLength(11);
            e.Property(x => x.ProvisionProz).HasPrecision(5, 2);
            // A one-character flag kept as a plain string with no converter, so the code must
            // write exactly one character.
            e.Property(x => x.ProvisionOhneFracht).HasColumnType("char(1)");
            e.Property(x => x.Notiz).HasMaxLength(int.MaxValue);
            e.Property(x => x.RowVer).IsRowVersion();
            e.Ignore(x => x.Anzeige);
        } );

        m.Entity<Artikel> ( e => {
            e.ToTable("Artikel");
            // Artikel uses its string article number as the key; string keys are not value
            // generated by EF convention, so every insert must carry an ArtNr of at most 25
            // characters.
            e.HasKey(x => x.ArtNr);
            e.Property(x => x.ArtNr).HasMaxLength(25);
            e.Property(x => x.Kurzname).HasMaxLength(20);
            // Five characters to match Warengruppe.Nr, the key that the foreign key below points
            // to.
            e.Property(x => x.WarengruppeNr).HasMaxLength(5);
            e.Property(x => x.Dicke).HasPrecision(10, 2);
            e.Property(x => x.Breite).HasPrecision(10, 2);
            e.Property(x => x.Laenge).HasPrecision(10, 2);
            e.Property(x => x.Gewicht).HasPrecision(10, 3);
            e.Property(x => x.Flaeche).HasPrecision(10, 3);
            e.Property(x => x.ProvisionProz).HasPrecision(5, 2);
            // Purchase prices keep four decimal places instead of the default two, so a unit cost
            // of 0.1234 is stored unrounded; the same scale is used for ArtikelPreis.Preis and the
            // BelegPosition prices.
            e.Property(x => x.EkPreis).HasPrecision(12, 4);
            e.Property(x => x.KalkEk).HasPrecision(12, 4);
            e.Property(x => x.DurchschnittEk).HasPrecision(12, 4);
            e.Property(x => x.LetzterEk).HasPrecision(12, 4);
            e.Property(x => x.LetzterEkDatum).HasColumnType("date");
            e.Property(x => x.InventurDatum).HasColumnType("date");
            // Quantities carry three decimals, e.g. 12.125 m, which the amount default of two
            // would round.
            e.Property(x => x.Mindestbestand).HasPrecision(12, 3);
            e.Property(x => x.Lagerbestand).HasPrecision(12, 3);
            e.Property(x => x.Auftragsbestand).HasPrecision(12, 3);
            e.Property(x => x.Bestellt).HasPrecision(12, 3);
            e.Property(x => x.InventurBestand).HasPrecision(12, 3);
            e.Property(x => x.EanCode).HasMaxLength(25);
            e.Property(x => x.BildPfad).HasMaxLength(500);
            e.Property(x => x.Lagerort).HasMaxLength(30);
            e.Property(x => x.Zusatztext).HasMaxLength(int.MaxValue);
            e.Property(x => x.Notiz).HasMaxLength(int.MaxValue);
            e.Property(x => x.RowVer).IsRowVersion();
            e.HasIndex(x => x.Text1);
            // Artikel has two foreign keys to Steuerschluessel, one for outgoing goods (WA, with
            // navigation) and one for incoming goods (WE, without); both use Restrict, so a tax
            // key used by an article cannot be deleted.
            e.HasOne<Mengeneinheit> ( x => x.Mengeneinheit ).WithMany ( ).HasForeignKey ( x => x.MengeneinheitNr ).OnDelete ( DeleteBehavior.Restrict );
            e.HasOne<Steuerschluessel> ( x => x.SteuerschluesselWA ).WithMany ( ).HasForeignKey ( x => x.SteuerschlWA ).OnDelete ( DeleteBehavior.Restrict );
            e.HasOne<Steuerschluessel> ( ).WithMany ( ).HasForeignKey ( x => x.SteuerschlWE ).OnDelete ( DeleteBehavior.Restrict );
            e.HasOne<Warengruppe> ( ).WithMany ( ).HasForeignKey ( x => x.WarengruppeNr ).OnDelete ( DeleteBehavior.Restrict );
            // Deleting an article removes its price rows and, through SetArtNr, the component rows
            // of its own set definition.
            e.HasMany<ArtikelPreis> ( x => x.Preise ).WithOne ( ).HasForeignKey ( p => p.ArtNr ).OnDelete ( DeleteBehavior.Cascade );
            e.HasMany<ArtikelSet> ( x => x.SetPositionen ).WithOne ( ).HasForeignKey ( s => s.SetArtNr ).OnDelete ( DeleteBehavior.Cascade );
            // These values exist only in the domain class and are not loaded or stored.
            e.Ignore(x => x.IstSet);
            e.Ignore(x => x.Einheit);
            e.Ignore(x => x.Steuersatz);
            e.Ignore(x => x.VkPreis);
        } );

        m.Entity<Lagerbewegung> ( e => {
            e.ToTable("Lagerbewegung");
            e.Property(x => x.ArtNr).HasMaxLength(25);
            e.Property(x => x.Art).HasColumnType("char(1)").HasConversion<string> ( ZeichenCode<LagerbewegungArt> ( ) );
            e.Property(x => x.Menge).HasPrecision(12, 3);
            e.Property(x => x.Bestand).HasPrecision(12, 3);
            e.Property(x => x.Text).HasMaxLength(100);
            // Serves the per-article movement history in date order; the ArtNr + Datum pair is not
            // unique, so several movements on one day are allowed.
            e.HasIndex(x => new { x.ArtNr, x.Datum });
            e.HasIndex(x => x.BelegId);   // Bewegungen eines Belegs
            // Unlike the Restrict rules elsewhere, deleting an article deletes its whole stock
            // movement history with it.
            e.HasOne<Artikel> ( ).WithMany ( ).HasForeignKey ( x => x.ArtNr ).OnDelete ( DeleteBehavior.Cascade );
        } );

        m.Entity<ArtikelPreis> ( e => {
            e.ToTable("ArtikelPreis");
            // One price per article, price group and price list; adding a second row with the same
            // three values fails on the key, so an existing price must be updated instead.
            e.HasKey(x => new { x.ArtNr, x.Preisgruppe, x.Preisliste });
            e.Property(x => x.ArtNr).HasMaxLength(25);
            e.Property(x => x.Preis).HasPrecision(12, 4);
        } );

        m.Entity<ArtikelSet> ( e => {
            e.ToTable("ArtikelSet");
            e.Property(x => x.SetArtNr).HasMaxLength(25);
            e.Property(x => x.ArtNr).HasMaxLength(25);
            e.Property(x => x.Spalte).HasColumnType("char(1)");
            e.Property(x => x.Menge).HasPrecision(12, 3);
            // Orders a set's components by PosNr; not unique, so duplicate position numbers are
            // accepted.
            e.HasIndex(x => new { x.SetArtNr, x.PosNr });
            // Komponente points to the component article through ArtNr with Restrict, so an
            // article used inside any set cannot be deleted, while deleting the set article itself
            // cascades through SetArtNr.
            e.HasOne<Artikel> ( x => x.Komponente ).WithMany ( ).HasForeignKey ( x => x.ArtNr ).OnDelete ( DeleteBehavior.Restrict );
        } );

        m.Entity<Mengeneinheit> ( e => {
            e.ToTable("Mengeneinheit");
            e.HasKey(x => x.Nr);
            e.Property(x => x.Nr).ValueGeneratedNever();
            e.Property(x => x.Bezeichnung).HasMaxLength(50);
            e.Property(x => x.Kurzname).HasMaxLength(10);
            // Ten characters for the unit code used in electronic invoices, stored as text.
            e.Property(x => x.UneceCode).HasMaxLength(10);
            e.Ignore(x => x.Anzeige);
        } );

        m.Entity<Steuerschluessel> ( e => {
            e.ToTable("Steuerschluessel");
            e.HasKey(x => x.Nr);
            e.Property(x => x.Nr).ValueGeneratedNever();
            e.Property(x => x.Bezeichnung).HasMaxLength(30);
            // Precision 5, scale 2 caps a rate at 999.99.
            e.Property(x => x.Steuersatz).HasPrecision(5, 2);
        } );

        m.Entity<Versandart> ( e => {
            e.ToTable("Versandart");
            e.HasKey(x => x.Nr);
            e.Property(x => x.Nr).ValueGeneratedNever();
            e.Property(x => x.Bezeichnung1).HasMaxLength(50);
            e.Property(x => x.Bezeichnung2).HasMaxLength(50);
            e.HasOne<Steuerschluessel> ( ).WithMany ( ).HasForeignKey ( x => x.SteuerschluesselNr ).OnDelete ( DeleteBehavior.Restrict );
        } );

        m.Entity<Waehrung> ( e => {
            e.ToTable("Waehrung");
            e.HasKey(x => x.Nr);
            e.Property(x => x.Nr).ValueGeneratedNever();
            e.Property(x => x.Bezeichnung).HasMaxLength(50);
            e.Property(x => x.Kurz).HasMaxLength(5);
            // Exchange rates keep five decimals, matching Beleg.Waehrungsfaktor.
            e.Property(x => x.Kurs).HasPrecision(12, 5);
        } );

        m.Entity<Warengruppe> ( e => {
            e.ToTable("Warengruppe");
            e.HasKey(x => x.Nr);
            // String key of five characters; as with Artikel, no generation is configured or
            // needed because string keys are not generated by convention.
            e.Property(x => x.Nr).HasMaxLength(5);
            e.Property(x => x.Bezeichnung).HasMaxLength(30);
            e.Property(x => x.FibuKontoWE).HasMaxLength(8);
            e.Property(x => x.FibuKontoWA).HasMaxLength(8);
        } );

        m.Entity<Lieferbedingung> ( e => {
            e.ToTable("Lieferbedingung");
            e.HasKey(x => x.Nr);
            e.Property(x => x.Nr).ValueGeneratedNever();
            e.Property(x => x.Bezeichnung).HasMaxLength(50);
            // HasData puts these six rows into migrations; because Nr is never generated, the seed
            // must set it, and changing or removing an entry here produces update or delete
            // statements in the next migration.
            e.HasData (
                new Lieferbedingung { Nr = 1, Bezeichnung = "frei Baustelle" },
                new Lieferbedingung { Nr = 2, Bezeichnung = "frei Haus" },
                new Lieferbedingung { Nr = 3, Bezeichnung = "ab Werk" },
                new Lieferbedingung { Nr = 4, Bezeichnung = "ab Lager" },
                new Lieferbedingung { Nr = 5, Bezeichnung = "unfrei" },
                new Lieferbedingung { Nr = 6, Bezeichnung = "Abholung durch Kunden" }
            );
        } );

       
        m.Entity<Formular> ( e => {
            e.ToTable("Formular");
            e.Property(x => x.Name).HasMaxLength(60);
            // Form names are unique; FormularZuordnung.Formular refers to a form by this
            // 60-character name, not by a foreign key, so renaming a form does not update its
            // assignments.
            e.HasIndex(x => x.Name).IsUnique();
            e.Property(x => x.Bezeichnung).HasMaxLength(100);
            e.Property(x => x.Herkunft).HasMaxLength(260);
        } );

       
        m.Entity<FormularBild> ( e => {
            e.ToTable("FormularBild");
            e.Property(x => x.Name).HasMaxLength(260);
            // 260 characters, the length also used for path-like columns such as Firma.BildPfad.
            e.HasIndex(x => x.Name).IsUnique();
        } );

       
        m.Entity<FormularZuordnung> ( e => {
            e.ToTable("FormularZuordnung");
            // BelegartCode writes the enum as a short code in a varchar(3) column, the same type
            // as BelegartEintrag.Code.
            e.Property(x => x.Belegart).HasColumnType("varchar(3)").HasConversion<string> ( BelegartCode );
            e.Property(x => x.Formular).HasMaxLength(60);
            // A document type and customer may have several assigned forms, told apart by
            // Reihenfolge; a second assignment with the same three values fails on this index.
            e.HasIndex(x => new { x.Belegart, x.AdrNr, x.Reihenfolge }).IsUnique();
        } );

        m.Entity<Formularvorlage> ( e => {
            e.ToTable("Formularvorlage");
            e.Property(x => x.Belegart).HasColumnType("varchar(3)").HasConversion<string> ( BelegartCode );
            e.Property(x => x.Name).HasMaxLength(60);
            // Template content is unlimited text, unlike Name, which is capped at 60.
            e.Property(x => x.Inhalt).HasMaxLength(int.MaxValue);
            e.Property(x => x.Herkunft).HasMaxLength(260);
            // je Belegart genau eine aktive Vorlage
            e.HasIndex(x => x.Belegart).IsUnique().HasFilter("[Aktiv] = 1");
        } );

        m.Entity<FormularKunde> ( e => {
            e.ToTable("FormularKunde");
            e.Property(x => x.Belegart).HasColumnType("varchar(3)").HasConversion<string> ( BelegartCode );
            e.HasIndex(x => new { x.Belegart, x.AdrNr }).IsUnique();   // genau eine je Belegart + Kunde
        } );

        m.Entity<Bank> ( e => {
            e.ToTable("Banken");
            e.HasKey(x => x.Nr);
            e.Property(x => x.Nr).ValueGeneratedNever();   // Nummer wird von Hand vergeben
            // Varchar(2) with a database default: when the property is null on insert, EF leaves
            // the column out and the database fills in "DE".
            e.Property(x => x.Land).HasMaxLength(2).IsUnicode(false).HasDefaultValue("DE");
            e.Property(x => x.Name).HasMaxLength(60);
            e.Property(x => x.Plz).HasMaxLength(10);
            e.Property(x => x.Ort).HasMaxLength(50);
            // BIC 11 characters, Blz 10; the composite index below serves lookups of a bank code
            // within a country.
            e.Property(x => x.Bic).HasMaxLength(11);
            e.Property(x => x.Blz).HasMaxLength(10);
            e.HasIndex(x => new { x.Land, x.Blz });   // Suche nach Bankleitzahl
            e.HasIndex(x => x.Bic);   // Suche nach BIC
        } );

        m.Entity<Zahlungskondition> ( e => {
            e.ToTable("Zahlungskondition");
            e.HasKey(x => x.Nr);
            e.Property(x => x.Nr).ValueGeneratedNever();
            e.Property(x => x.Bezeichnung).HasMaxLength(50);
            e.Property(x => x.Skonto1Proz).HasPrecision(5, 2);
            e.Property(x => x.Skonto2Proz).HasPrecision(5, 2);
            // Terms text without length limit, while Bezeichnung stays at 50.
            e.Property(x => x.Text).HasMaxLength(int.MaxValue);
        } );

        // Tabelle Belegart. Im Modell heißt die Klasse BelegartEintrag, damit sie nicht mit
        // dem Aufzählungstyp Belegart kollidiert.
        m.Entity<BelegartEintrag> ( e => {
            e.ToTable("Belegart");
            // The key is the code itself, e.g. "RE"; AltCode is a second one-character code kept
            // next to it.
            e.HasKey(x => x.Code);
            e.Property(x => x.Code).HasColumnType("varchar(3)");
            e.Property(x => x.AltCode).HasColumnType("char(1)");
            e.Property(x => x.Bezeichnung).HasMaxLength(40);
            e.Property(x => x.Bereich).HasColumnType("char(1)");
            // Seeds the seven document types with their codes, one-character AltCode, area "V" and
            // display order 1 to 7; as with Lieferbedingung, edits here become migration changes.
            e.HasData(
                new BelegartEintrag { Code = "AN", AltCode = "a", Bezeichnung = "Angebot", Bereich = "V", Reihenfolge = 1 },
                new BelegartEintrag { Code = "AU", AltCode = "f", Bezeichnung = "Auftrag", Bereich = "V", Reihenfolge = 2 },
                new BelegartEintrag { Code = "LS", AltCode = "l", Bezeichnung = "Lieferschein", Bereich = "V", Reihenfolge = 3 },
                new BelegartEintrag { Code = "RE", AltCode = "r", Bezeichnung = "Rechnung", Bereich = "V", Reihenfolge = 4 },
                new BelegartEintrag { Code = "AR", AltCode = "c", Bezeichnung = "Abschlagsrechnung", Bereich = "V", Reihenfolge = 5 },
                new BelegartEintrag { Code = "GU", AltCode = "g", Bezeichnung = "Gutschrift", Bereich = "V", Reihenfolge = 6 },
                new BelegartEintrag { Code = "IN", AltCode = "i", Bezeichnung = "Interner Beleg", Bereich = "V", Reihenfolge = 7 }
            );
        } );

        m.Entity<Nummernkreis> ( e => {
            e.ToTable("Nummernkreis");
            // One row per document type, keyed by the converted Belegart code, so there is exactly
            // one counter row for each type.
            e.HasKey(x => x.Belegart);
            e.Property(x => x.Belegart).HasColumnType("varchar(3)").HasConversion<string> ( BelegartCode );
        } );

        m.Entity<Beleg> ( e => {
            // Same byte storage as Adresse.AgbVersand.
            e.Property(x => x.AgbVersand).HasConversion<byte>();
            e.ToTable("Beleg");
            // Computed in the domain class, not stored, like the properties ignored at the end of
            // this block.
            e.Ignore(x => x.Zahlbetrag);
            e.Property(x => x.Belegart).HasColumnType("varchar(3)").HasConversion<string> ( BelegartCode );
            // The status is stored through ZeichenCode, so each Belegstatus member's value is the
            // character code stored for it.
            e.Property(x => x.Status).HasColumnType("char(1)").HasConversion<string> ( ZeichenCode<Belegstatus> ( ) );
            // reine Datumsspalten
            e.Property(x => x.Belegdatum).HasColumnType("date");
            e.Property(x => x.Leistungsdatum).HasColumnType("date");
            e.Property(x => x.LeistungBis).HasColumnType("date");
            e.Property(x => x.Bestelldatum).HasColumnType("date");
            e.Property(x => x.Auftragsdatum).HasColumnType("date");
            e.Property(x => x.Liefertermin).HasColumnType("date");
            e.Property(x => x.FibuBuchDatum).HasColumnType("date");
            e.Property(x => x.FibuValutaDatum).HasColumnType("date");
            e.Property(x => x.ErledigtAm).HasColumnType("date");
            e.Property(x => x.Kurzname).HasMaxLength(20);
            e.Property(x => x.Anrede).HasMaxLength(50);
            e.Property(x => x.Plz).HasMaxLength(10);
            e.Property(x => x.LiefPlz).HasMaxLength(10);
            e.Property(x => x.LandIso).HasColumnType("char(2)");
            e.Property(x => x.LiefLandIso).HasColumnType("char(2)");
            e.Property(x => x.BestellNrKunde).HasMaxLength(20);
            e.Property(x => x.KundenAuftragsNr).HasMaxLength(40);
            e.Property(x => x.ProjektNr).HasMaxLength(40);
            e.Property(x => x.Zahlart).HasColumnType("char(1)").HasConversion ( ZeichenCode<Zahlungsart> ( ) );
            e.Property(x => x.Steuerberechnung).HasColumnType("char(1)").HasConversion<string> ( SteuerCode );
            e.Property(x => x.Rabatt1Proz).HasPrecision(5, 2);
            e.Property(x => x.Rabatt2Proz).HasPrecision(5, 2);
            e.Property(x => x.Rabatt3Proz).HasPrecision(5, 2);
            e.Property(x => x.Skonto1Proz).HasPrecision(5, 2);
            e.Property(x => x.Skonto2Proz).HasPrecision(5, 2);
            e.Property(x => x.ProvisionProz).HasPrecision(5, 2);
            // Same five-decimal scale as Waehrung.Kurs.
            e.Property(x => x.Waehrungsfaktor).HasPrecision(12, 5);
            e.Property(x => x.FibuErloeskonto).HasMaxLength(8);

            e.Property(x => x.IlnLieferant).HasMaxLength(15);
            e.Property(x => x.IlnKaeufer).HasMaxLength(15);
            e.Property(x => x.IlnRechnungsempf).HasMaxLength(15);
            e.Property(x => x.IlnWarenempf).HasMaxLength(15);
            e.Property(x => x.IlnLieferanschrift).HasMaxLength(15);
            e.Property(x => x.VLiefNr).HasMaxLength(10);
            e.Property(x => x.AHausId).HasMaxLength(10);
            e.Property(x => x.ZentralReg).HasMaxLength(10);
            e.Property(x => x.AltIBelNr).HasMaxLength(10);
            // The former document type as a single character, kept without a converter next to the
            // three-character Belegart.
            e.Property(x => x.AltBelegart).HasColumnType("char(1)");
            e.Property(x => x.Kopftext).HasMaxLength(int.MaxValue);
            e.Property(x => x.Fusstext).HasMaxLength(int.MaxValue);
            e.Property(x => x.Notiz).HasMaxLength(int.MaxValue);
            e.Property(x => x.RowVer).IsRowVersion();
            // Numbers are unique only within a document type: invoice 1001 and delivery note 1001
            // can both exist, but a second invoice 1001 is rejected.
            e.HasIndex(x => new { x.Belegart, x.BelegNr }).IsUnique();
            e.HasIndex(x => new { x.Belegart, x.Belegdatum });
            e.HasIndex(x => new { x.Belegart, x.Status });
            // Leads with AdrNr, so it serves a customer's history filtered by type and ordered by
            // date.
            e.HasIndex(x => new { x.AdrNr, x.Belegart, x.Belegdatum });   // Historie/Kundensuche
            // A customer with documents cannot be deleted. Because deleting an address would
            // cascade to its delivery addresses and this reference to a delivery address is
            // Restrict, any delivery address used by a document also blocks that cascade.
            e.HasOne<Adresse> ( x => x.Adresse ).WithMany ( ).HasForeignKey ( x => x.AdrNr ).OnDelete ( DeleteBehavior.Restrict );
            e.HasOne<Lieferadresse> ( ).WithMany ( ).HasForeignKey ( x => x.LieferadresseId ).OnDelete ( DeleteBehavior.Restrict );
            e.HasOne<Waehrung> ( x => x.Waehrung ).WithMany ( ).HasForeignKey ( x => x.WaehrungNr ).OnDelete ( DeleteBehavior.Restrict );
            e.HasOne<Makler> ( ).WithMany ( ).HasForeignKey ( x => x.MaklerNr ).OnDelete ( DeleteBehavior.Restrict );
            // Self-reference from a cancelling document to the one it cancels; Restrict keeps a
            // cancelled document from being deleted while a storno refers to it.
            e.HasOne<Beleg> ( ).WithMany ( ).HasForeignKey ( x => x.StornoBelegId ).OnDelete ( DeleteBehavior.Restrict );
            // Löschen eines Belegs entfernt seine Positionen, Zahlungen und Steuern.
            e.HasMany<BelegPosition> ( x => x.Positionen ).WithOne ( ).HasForeignKey ( p => p.BelegId ).OnDelete ( DeleteBehavior.Cascade );
            e.HasMany<BelegZahlung> ( x => x.Zahlungen ).WithOne ( ).HasForeignKey ( z => z.BelegId ).OnDelete ( DeleteBehavior.Cascade );
            // BelegSteuer has BelegId + Steuersatz as its key (see its block), so these rows hold
            // one total per tax rate.
            e.HasMany<BelegSteuer> ( x => x.Steuern ).WithOne ( ).HasForeignKey ( s => s.BelegId ).OnDelete ( DeleteBehavior.Cascade );
            // These are computed from other fields in the domain class and are not stored.
            e.Ignore(x => x.HatLieferanschrift);
            e.Ignore(x => x.SkontoDatum);
            e.Ignore(x => x.FaelligAm);
            e.Ignore(x => x.Bezahlt);
            e.Ignore(x => x.Offen);
            e.Ignore(x => x.Bezug);
            e.Ignore(x => x.BelegRabattProzent);
        } );

        m.Entity<BelegPosition> ( e => {
            e.ToTable("BelegPosition");
            e.Property(x => x.PosNrText).HasMaxLength(10);
            // ZeilenartCode stores the line type as one character and reads back only the first
            // character.
            e.Property(x => x.Zeilenart).HasColumnType("char(1)").HasConversion<string> ( ZeilenartCode );
            e.Property(x => x.ArtNr).HasMaxLength(25);
            e.Property(x => x.Artikelgruppe).HasMaxLength(5);
            e.Property(x => x.ArtText).HasMaxLength(200);
            e.Property(x => x.Langtext).HasMaxLength(int.MaxValue);
            e.Property(x => x.Menge).HasPrecision(12, 3);
            e.Property(x => x.UrMenge).HasPrecision(12, 3);
            e.Property(x => x.EinheitText).HasMaxLength(10);
            e.Property(x => x.Einzelpreis).HasPrecision(12, 4);
            e.Property(x => x.Einzelpreis2).HasPrecision(12, 4);
            e.Property(x => x.EinzelEk).HasPrecision(12, 4);
            e.Property(x => x.RabattProz).HasPrecision(5, 2);
            e.Property(x => x.BelegRabatt1).HasPrecision(5, 2);
            e.Property(x => x.BelegRabatt2).HasPrecision(5, 2);
            e.Property(x => x.BelegRabatt3).HasPrecision(5, 2);
            // Scale 2 with precision 7 allows up to 99999.99 percent, where the 5, 2 percent
            // columns stop at 999.99.
            e.Property(x => x.RohertragProz).HasPrecision(7, 2);
            e.Property(x => x.Steuersatz).HasPrecision(5, 2);
            e.Property(x => x.Zeilendruck).HasColumnType("char(1)");
            e.Property(x => x.ErloesKonto).HasMaxLength(8);
            e.Property(x => x.Liefertermin).HasColumnType("date");
            e.Property(x => x.BuchDatum).HasColumnType("date");
            e.Property(x => x.EanCode).HasMaxLength(14);
            e.Property(x => x.Notiz).HasMaxLength(int.MaxValue);
            e.Property(x => x.GewEinheitText).HasMaxLength(10);
            e.Ignore(x => x.IstBerechnet);
            e.Ignore(x => x.IstHervorgehoben);
            e.Property(x => x.Schriftart).HasMaxLength(60);
            // Seven characters of varchar for the text colour.
            e.Property(x => x.Schriftfarbe).HasMaxLength(7).IsUnicode(false);
            // Position numbers are unique per document and Erfassungsart, so the same PosNr may
            // occur once for each Erfassungsart within a document.
            e.HasIndex(x => new { x.BelegId, x.Erfassungsart, x.PosNr }).IsUnique();
            e.HasIndex(x => x.ArtNr);
            e.Ignore(x => x.Berechnungsmenge);
            e.Ignore(x => x.Berechnungseinheit);
            // Two foreign keys to Mengeneinheit, for the weight unit and the quantity unit; both
            // Restrict, so a unit used on any position cannot be deleted.
            e.HasOne<Mengeneinheit> ( ).WithMany ( ).HasForeignKey ( x => x.GewichteinheitNr ).OnDelete ( DeleteBehavior.Restrict );
            e.HasOne<Mengeneinheit> ( ).WithMany ( ).HasForeignKey ( x => x.MengeneinheitNr ).OnDelete ( DeleteBehavior.Restrict );
        } );

        m.Entity<BelegZahlung> ( e => {
            e.ToTable("BelegZahlung");
            // Same character-code storage as Adresse.Zahlart, so payment rows and address defaults
            // share the same codes.
            e.Property(x => x.Zahlart).HasColumnType("char(1)").HasConversion ( ZeichenCode<Zahlungsart> ( ) );
            e.Property(x => x.Datum).HasColumnType("date");
            e.Property(x => x.Bemerkung).HasMaxLength(100);
        } );

        m.Entity<BelegAnhang> ( e => {
            e.ToTable("BelegAnhang");
            e.Property(x => x.Pfad).HasMaxLength(400);
            
            e.Property(x => x.Bemerkung).HasMaxLength(200);
            
            // Attachments are looked up per document; Pfad stores a reference of up to 400
            // characters, not the file content.
            e.HasIndex(x => x.BelegId);
            // Löschen eines Belegs entfernt seine Anhänge.
            e.HasOne<Beleg> ( ).WithMany ( ).HasForeignKey ( x => x.BelegId ).OnDelete ( DeleteBehavior.Cascade );
        } );

        m.Entity<BelegSteuer> ( e => {
            e.ToTable("BelegSteuer");
            // One row per document and tax rate; because Steuersatz is part of the key at scale 2,
            // 19 and 19.00 are the same key value and cannot both be added.
            e.HasKey(x => new { x.BelegId, x.Steuersatz });
            e.Property(x => x.Steuersatz).HasPrecision(5, 2);
        } );

        m.Entity<BelegAbschlagAbzug> ( e => {
            e.ToTable("BelegAbschlagAbzug");
            e.HasIndex(x => x.BelegId);
            // Indexed separately so that finding every later document that deducts a given deposit
            // invoice does not scan the table.
            e.HasIndex(x => x.AbschlagBelegId);
            e.Property(x => x.Belegdatum).HasColumnType("date");
            // Löschen des Folgebelegs entfernt seine Abzüge; ein abgezogener Abschlag bleibt geschützt.
            e.HasOne<Beleg> ( ).WithMany ( b => b.Abzuege ).HasForeignKey ( x => x.BelegId ).OnDelete ( DeleteBehavior.Cascade );
            // Restrict on the deposit side: a deposit invoice that some later document deducts
            // cannot be deleted until that deduction row is gone.
            e.HasOne<Beleg> ( ).WithMany ( ).HasForeignKey ( x => x.AbschlagBelegId ).OnDelete ( DeleteBehavior.Restrict );
            // Display text only, not stored.
            e.Ignore(x => x.Bezeichnung);
        } );

        m.Entity<BelegVerknuepfung> ( e => {
            e.ToTable("BelegVerknuepfung");
            // One link per ordered pair of documents; linking the same pair again fails on the
            // key, while the reverse direction is a separate row.
            e.HasKey(x => new { x.VonBelegId, x.NachBelegId });
            // The key index starts with VonBelegId, so lookups by the target document need this
            // extra index.
            e.HasIndex(x => x.NachBelegId);
            // Both ends use Restrict, so a document that appears in any link as source or target
            // cannot be deleted until its link rows are removed.
            e.HasOne<Beleg> ( ).WithMany ( ).HasForeignKey ( x => x.VonBelegId ).OnDelete ( DeleteBehavior.Restrict );
            e.HasOne<Beleg> ( ).WithMany ( ).HasForeignKey ( x => x.NachBelegId ).OnDelete ( DeleteBehavior.Restrict );
        } );
    }

    // Protokollierung: je neuem IProtokolliert-Satz ErstelltAm/ErstelltVon, je geändertem
    // GeaendertAm/GeaendertVon setzen.
    public override Task<int> SaveChangesAsync ( bool acceptAllChangesOnSuccess, CancellationToken ct = default )
    { Protokollieren ( ); return base.SaveChangesAsync ( acceptAllChangesOnSuccess, ct ); }

    /// <summary>
    /// DbContext routes the parameterless SaveChanges and SaveChangesAsync overloads through these
    /// two, so every save path stamps the audit fields before writing.
    /// </summary>
    public override int SaveChanges ( bool acceptAllChangesOnSuccess )
    { Protokollieren ( ); return base.SaveChanges ( acceptAllChangesOnSuccess ); }

    /// <summary>
    /// ChangeTracker.Entries runs change detection first (with automatic detection on), so entities
    /// edited since loading already show up as Modified here; the values set in this loop are
    /// picked up by the base save that follows.
    /// </summary>
    private void Protokollieren ( )
    {
        // Uhrzeit einmal holen, damit alle Sätze denselben Zeitstempel tragen
        var jetzt = DateTime.Now;
        foreach ( var eintrag in ChangeTracker.Entries<IProtokolliert> ( ) )
        {
            if ( eintrag.State == EntityState.Added )
            {
                // The ?? keeps a value the caller has already set, so imported or copied rows
                // retain their original creation time and user; only empty fields are filled, and
                // ErstelltVon stays null when BenutzerNr is null.
                eintrag.Entity.ErstelltAm = eintrag.Entity.ErstelltAm ?? jetzt;
                eintrag.Entity.ErstelltVon = eintrag.Entity.ErstelltVon ?? BenutzerNr;
            }
            else if ( eintrag.State == EntityState.Modified )
            {
                // Modified rows are always overwritten, with no ?? check, so a null BenutzerNr
                // also writes null into GeaendertVon. Deleted and Unchanged entries are skipped,
                // and a row that is Added in this save gets no change stamp.
                eintrag.Entity.GeaendertAm = jetzt;
                eintrag.Entity.GeaendertVon = BenutzerNr;
            }
        }
    }
}
