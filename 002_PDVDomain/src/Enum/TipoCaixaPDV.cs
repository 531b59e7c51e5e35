namespace PDV.Domain.Enum;
/// <summary>
/// Lote is the only member and equals 0, so every default value is Lote.
/// </summary>
public enum TipoCaixaPDV
{
    Lote = 0
}
