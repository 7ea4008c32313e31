namespace NorbeVio.Domain;

/// <summary>
/// Bild zu einem Formular.
/// </summary>
public class FormularBild
{
    public int Id { get; set; }

    /// <summary>Name, unter dem das Bild im Formular referenziert wird.</summary>
    public string Name { get; set; } = "";

    /// <summary>
    /// Never null; starts as an empty array.
    /// </summary>
    public byte[] Daten { get; set; } = [];
}
