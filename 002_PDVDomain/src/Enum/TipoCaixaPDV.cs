namespace PDV.Domain.Enum;
/// <summary>
/// Lote equals 0, so every default value is Lote. CaixaPorOperador keeps one session per operator.
/// </summary>
public enum TipoCaixaPDV
{
    Lote = 0,
    CaixaPorOperador = 1
}
