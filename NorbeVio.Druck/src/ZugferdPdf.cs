/*
 * Embeds an XML invoice in a PdfSharp document and writes the file with PDF/A metadata. Einbetten
 * stores the XML as an embedded file stream and registers it in the catalog under
 * /Names/EmbeddedFiles and /AF. If the Windows sRGB profile is present, it also adds an output
 * intent. Speichern then saves the document to memory, builds an XMP packet from doc.Info and
 * appends it with ObjektNachtragen as an incremental update. Call Einbetten first, because the
 * title and dates it sets end up in the XMP. Speichern throws unless the catalog already
 * references a /Metadata object.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;

namespace NorbeVio.Druck;

/// <summary>Der PDF-Träger für Factur-X / ZUGFeRD: einbetten, nachtragen, wirklich als PDF/A speichern.</summary>
public static class ZugferdPdf
{
    /// <summary>Hängt das XML an die PDF – im Katalog als /Names/EmbeddedFiles und /AF, damit Mustang/veraPDF es finden.</summary>
    public static void Einbetten(PdfDocument doc, byte[] xml, string dateiname, string titel)
    {
        // Raises the version to at least 17 but never lowers it; PdfSharp counts PDF versions as
        // integers, so 17 means 1.7.
        doc.Version = Math.Max(doc.Version, 17);
        // Eine Zeit: Datei-Dictionary, Stream-Parameter und Dateispezifikation teilen dasselbe Datum.
        DateTime jetzt = DateTime.Now;
        // Xmp later reads these Info values back, so the title becomes dc:title and both dates
        // become the XMP create and modify dates.
        doc.Info.Title = titel;
        doc.Info.CreationDate = jetzt;
        doc.Info.ModificationDate = jetzt;

        PdfCatalog katalog = doc.Internals.Catalog;

        // Builds the embedded file stream. /text/xml is the MIME type written as a PDF name, and
        // /Size is the byte count of the XML, not a character count.
        var eingebettet = new PdfDictionary(doc);
        eingebettet.Elements.SetName("/Type", "/EmbeddedFile");
        eingebettet.Elements["/Subtype"] = new PdfName("/text/xml");
        var parameter = new PdfDictionary(doc);
        parameter.Elements["/ModDate"] = new PdfDate(jetzt);
        parameter.Elements["/Size"] = new PdfInteger(xml.Length);
        eingebettet.Elements["/Params"] = parameter;
        eingebettet.CreateStream(xml);
        // The dictionary must be registered as an indirect object before the references to it
        // below are taken.
        doc.Internals.AddObject(eingebettet);

        // /F and /UF carry the same name, and both entries in /EF point to the same stream.
        var filespezifikation = new PdfDictionary(doc);
        filespezifikation.Elements.SetName("/Type", "/Filespec");
        filespezifikation.Elements["/F"] = new PdfString(dateiname);
        filespezifikation.Elements["/UF"] = new PdfString(dateiname);
        filespezifikation.Elements["/Desc"] = new PdfString("Rechnungsdaten (ZUGFeRD/Factur-X)");
        filespezifikation.Elements.SetName("/AFRelationship", "/Alternative");
        var ef = new PdfDictionary(doc);
        ef.Elements["/F"] = eingebettet.Reference;
        ef.Elements["/UF"] = eingebettet.Reference;
        filespezifikation.Elements["/EF"] = ef;
        doc.Internals.AddObject(filespezifikation);

        // Builds a flat name tree with a single pair: the file name followed by the file
        // specification reference.
        var namensbaum = new PdfDictionary(doc);
        namensbaum.Elements["/Names"] = new PdfArray(doc, new PdfString(dateiname), filespezifikation.Reference);
        // Keeps an existing /Names dictionary, but its /EmbeddedFiles entry is replaced, so only
        // this file is listed afterwards.
        var namenskatalog = katalog.Elements.GetDictionary("/Names") ?? new PdfDictionary(doc);
        namenskatalog.Elements["/EmbeddedFiles"] = namensbaum;
        katalog.Elements["/Names"] = namenskatalog;
        // /AF is overwritten with a one-element array as well.
        katalog.Elements["/AF"] = new PdfArray(doc, filespezifikation.Reference);

        // PDF/A braucht ein Ausgabeprofil. Ohne die DeviceRGB-Ausnahme verlangt veraPDF ein OutputIntent.
        // Wir benutzen das mit Windows mitgelieferte sRGB-ICC-Profil, sofern es vorhanden ist.
        string profil = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System),
                                     "spool", "drivers", "color", "sRGB Color Space Profile.icm");
        // If the profile file is missing, no output intent is written at all, and the method gives
        // no sign of it.
        if (File.Exists(profil))
        {
            var stream = new PdfDictionary(doc);
            // /N 3 tells readers the ICC profile describes three colour components, as RGB has.
            stream.Elements["/N"] = new PdfInteger(3);
            stream.CreateStream(File.ReadAllBytes(profil));
            doc.Internals.AddObject(stream);
            var intent = new PdfDictionary(doc);
            intent.Elements.SetName("/Type", "/OutputIntent");
            intent.Elements.SetName("/S", "/GTS_PDFA1");
            intent.Elements["/OutputConditionIdentifier"] = new PdfString("sRGB IEC61966-2.1");
            intent.Elements["/Info"] = new PdfString("sRGB IEC61966-2.1");
            intent.Elements["/DestOutputProfile"] = stream.Reference;
            // The intent dictionary is placed inline in the array rather than added as an indirect
            // object. Any earlier /OutputIntents entry is replaced.
            katalog.Elements["/OutputIntents"] = new PdfArray(doc, intent);
        }
    }

    /// <summary>
    /// PDF/A-Metadaten nachtragen. Das PDF wird einmal normal gespeichert und der richtige Metadaten-Strom
    /// (/Subtype /XML mit PDF/A- und Factur-X-Angaben) danach per inkrementellem Update unter derselben
    /// Objektnummer angehängt (neue xref-Section mit /Prev).
    /// </summary>
    public static void Speichern(PdfDocument doc, string datei, string dateiname, string stufe)
    {
        using var ms = new MemoryStream();
        // Passing false keeps the memory stream open so that ToArray can still read the saved
        // bytes.
        doc.Save(ms, false);
        byte[] pdf = ms.ToArray();

        // The reference is read after saving so that its object number and generation match the
        // bytes just written.
        PdfReference alt = doc.Internals.Catalog.Elements.GetReference("/Metadata")
            ?? throw new InvalidOperationException("PDF ohne Metadaten-Objekt.");

        string xmp = Xmp(doc.Info, dateiname, stufe);
        byte[] xmpBytes = Encoding.UTF8.GetBytes(xmp);
        // Reusing the same number and generation means readers that follow the newest xref section
        // see the new metadata. /Length must be the UTF-8 byte count, because the leading BOM
        // character alone takes three bytes.
        byte[] neu = ObjektNachtragen(pdf, alt.ObjectNumber, alt.GenerationNumber,
            $"<< /Type /Metadata /Subtype /XML /Length {xmpBytes.Length} >>", xmpBytes);
        // Overwrites any existing file at the target path.
        File.WriteAllBytes(datei, neu);
    }

    /// <summary>Hängt ein Objekt per inkrementellem Update an; der bisherige Trailer wird mit /Prev übernommen.</summary>
    public static byte[] ObjektNachtragen(byte[] pdf, int nummer, int generation, string dictionary, byte[] inhalt)
    {
        // Latin1 maps each byte to exactly one character, so string indices equal byte offsets in
        // the PDF.
        string text = Encoding.Latin1.GetString(pdf);
        int trailer = text.LastIndexOf("trailer", StringComparison.Ordinal);
        int alterXref = text.LastIndexOf("startxref", StringComparison.Ordinal);
        // Uses the last trailer and the last startxref. A file without a classic trailer keyword,
        // or with startxref before it, is rejected.
        if (trailer < 0 || alterXref < trailer) throw new InvalidOperationException("PDF-Trailer nicht gefunden.");

        // 7 and 9 are the lengths of "trailer" and "startxref", so the slice is just the old
        // trailer dictionary.
        string trailerInhalt = text[(trailer + 7)..alterXref].Trim();
        // The first line after startxref holds the byte offset of the previous xref section, which
        // becomes /Prev.
        int prevOffset = int.Parse(text[(alterXref + 9)..].Trim().Split('\n', '\r')[0].Trim(), CultureInfo.InvariantCulture);
        // Removes any old /Prev, then strips both opening angle brackets and prepends the new one.
        // For example, "<< /Size 12 /Root 1 0 R >>" with offset 1234 becomes "<< /Prev 1234 /Size
        // 12 /Root 1 0 R >>".
        trailerInhalt = Regex.Replace(trailerInhalt, @"/Prev\s+\d+", "");
        trailerInhalt = "<< /Prev " + prevOffset + " " + trailerInhalt.TrimStart('<').TrimStart();

        using var ziel = new MemoryStream();
        void Schreibe(string s) => ziel.Write(Encoding.Latin1.GetBytes(s));
        ziel.Write(pdf);
        Schreibe("\n");
        // The newline is written first, so the recorded offset points exactly at the "obj" header
        // line.
        long objektOffset = ziel.Position;
        Schreibe(nummer + " " + generation + " obj\n" + dictionary + "\nstream\n");
        ziel.Write(inhalt);
        Schreibe("\nendstream\nendobj\n");
        long xrefOffset = ziel.Position;
        // Writes one xref subsection with one entry: a 10-digit offset, a 5-digit generation, "n"
        // and CRLF, which makes the fixed 20-byte entry. Offset 5432 with generation 0 gives
        // "0000005432 00000 n\r\n".
        Schreibe("xref\n" + nummer + " 1\n" + objektOffset.ToString("D10") + " " + generation.ToString("D5") + " n\r\n");
        // The copied /Size still covers the object because its number is reused; startxref now
        // points to the new xref section.
        Schreibe("trailer\n" + trailerInhalt + "\nstartxref\n" + xrefOffset + "\n%%EOF\n");
        return ziel.ToArray();
    }

    private static string Xmp(PdfDocumentInformation info, string dateiname, string stufe)
    {
        static string Datum(DateTime d)
        {
            // UTC values are converted to local time, and every other kind is treated as local, so
            // the "zzz" suffix adds the local offset such as "+01:00".
            DateTime ort = d.Kind == DateTimeKind.Utc ? d.ToLocalTime() : d;
            return ort.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture)
                 + ort.ToString("zzz", CultureInfo.InvariantCulture);
        }
        string titel = info.Title, autor = info.Author, betreff = info.Subject, stichworte = info.Keywords;
        string erzeuger = info.Producer, werkzeug = info.Creator;
        string erstellt = Datum(info.CreationDate);
        // A default modification date falls back to the creation date, so ModifyDate and
        // MetadataDate are never the minimum DateTime.
        string geaendert = Datum(info.ModificationDate == default ? info.CreationDate : info.ModificationDate);
        // Optional properties are left out entirely when the Info value is null or empty, rather
        // than written as empty elements.
        string dcCreator = string.IsNullOrEmpty(autor) ? "" : "<dc:creator><rdf:Seq><rdf:li>" + XmlMaskieren(autor) + "</rdf:li></rdf:Seq></dc:creator>";
        string dcSubject = string.IsNullOrEmpty(betreff) ? "" : "<dc:description><rdf:Alt><rdf:li xml:lang=\"x-default\">" + XmlMaskieren(betreff) + "</rdf:li></rdf:Alt></dc:description>";
        string pdfKeywords = string.IsNullOrEmpty(stichworte) ? "" : "<pdf:Keywords>" + XmlMaskieren(stichworte) + "</pdf:Keywords>";
        string xmpCreator = string.IsNullOrEmpty(werkzeug) ? "" : "<xmp:CreatorTool>" + XmlMaskieren(werkzeug) + "</xmp:CreatorTool>";

        // The packet declares PDF/A part 3, conformance B, and the fx properties. Because fx is
        // not a standard XMP schema, the extension block declares each of its four properties.
        return "<?xpacket begin=\"" + '\uFEFF' + "\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>\n"
            + "<x:xmpmeta xmlns:x=\"adobe:ns:meta/\">\n"
            + " <rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">\n"
            + "  <rdf:Description rdf:about=\"\" xmlns:pdfaid=\"http://www.aiim.org/pdfa/ns/id/\">\n"
            + "   <pdfaid:part>3</pdfaid:part>\n"
            + "   <pdfaid:conformance>B</pdfaid:conformance>\n"
            + "  </rdf:Description>\n"
            + "  <rdf:Description rdf:about=\"\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\">\n"
            + "   <dc:title><rdf:Alt><rdf:li xml:lang=\"x-default\">" + XmlMaskieren(titel) + "</rdf:li></rdf:Alt></dc:title>\n"
            + "   " + dcCreator + dcSubject + "\n"
            + "  </rdf:Description>\n"
            + "  <rdf:Description rdf:about=\"\" xmlns:pdf=\"http://ns.adobe.com/pdf/1.3/\">\n"
            + "   <pdf:Producer>" + XmlMaskieren(erzeuger) + "</pdf:Producer>" + pdfKeywords + "\n"
            + "  </rdf:Description>\n"
            + "  <rdf:Description rdf:about=\"\" xmlns:xmp=\"http://ns.adobe.com/xap/1.0/\">\n"
            + "   " + xmpCreator + "\n"
            + "   <xmp:CreateDate>" + erstellt + "</xmp:CreateDate>\n"
            + "   <xmp:ModifyDate>" + geaendert + "</xmp:ModifyDate>\n"
            + "   <xmp:MetadataDate>" + geaendert + "</xmp:MetadataDate>\n"
            + "  </rdf:Description>\n"
            + "  <rdf:Description rdf:about=\"\" xmlns:fx=\"urn:factur-x:pdfa:CrossIndustryDocument:invoice:1p0#\">\n"
            + "   <fx:DocumentType>INVOICE</fx:DocumentType>\n"
            + "   <fx:DocumentFileName>" + XmlMaskieren(dateiname) + "</fx:DocumentFileName>\n"
            + "   <fx:Version>1.0</fx:Version>\n"
            + "   <fx:ConformanceLevel>" + XmlMaskieren(stufe) + "</fx:ConformanceLevel>\n"
            + "  </rdf:Description>\n"
            + "  <rdf:Description rdf:about=\"\" xmlns:pdfaExtension=\"http://www.aiim.org/pdfa/ns/extension/\"\n"
            + "      xmlns:pdfaSchema=\"http://www.aiim.org/pdfa/ns/schema#\" xmlns:pdfaProperty=\"http://www.aiim.org/pdfa/ns/property#\">\n"
            + "   <pdfaExtension:schemas>\n"
            + "    <rdf:Bag>\n"
            + "     <rdf:li rdf:parseType=\"Resource\">\n"
            + "      <pdfaSchema:schema>Factur-X PDFA Extension Schema</pdfaSchema:schema>\n"
            + "      <pdfaSchema:namespaceURI>urn:factur-x:pdfa:CrossIndustryDocument:invoice:1p0#</pdfaSchema:namespaceURI>\n"
            + "      <pdfaSchema:prefix>fx</pdfaSchema:prefix>\n"
            + "      <pdfaSchema:property>\n"
            + "       <rdf:Seq>\n"
            + "        <rdf:li rdf:parseType=\"Resource\"><pdfaProperty:name>DocumentFileName</pdfaProperty:name><pdfaProperty:valueType>Text</pdfaProperty:valueType><pdfaProperty:category>external</pdfaProperty:category><pdfaProperty:description>Name of the embedded XML invoice file</pdfaProperty:description></rdf:li>\n"
            + "        <rdf:li rdf:parseType=\"Resource\"><pdfaProperty:name>DocumentType</pdfaProperty:name><pdfaProperty:valueType>Text</pdfaProperty:valueType><pdfaProperty:category>external</pdfaProperty:category><pdfaProperty:description>INVOICE</pdfaProperty:description></rdf:li>\n"
            + "        <rdf:li rdf:parseType=\"Resource\"><pdfaProperty:name>Version</pdfaProperty:name><pdfaProperty:valueType>Text</pdfaProperty:valueType><pdfaProperty:category>external</pdfaProperty:category><pdfaProperty:description>Version of the Factur-X XML schema</pdfaProperty:description></rdf:li>\n"
            + "        <rdf:li rdf:parseType=\"Resource\"><pdfaProperty:name>ConformanceLevel</pdfaProperty:name><pdfaProperty:valueType>Text</pdfaProperty:valueType><pdfaProperty:category>external</pdfaProperty:category><pdfaProperty:description>Conformance level of the embedded XML invoice</pdfaProperty:description></rdf:li>\n"
            + "       </rdf:Seq>\n"
            + "      </pdfaSchema:property>\n"
            + "     </rdf:li>\n"
            + "    </rdf:Bag>\n"
            + "   </pdfaExtension:schemas>\n"
            + "  </rdf:Description>\n"
            + " </rdf:RDF>\n"
            + "</x:xmpmeta>\n"
            + "<?xpacket end=\"w\"?>";
    }

    /// <summary>
    /// Escapes the XML special characters. A null input yields an empty string, so missing Info
    /// values still produce well-formed elements.
    /// </summary>
    internal static string XmlMaskieren(string s) => System.Security.SecurityElement.Escape(s ?? "") ?? "";
}
