-- Grunddaten einer neuen Firmendatenbank: Zahlungskonditionen, Währungen, Lieferbedingungen,
-- Mengeneinheiten, Steuerschlüssel, Banken.
-- Das Skript darf erneut laufen: jede Zeile wird nur angelegt, wenn ihre Nr noch frei ist;
-- vorhandene (auch geänderte) Zeilen bleiben unberührt.

-- Zahlungskonditionen; die Texte nutzen die Platzhalter aus ZahlungsText
INSERT INTO [dbo].[Zahlungskondition] ([Nr], [Bezeichnung], [NettoTage], [Skonto1Proz], [Skonto1Tage], [Skonto2Proz], [Skonto2Tage], [Text])
SELECT v.[Nr], v.[Bezeichnung], v.[NettoTage], v.[Skonto1Proz], v.[Skonto1Tage], v.[Skonto2Proz], v.[Skonto2Tage], v.[Text]
FROM (VALUES
    (1, N'sofort ohne Abzug',                 0,    NULL, NULL, NULL, NULL, N'Zahlbar sofort ohne Abzug.'),
    (2, N'14 Tage netto',                     14,   NULL, NULL, NULL, NULL, N'Zahlbar bis zum {NettoDatum} ohne Abzug.'),
    (3, N'30 Tage netto',                     30,   NULL, NULL, NULL, NULL, N'Zahlbar bis zum {NettoDatum} ohne Abzug.'),
    (4, N'10 Tage 2 % Skonto, 30 Tage netto', 30,   2.00, 10,   NULL, NULL, N'Zahlbar bis zum {SkontoDatum} abzüglich {SkontoProzent} % Skonto ({BetragMitSkonto} {Waehrung}) oder bis zum {NettoDatum} ohne Abzug.'),
    (5, N'8 Tage 3 % Skonto, 14 Tage 2 %, 30 Tage netto', 30, 3.00, 8, 2.00, 14, N'Zahlbar bis zum {SkontoDatum} abzüglich {SkontoProzent} % Skonto ({BetragMitSkonto} {Waehrung}) oder bis zum {NettoDatum} ohne Abzug.'),
    (6, N'Vorkasse',                          0,    NULL, NULL, NULL, NULL, N'Zahlbar im Voraus; die Lieferung erfolgt nach Zahlungseingang.'),
    (7, N'Barzahlung',                        0,    NULL, NULL, NULL, NULL, N'Betrag bar erhalten.')
) AS v ([Nr], [Bezeichnung], [NettoTage], [Skonto1Proz], [Skonto1Tage], [Skonto2Proz], [Skonto2Tage], [Text])
WHERE NOT EXISTS (SELECT 1 FROM [dbo].[Zahlungskondition] z WHERE z.[Nr] = v.[Nr]);
GO

-- Währungen; EUR ist die Euro-Zeile (IstEuro), die Kurse pflegt der Anwender
INSERT INTO [dbo].[Waehrung] ([Nr], [Bezeichnung], [Kurz], [Kurs], [Nachkommastellen], [FibuNr], [IstEuro])
SELECT v.[Nr], v.[Bezeichnung], v.[Kurz], v.[Kurs], v.[Nachkommastellen], v.[FibuNr], v.[IstEuro]
FROM (VALUES
    (1, N'Euro',                  N'EUR', 1.00000, 2, NULL, 1),
    (2, N'US-Dollar',             N'USD', NULL,    2, NULL, 0),
    (3, N'Schweizer Franken',     N'CHF', NULL,    2, NULL, 0),
    (4, N'Britisches Pfund',      N'GBP', NULL,    2, NULL, 0),
    (5, N'Polnischer Zloty',      N'PLN', NULL,    2, NULL, 0),
    (6, N'Tschechische Krone',    N'CZK', NULL,    2, NULL, 0),
    (7, N'Dänische Krone',        N'DKK', NULL,    2, NULL, 0)
) AS v ([Nr], [Bezeichnung], [Kurz], [Kurs], [Nachkommastellen], [FibuNr], [IstEuro])
WHERE NOT EXISTS (SELECT 1 FROM [dbo].[Waehrung] w WHERE w.[Nr] = v.[Nr]);
GO

-- Lieferbedingungen (1 bis 6 wie in der Migration Lieferbedingungen)
INSERT INTO [dbo].[Lieferbedingung] ([Nr], [Bezeichnung])
SELECT v.[Nr], v.[Bezeichnung]
FROM (VALUES
    (1, N'frei Baustelle'),
    (2, N'frei Haus'),
    (3, N'ab Werk'),
    (4, N'ab Lager'),
    (5, N'unfrei'),
    (6, N'Abholung durch Kunden')
) AS v ([Nr], [Bezeichnung])
WHERE NOT EXISTS (SELECT 1 FROM [dbo].[Lieferbedingung] l WHERE l.[Nr] = v.[Nr]);
GO

-- Mengeneinheiten mit UN/ECE-Code (Recommendation 20) für die E-Rechnung
INSERT INTO [dbo].[Mengeneinheit] ([Nr], [Bezeichnung], [Kurzname], [UneceCode])
SELECT v.[Nr], v.[Bezeichnung], v.[Kurzname], v.[UneceCode]
FROM (VALUES
    (1,  N'Stück',        N'Stk',   N'H87'),
    (2,  N'Einheit',      N'Einh.', N'C62'),
    (3,  N'Pauschal',     N'psch.', N'LS'),
    (4,  N'Stunde',       N'Std.',  N'HUR'),
    (5,  N'Tag',          N'Tag',   N'DAY'),
    (6,  N'Kilogramm',    N'kg',    N'KGM'),
    (7,  N'Tonne',        N't',     N'TNE'),
    (8,  N'Meter',        N'm',     N'MTR'),
    (9,  N'Quadratmeter', N'm²',    N'MTK'),
    (10, N'Kubikmeter',   N'm³',    N'MTQ'),
    (11, N'Liter',        N'l',     N'LTR'),
    (12, N'Paar',         N'Paar',  N'PR'),
    (13, N'Satz',         N'Satz',  N'SET'),
    (14, N'Packung',      N'Pck.',  N'PK')
) AS v ([Nr], [Bezeichnung], [Kurzname], [UneceCode])
WHERE NOT EXISTS (SELECT 1 FROM [dbo].[Mengeneinheit] m WHERE m.[Nr] = v.[Nr]);
GO

-- Steuerschlüssel (Umsatzsteuer Deutschland); Konten trägt der Anwender für seinen Kontenrahmen ein
INSERT INTO [dbo].[Steuerschluessel] ([Nr], [Steuersatz], [Bezeichnung], [Berechnung], [SteuerKonto], [SkontoKonto], [Erwerbsteuer], [ErwerbsteuerKonto], [ErloesKonto], [ZwischenKonto])
SELECT v.[Nr], v.[Steuersatz], v.[Bezeichnung], NULL, NULL, NULL, 0, NULL, NULL, NULL
FROM (VALUES
    (1, 19.00, N'Umsatzsteuer 19 %'),
    (2, 7.00,  N'Umsatzsteuer 7 %'),
    (3, 0.00,  N'steuerfrei 0 %')
) AS v ([Nr], [Steuersatz], [Bezeichnung])
WHERE NOT EXISTS (SELECT 1 FROM [dbo].[Steuerschluessel] s WHERE s.[Nr] = v.[Nr]);
GO

-- Banken (Bankleitzahl und BIC, nach Land und BLZ für die Suche zur IBAN)
INSERT INTO [dbo].[Banken] ([Nr], [Name], [Plz], [Ort], [Land], [Bic], [Blz])
SELECT v.[Nr], v.[Name], v.[Plz], v.[Ort], v.[Land], v.[Bic], v.[Blz]
FROM (VALUES
    (1,  N'Commerzbank',                       NULL, N'Frankfurt am Main', 'DE', N'COBADEFFXXX', N'50040000'),
    (2,  N'Commerzbank',                       NULL, N'Köln',              'DE', N'COBADEFFXXX', N'37040044'),
    (3,  N'Deutsche Bank',                     NULL, N'Frankfurt am Main', 'DE', N'DEUTDEFFXXX', N'50070010'),
    (4,  N'ING-DiBa',                          NULL, N'Frankfurt am Main', 'DE', N'INGDDEFFXXX', N'50010517'),
    (5,  N'Deutsche Kreditbank',               NULL, N'Berlin',            'DE', N'BYLADEM1001', N'12030000'),
    (6,  N'Berliner Sparkasse',                NULL, N'Berlin',            'DE', N'BELADEBEXXX', N'10050000'),
    (7,  N'Hamburger Sparkasse',               NULL, N'Hamburg',           'DE', N'HASPDEHHXXX', N'20050550'),
    (8,  N'Stadtsparkasse München',            NULL, N'München',           'DE', N'SSKMDEMMXXX', N'70150000'),
    (9,  N'Sparkasse KölnBonn',                NULL, N'Köln',              'DE', N'COLSDE33XXX', N'37050198'),
    (10, N'Kreissparkasse Köln',               NULL, N'Köln',              'DE', N'COKSDE33XXX', N'37050299'),
    (11, N'GLS Gemeinschaftsbank',             NULL, N'Bochum',            'DE', N'GENODEM1GLS', N'43060967')
) AS v ([Nr], [Name], [Plz], [Ort], [Land], [Bic], [Blz])
WHERE NOT EXISTS (SELECT 1 FROM [dbo].[Banken] b WHERE b.[Nr] = v.[Nr]);
GO
