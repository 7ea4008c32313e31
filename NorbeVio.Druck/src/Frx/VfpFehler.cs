/*
 * Expression error that the report printer catches and records as a note.
 */
namespace NorbeVio.Druck.Frx;

/// <summary>Laufzeitfehler eines Druckausdrucks.</summary>
public sealed class VfpFehler : Exception
{
    public VfpFehler(string meldung) : base(meldung)
    {
    }
}
