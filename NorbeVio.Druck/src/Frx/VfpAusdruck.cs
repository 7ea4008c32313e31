/*
 * Evaluates expression strings from .frx report definitions against an IVfpUmgebung that supplies
 * variables, fields and SEEK. Auswerten first splits the text into tokens with Zerlegen, then
 * Parser turns them by recursive descent into nested closures, ordered from OR at the bottom
 * through AND, NOT, comparison, sum, product and power down to literals, names and function calls.
 * The finished delegate is cached per expression string, so later calls only run the closures.
 * Values travel as object (decimal, string, bool, DateTime or null), and Zahl, Text, Wahr and Leer
 * convert between them with lenient defaults rather than errors.
 */
using System.Collections.Concurrent;
using System.Globalization;

namespace NorbeVio.Druck.Frx;

/// <summary>
/// Auswerter für VFP-Ausdrücke aus dem .frx: Vergleiche, Logik, Text, Datum und Zahl, dazu die häufigen Funktionen.
/// </summary>
public static class VfpAusdruck
{
    /// <summary>
    /// Token kinds. Feld is an alias.field pair, Wahr and Falsch are the .T./.F. literals, Op holds
    /// normalized operator text, Auf and Zu are parentheses, and Ende is a sentinel that lets the
    /// parser read the current token without a bounds check.
    /// </summary>
    private enum TokenArt
    {
        Zahl,
        Text,
        Name,
        Feld,
        Wahr,
        Falsch,
        Op,
        Auf,
        Zu,
        Komma,
        Ende
    }

    /// <summary>
    /// For Zahl tokens Wert holds the parsed decimal, and for Text tokens it holds the literal
    /// without its delimiters. In both cases Text is "", which is why error messages print Text and
    /// Wert together.
    /// </summary>
    private readonly record struct Token(TokenArt Art, string Text, object? Wert = null);

    /// <summary>
    /// Der übersetzte Ablauf je Ausdruck, damit die Zerlegung nur einmal je Ausdruck läuft.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Func<IVfpUmgebung, object?>> Cache = new();

    // -------------------------------------------------------------------- Schnittstelle

    public static object? Auswerten(string ausdruck, IVfpUmgebung u)
        => Cache.GetOrAdd(ausdruck, static a => new Parser(a).Ganz())(u);

    /// <summary>
    /// An empty or whitespace expression counts as true. Otherwise only a boxed bool true passes,
    /// so a nonzero number fails here even though Wahr would accept it.
    /// </summary>
    public static bool Bedingung(string ausdruck, IVfpUmgebung u)
        => string.IsNullOrWhiteSpace(ausdruck) || Auswerten(ausdruck, u) is true;

    /// <summary>
    /// Only bool and decimal can be true; strings, dates, null and int always give false.
    /// </summary>
    internal static bool Wahr(object? w)
        => w is bool b ? b : w is decimal z && z != 0;

    /// <summary>
    /// Strings are trimmed and commas become dots before invariant parsing, so "1,5" gives 1.5.
    /// Text that still fails to parse, null, dates and unknown types give 0.
    /// </summary>
    internal static decimal Zahl(object? w) => w switch
    {
        decimal d => d,
        int i => i,
        double g => (decimal)g,
        bool b => b ? 1 : 0,
        string s => decimal.TryParse(s.Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal v) ? v : 0,
        _ => 0
    };

    /// <summary>
    /// Non-text values are formatted through VfpFormat.Transform without a picture.
    /// </summary>
    internal static string Text(object? w)
        => w is null ? ""
        : w is string s ? s
        : VfpFormat.Transform(w, null);

    /// <summary>
    /// Blank text, 0, false, default(DateTime) and null count as empty; any other type, such as int
    /// or double, never does.
    /// </summary>
    internal static bool Leer(object? w)
        => w switch
        {
            null => true,
            string s => s.Trim().Length == 0,
            decimal d => d == 0,
            bool b => !b,
            DateTime d => d == default,
            _ => false
        };

    // -------------------------------------------------------------------- Hilfen

    /// <remarks>
    /// + mit Text ist Verkettung, + mit Datum verschiebt die Tage, sonst Zahlen.
    /// </remarks>
    private static object Plus(object a, object b)
        => (a, b) switch
        {
            (string x, _) => x + Text(b),
            (_, string y) when a == null => y,
            (DateTime d, _) => d.AddDays((double)Zahl(b)),
            _ => Zahl(a) + Zahl(b)
        };

    /// <summary>
    /// Text minus value appends the right side to the left with the left's trailing blanks moved to
    /// the end, so "ab  " - "c" gives "abc  ".
    /// </summary>
    private static object Minus(object a, object b)
    {
        if (a is string s)
            return s.TrimEnd() + Text(b) + new string(' ', s.Length - s.TrimEnd().Length);
        if (a is DateTime d1)
        {
            // Date minus date gives the day difference as a decimal, which can be fractional. Date
            // minus anything else shifts the date back by Zahl(b) days.
            if (b is DateTime d2)
                return (decimal)(d1 - d2).TotalDays;
            return d1.AddDays(-(double)Zahl(b));
        }
        return Zahl(a) - Zahl(b);
    }

    /// <summary>
    /// The result is a boxed bool, so callers test it with "is true". "$" asks whether the text of
    /// a occurs in the text of b, case-sensitively.
    /// </summary>
    internal static object Vergleichen(string op, object? a, object? b)
    {
        if (op == "$")
            return Text(b).Contains(Text(a), StringComparison.Ordinal);

        // c takes the sign of the comparison. The branch is picked by operand types in this order:
        // either side text, both dates, either side bool, otherwise numbers. A date paired with a
        // number therefore compares through Zahl, which turns the date into 0.
        int c;
        if (a is string || b is string)
        {
            var x = Text(a); var y = Text(b);
            if (op == "=" || op == "<>" || op == "!=" || op == "#")
            {
                // "=" uses prefix equality, where an empty right side or a right side that the
                // left starts with counts as equal. "Meier" = "Mei" is true, but "Mei" = "Meier"
                // is false. "==" skips this and needs a full match after trailing blanks are
                // trimmed.
                bool gleich = y.Length == 0 || x.StartsWith(y, StringComparison.Ordinal) || x.TrimEnd() == y.TrimEnd();
                return op == "=" ? gleich : !gleich;
            }
            // Ordering ignores trailing blanks and compares ordinally, so case and code-point
            // order decide.
            c = string.CompareOrdinal(x.TrimEnd(), y.TrimEnd());
        }
        else if (a is DateTime d1 && b is DateTime d2)
            c = d1.CompareTo(d2);
        else if (a is bool || b is bool)
            c = Wahr(a).CompareTo(Wahr(b));
        else
            c = Zahl(a).CompareTo(Zahl(b));

        // "$" and the string equality forms have already returned, so for text only "==" and the
        // orderings reach this switch. Any operator outside the list throws.
        return op switch
        {
            "==" or "=" => c == 0,
            "<>" or "!=" or "#" => c != 0,
            "<" => c < 0,
            ">" => c > 0,
            "<=" => c <= 0,
            ">=" => c >= 0,
            _ => throw new VfpFehler("Operator " + op)
        };
    }

    // -------------------------------------------------------------------- Zerlegung

    private static List<Token> Zerlegen(string s)
    {
        var liste = new List<Token>();
        int i = 0;
        while (i < s.Length)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            // A quote, an apostrophe or [ opens a literal that has no escape. After a name or
            // field, [ is not treated as a literal delimiter.
            if (c == '"' || c == '\'' || (c == '[' && !(liste.Count > 0 && liste[^1].Art is TokenArt.Feld or TokenArt.Name))) // [ … ] ist in VFP ganz normal Textbegrenzer
            {
                char ende = c == '[' ? ']' : c;
                int e = s.IndexOf(ende, i + 1);
                // A literal with no closing delimiter runs to the end of the input; i then passes
                // s.Length and the loop ends.
                if (e < 0) e = s.Length;
                liste.Add(new Token(TokenArt.Text, "", s[(i + 1)..Math.Min(e, s.Length)]));
                i = e + 1;
                continue;
            }
            // A dot followed by a letter is tried as a dotted keyword up to the next dot. Only T,
            // Y, F, N, AND, OR and NOT are accepted, and anything else falls through to the later
            // checks.
            if (c == '.' && i + 1 < s.Length && char.IsLetter(s[i + 1]))
            {
                int p = s.IndexOf('.', i + 1);
                if (p > i)
                {
                    var wort = s[(i + 1)..p].ToUpperInvariant();
                    switch (wort)
                    {
                        case "T" or "Y":
                            liste.Add(new Token(TokenArt.Wahr, wort)); i = p + 1; continue;
                        case "F" or "N":
                            liste.Add(new Token(TokenArt.Falsch, wort)); i = p + 1; continue;
                        case "AND" or "OR" or "NOT":
                            liste.Add(new Token(TokenArt.Op, wort)); i = p + 1; continue;
                    }
                }
            }
            // A dot belongs to a number only when a digit follows it, so ".5" and "1.25" are
            // single tokens. There is no sign or exponent: a minus is tokenized as an operator and
            // applied by Vorzeichen.
            if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
            {
                int e = i;
                while (e < s.Length && (char.IsDigit(s[e]) || (s[e] == '.' && e + 1 < s.Length && char.IsDigit(s[e + 1]))))
                    e++;
                liste.Add(new Token(TokenArt.Zahl, "", decimal.Parse(s[i..e], CultureInfo.InvariantCulture)));
                i = e; continue;
            }
            if (char.IsLetter(c) || c == '_')
            {
                int e = i;
                while (e < s.Length && (char.IsLetterOrDigit(s[e]) || s[e] == '_')) e++;
                string name = s[i..e];
                // name.word becomes one Feld token, for example "kunde.name". A dot that begins a
                // logical keyword is skipped, so "a.AND.b" yields Name a, Op AND, Name b.
                if (e + 1 < s.Length && s[e] == '.' && (char.IsLetter(s[e + 1]) || s[e + 1] == '_') && !LogischerPunkt(s, e))
                {
                    int f = e + 1;
                    while (f < s.Length && (char.IsLetterOrDigit(s[f]) || s[f] == '_')) f++;
                    liste.Add(new Token(TokenArt.Feld, name + "." + s[(e + 1)..f]));
                    i = f; continue;
                }
                string w = name.ToUpperInvariant();
                // Bare AND, OR and NOT in any case become operators, so these words can never be
                // read as names.
                liste.Add(w is "AND" or "OR" or "NOT" ? new Token(TokenArt.Op, w) : new Token(TokenArt.Name, name));
                i = e; continue;
            }
            if (c == '(') { liste.Add(new Token(TokenArt.Auf, "(")); i++; continue; }
            if (c == ')') { liste.Add(new Token(TokenArt.Zu, ")")); i++; continue; }
            if (c == ',') { liste.Add(new Token(TokenArt.Komma, ",")); i++; continue; }

            // Two-character operators are checked before single ones so that "<=" is not split
            // into "<" and "=". "**" is stored as "^" so that Potenz sees a single spelling.
            string zwei = i + 1 < s.Length ? s.Substring(i, 2) : "";
            if (zwei is "==" or "<>" or "!=" or "<=" or ">=" or "**")
            {
                liste.Add(new Token(TokenArt.Op, zwei == "**" ? "^" : zwei));
                i += 2; continue;
            }
            if ("+-*/%^=<>#$!".Contains(c))
            {
                // "!" becomes NOT here, while "!=" has already been consumed above. A single "="
                // stays distinct from "==" because Vergleichen treats them differently.
                liste.Add(new Token(TokenArt.Op, c == '!' ? "NOT" : c.ToString()));
                i++; continue;
            }
            throw new VfpFehler($"Unbekanntes Zeichen „{c}“");
        }
        // The closing Ende token is always appended, even for empty input, and Ganz relies on it.
        liste.Add(new Token(TokenArt.Ende, ""));
        return liste;
    }

    /// <summary>
    /// punkt is the index of the dot. The text after it is compared case-insensitively with each
    /// dotted keyword, including its closing dot.
    /// </summary>
    private static bool LogischerPunkt(string s, int punkt)
    {
        foreach (var lw in new[] { "and.", "or.", "not.", "t.", "f." })
            if (string.Compare(s, punkt + 1, lw, 0, lw.Length, StringComparison.OrdinalIgnoreCase) == 0)
                return true;
        return false;
    }

    // -------------------------------------------------------------------- Parser

    private sealed class Parser
    {
        private readonly List<Token> _t;
        /// <summary>
        /// _i is the read position in _t. It only moves forward, and each Parser instance
        /// translates a single expression.
        /// </summary>
        private int _i;
        private readonly string _quelle;

        public Parser(string quelle)
        {
            _quelle = quelle;
            // Tokenizing in the constructor means character errors surface inside the cache
            // factory, and nothing is cached for that expression.
            _t = Zerlegen(quelle);
        }

        private Token Jetzt => _t[_i];
        private bool IstOp(params string[] ops) => Jetzt.Art == TokenArt.Op && ops.Contains(Jetzt.Text);

        public Func<IVfpUmgebung, object?> Ganz()
        {
            // An empty expression evaluates to "". Tokens left over after a complete expression,
            // as in "1 2", throw.
            if (Jetzt.Art == TokenArt.Ende) return _ => "";
            var f = Oder();
            if (Jetzt.Art != TokenArt.Ende) throw new VfpFehler($"Unerwartetes „{Jetzt.Text}{Jetzt.Wert}“ in {_quelle}");
            return f;
        }

        /// <summary>
        /// OR has the lowest precedence and is left-associative. || skips the right side once the
        /// left is true, so lookup errors there do not occur.
        /// </summary>
        private Func<IVfpUmgebung, object?> Oder()
        {
            var links = Und();
            while (IstOp("OR"))
            {
                _i++;
                var a = links; var b = Und();
                links = u => Wahr(a(u)) || Wahr(b(u));
            }
            return links;
        }

        /// <summary>
        /// AND works the same way one level higher, and &amp;&amp; skips the right side once the
        /// left is false.
        /// </summary>
        private Func<IVfpUmgebung, object?> Und()
        {
            var links = Nicht();
            while (IstOp("AND"))
            {
                _i++;
                var a = links; var b = Nicht();
                links = u => Wahr(a(u)) && Wahr(b(u));
            }
            return links;
        }

        /// <summary>
        /// NOT is recursive, so NOT NOT x works. It binds looser than comparisons, so "NOT a = b"
        /// means NOT (a = b).
        /// </summary>
        private Func<IVfpUmgebung, object?> Nicht()
        {
            if (IstOp("NOT"))
            {
                _i++;
                var a = Nicht();
                return u => !Wahr(a(u));
            }
            return Vergleich();
        }

        /// <summary>
        /// Comparisons chain to the left. In "1 &lt; 2 &lt; 3" the bool true is compared with 3,
        /// both sides become true through Wahr, c is 0, and the result is false.
        /// </summary>
        private Func<IVfpUmgebung, object?> Vergleich()
        {
            var links = Summe();
            while (IstOp("=", "==", "<>", "!=", "#", "<", ">", "<=", ">=", "$"))
            {
                var op = Jetzt.Text;
                _i++;
                var a = links; var b = Summe();
                links = u => Vergleichen(op, a(u), b(u));
            }
            return links;
        }

        private Func<IVfpUmgebung, object?> Summe()
        {
            var links = Produkt();
            while (IstOp("+", "-"))
            {
                var op = Jetzt.Text;
                _i++;
                var a = links; var b = Produkt();
                // op is captured in a fresh local on each pass, so each closure keeps its own
                // operator. "10 - 3 - 2" evaluates to 5.
                links = op == "+" ? u => Plus(a(u), b(u)) : u => Minus(a(u), b(u));
            }
            return links;
        }

        /// <summary>
        /// Every operand goes through Zahl, so text multiplies as its parsed value or 0. Division
        /// and % by zero return 0 instead of throwing.
        /// </summary>
        private Func<IVfpUmgebung, object?> Produkt()
        {
            var links = Potenz();
            while (IstOp("*", "/", "%"))
            {
                var op = Jetzt.Text;
                _i++;
                var a = links; var b = Potenz();
                links = u =>
                {
                    decimal x = Zahl(a(u)), y = Zahl(b(u));
                    return op switch
                    {
                        "*" => x * y,
                        "/" => y == 0 ? 0 : x / y,
                        _ => y == 0 ? 0 : x % y
                    };
                };
            }
            return links;
        }

        /// <summary>
        /// Right-associative through recursion: 2^3^2 is 2^9, which is 512. The power is computed
        /// in double and cast back to decimal. The sign binds tighter, so "-2^2" is 4.
        /// </summary>
        private Func<IVfpUmgebung, object?> Potenz()
        {
            var links = Vorzeichen();
            if (IstOp("^"))
            {
                _i++;
                var a = links; var b = Potenz();
                links = u => (decimal)Math.Pow((double)Zahl(a(u)), (double)Zahl(b(u)));
            }
            return links;
        }

        /// <summary>
        /// Unary minus converts through Zahl, so -"5" gives -5. Unary plus is dropped without any
        /// conversion, so +"a" stays "a".
        /// </summary>
        private Func<IVfpUmgebung, object?> Vorzeichen()
        {
            if (IstOp("-"))
            {
                _i++;
                var a = Vorzeichen();
                return u => -Zahl(a(u));
            }
            if (IstOp("+"))
            {
                _i++;
                return Vorzeichen();
            }
            return Einfach();
        }

        private Func<IVfpUmgebung, object?> Einfach()
        {
            // The token is consumed before the switch, so a nested parse, a function call or
            // Erwarte starts at the next token.
            var t = Jetzt;
            _i++;
            switch (t.Art)
            {
                case TokenArt.Zahl:
                    {
                        object? w = t.Wert;
                        return _ => w;
                    }
                case TokenArt.Text:
                    {
                        var w = t.Wert;
                        return _ => w;
                    }
                case TokenArt.Wahr:
                    return _ => true;
                case TokenArt.Falsch:
                    return _ => false;
                case TokenArt.Auf:
                    {
                        // A parenthesis restarts at the lowest precedence, Oder.
                        var a = Oder();
                        Erwarte(TokenArt.Zu);
                        return a;
                    }
                case TokenArt.Feld:
                    {
                        // The tokenizer builds a Feld text from exactly two parts. An alias of m
                        // in any case reads a variable. Lookups run only at evaluation time, so an
                        // unknown name throws on each run, not while translating.
                        var teile = t.Text.Split('.');
                        var alias = teile[0]; var feld = teile[1];
                        if (alias.Equals("m", StringComparison.OrdinalIgnoreCase))
                            return u =>
                            {
                                var w = u.Variable(feld, out bool gefunden);
                                return gefunden ? w : throw new VfpFehler("Variable " + feld + " unbekannt");
                            };
                        return u =>
                        {
                            var w = u.Feld(alias, feld, out bool gefunden);
                            return gefunden ? w : throw new VfpFehler($"Feld {alias}.{feld} unbekannt");
                        };
                    }
                case TokenArt.Name:
                    {
                        // A name followed by "(" is a call, and "DATE()" with no arguments is
                        // allowed. Each argument is a full expression, and the name is uppercased,
                        // so function names are case-insensitive.
                        if (Jetzt.Art == TokenArt.Auf)
                        {
                            _i++;
                            var args = new List<Func<IVfpUmgebung, object?>>();
                            if (Jetzt.Art != TokenArt.Zu)
                            {
                                args.Add(Oder());
                                while (Jetzt.Art == TokenArt.Komma) { _i++; args.Add(Oder()); }
                            }
                            Erwarte(TokenArt.Zu);
                            return Funktion(t.Text.ToUpperInvariant(), args);
                        }
                        // Name ohne M. ist in VFP Variable, wenn es eine gibt, sonst das gleichnamige Feld.
                        {
                            // A bare name is looked up as a variable first, then as a field with
                            // an empty alias.
                            var name = t.Text;
                            return u =>
                            {
                                var v = u.Variable(name, out bool istVariable);
                                if (istVariable) return v;
                                var f = u.Feld("", name, out bool istFeld);
                                return istFeld ? f : throw new VfpFehler("Variable " + name + " unbekannt");
                            };
                        }
                    }
                case TokenArt.Op:
                case TokenArt.Komma:
                case TokenArt.Zu:
                case TokenArt.Ende:
                default:
                    // Any token that cannot begin an operand ends up here, for example a leading
                    // ")" or "*".
                    throw new VfpFehler("Unerwartetes „" + t.Text + "“ in " + _quelle);
            }
        }

        private void Erwarte(TokenArt art)
        {
            // On a mismatch the position does not move; the message names the expected token.
            if (Jetzt.Art != art) throw new VfpFehler("„" + (art == TokenArt.Zu ? ")" : art.ToString()) + "“ erwartet in " + _quelle);
            _i++;
        }

        /// <summary>
        /// Die Funktionen in den Report-Ausdrücken: Vergleiche, Logik, Text, Datum, Zahl.
        /// </summary>
        private static Func<IVfpUmgebung, object?> Funktion(string name, List<Func<IVfpUmgebung, object?>> a)
        {
            // A missing argument evaluates to null. Each call evaluates the argument again, so
            // BETWEEN and PADL run some argument expressions twice.
            object? Arg(IVfpUmgebung u, int i) => i < a.Count ? a[i](u) : null;
            // The decimal is truncated by the cast, and a missing argument takes the given
            // default.
            int GanzArg(IVfpUmgebung u, int i, int standard)
                => i < a.Count ? (int)Zahl(a[i](u)) : standard;

            // The name is matched once at translation time, and an unsupported name throws then.
            // IIF evaluates only the chosen branch. With negative digits ROUND scales: ROUND(1250,
            // -2) divides by 100 to 12.5, rounds away from zero to 13 and multiplies back to 1300.
            // PADL and PADR cut longer text to its first n characters, and PADC pads only with
            // blanks. Ties in MAX and MIN keep the later value. CTOD returns null for text it
            // cannot read as a German date.
            return name switch
            {
                "IIF" => u => Wahr(Arg(u, 0)) ? Arg(u, 1) : Arg(u, 2),
                "ALLTRIM" => u => Text(Arg(u, 0)).Trim(),
                "TRIM" or "RTRIM" => u => Text(Arg(u, 0)).TrimEnd(),
                "LTRIM" => u => Text(Arg(u, 0)).TrimStart(),
                "UPPER" => u => Text(Arg(u, 0)).ToUpperInvariant(),
                "LOWER" => u => Text(Arg(u, 0)).ToLowerInvariant(),
                "PROPER" => u => CultureInfo.GetCultureInfo("de-DE").TextInfo.ToTitleCase(Text(Arg(u, 0)).ToLowerInvariant()),
                "LEN" => u => (decimal)Text(Arg(u, 0)).Length,
                "LEFT" => u => { string z = Text(Arg(u, 0)); int n = Math.Clamp(GanzArg(u, 1, 0), 0, z.Length); return z[..n]; },
                "RIGHT" => u => { string z = Text(Arg(u, 0)); int n = Math.Clamp(GanzArg(u, 1, 0), 0, z.Length); return z[^n..]; },
                "SUBSTR" => u =>
                {
                    string z = Text(Arg(u, 0));
                    // The start is 1-based, and values below 1 are raised to 1.
                    int von = Math.Max(1, GanzArg(u, 1, 1)) - 1;
                    // A start past the end gives "", which keeps Substring in range.
                    if (von >= z.Length) return "";
                    // Without a length the rest of the text is taken, and a given length is
                    // clamped to what remains. For SUBSTR("Report", 2, 3), von is 1 and l is 3,
                    // giving "epo".
                    int l = a.Count > 2 ? Math.Clamp(GanzArg(u, 2, 0), 0, z.Length - von) : z.Length - von;
                    return z.Substring(von, l);
                },
                "AT" => u => (decimal)(Text(Arg(u, 1)).IndexOf(Text(Arg(u, 0)), StringComparison.Ordinal) + 1),
                "ATC" => u => (decimal)(Text(Arg(u, 1)).IndexOf(Text(Arg(u, 0)), StringComparison.OrdinalIgnoreCase) + 1),
                "STRTRAN" => u => { string z = Text(Arg(u, 0)); string such = Text(Arg(u, 1)); return such.Length == 0 ? z : z.Replace(such, Text(Arg(u, 2))); },
                "SPACE" => u => new string(' ', Math.Max(0, GanzArg(u, 0, 0))),
                "REPLICATE" => u => string.Concat(Enumerable.Repeat(Text(Arg(u, 0)), Math.Max(0, GanzArg(u, 1, 0)))),
                "PADL" => u => { string z = Text(Arg(u, 0)); int n = GanzArg(u, 1, z.Length); string f = a.Count > 2 ? Text(Arg(u, 2)) : " "; return z.Length < n ? z.PadLeft(n, f.Length > 0 ? f[0] : ' ') : z[..n]; },
                "PADR" => u => { string z = Text(Arg(u, 0)); int n = GanzArg(u, 1, z.Length); string f = a.Count > 2 ? Text(Arg(u, 2)) : " "; return z.Length < n ? z.PadRight(n, f.Length > 0 ? f[0] : ' ') : z[..n]; },
                "PADC" => u => { string z = Text(Arg(u, 0)); int n = GanzArg(u, 1, z.Length); if (z.Length >= n) return z[..n]; int l = (n - z.Length) / 2; return new string(' ', l) + z + new string(' ', n - z.Length - l); },
                "CHR" => u => ((char)GanzArg(u, 0, 32)).ToString(),
                "ASC" => u => { string z = Text(Arg(u, 0)); return z.Length > 0 ? (decimal)z[0] : 0m; },
                "STR" => u => VfpFormat.Str(Zahl(Arg(u, 0)), GanzArg(u, 1, 10), GanzArg(u, 2, 0)),
                "TRANSFORM" => u => VfpFormat.Transform(Arg(u, 0), a.Count > 1 ? Text(Arg(u, 1)) : null),
                "VAL" => u => decimal.TryParse(Text(Arg(u, 0)).Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var v) ? v : 0m,
                "INT" => u => decimal.Truncate(Zahl(Arg(u, 0))),
                "ROUND" => u => { decimal x = Zahl(Arg(u, 0)); int n = Math.Clamp(GanzArg(u, 1, 0), -28, 10); if (n >= 0) return Math.Round(x, n, MidpointRounding.AwayFromZero); decimal f = (decimal)Math.Pow(10, -n); return Math.Round(x / f, MidpointRounding.AwayFromZero) * f; },
                "ABS" => u => Math.Abs(Zahl(Arg(u, 0))),
                "MOD" => u => { decimal v = Zahl(Arg(u, 1)); return v == 0 ? 0 : Zahl(Arg(u, 0)) % v; },
                "CEILING" => u => Math.Ceiling(Zahl(Arg(u, 0))),
                "FLOOR" => u => Math.Floor(Zahl(Arg(u, 0))),
                "MAX" => u => a.Select(f => f(u)).Aggregate((x, y) => (Vergleichen(">", x, y) is true ? x : y))!,
                "MIN" => u => a.Select(f => f(u)).Aggregate((x, y) => (Vergleichen("<", x, y) is true ? x : y))!,
                "BETWEEN" => u => Vergleichen(">=", Arg(u, 0), Arg(u, 1)) is true && Vergleichen("<=", Arg(u, 0), Arg(u, 2)) is true,
                "INLIST" => u => { object? x = Arg(u, 0); return a.Skip(1).Any(f => Vergleichen("==", x, f(u)) is true); },
                "ISBLANK" or "EMPTY" => u => Leer(Arg(u, 0)),
                "ISNULL" => u => Arg(u, 0) is null,
                "NVL" => u => Arg(u, 0) ?? Arg(u, 1),
                "DATE" => _ => DateTime.Today,
                "DATETIME" => _ => DateTime.Now,
                "TIME" => _ => DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture),

                "DTOC" => u => Arg(u, 0) is DateTime d1 ? d1.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture) : "",
                "DTOS" => u => Arg(u, 0) is DateTime d2 ? d2.ToString("yyyyMMdd", CultureInfo.InvariantCulture) : "",
                "TTOC" => u => Arg(u, 0) is DateTime dt ? dt.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture) : "",
                "DAY" => u => Arg(u, 0) is DateTime d3 ? d3.Day : 0m,
                "MONTH" => u => Arg(u, 0) is DateTime d4 ? d4.Month : 0m,
                "YEAR" => u => Arg(u, 0) is DateTime d5 ? d5.Year : 0m,
                "CMONTH" => u => Arg(u, 0) is DateTime d6 ? d6.ToString("MMMM", CultureInfo.GetCultureInfo("de-DE")) : "",
                "CDOW" => u => Arg(u, 0) is DateTime d7 ? d7.ToString("dddd", CultureInfo.GetCultureInfo("de-DE")) : "",
                "CTOD" => u => DateTime.TryParse(Text(Arg(u, 0)), CultureInfo.GetCultureInfo("de-DE"), DateTimeStyles.None, out DateTime d8) ? d8 : null,
                "SEEK" => u => u.Seek(Arg(u, 0), a.Count > 1 ? Text(Arg(u, 1)) : "", a.Count > 2 ? Text(Arg(u, 2)) : null),
                _ => throw new VfpFehler("Funktion " + name + "() wird nicht unterstützt")
            };
        }
    }
}
