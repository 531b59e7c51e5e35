namespace PDV.Domain.Enum;
/// <summary>
/// Card brand; each value is the brand code of the NF-e layout (tBand), so it casts straight to it.
/// </summary>
public enum TipoBandeiraPDV
{
    Visa = 1,
    Mastercard = 2,
    AmericanExpress = 3,
    Sorocred = 4,
    DinersClub = 5,
    Elo = 6,
    Hipercard = 7,
    Aura = 8,
    Cabal = 9,
    Alelo = 10,
    BanesCard = 11,
    CalCard = 12,
    Credz = 13,
    Discover = 14,
    GoodCard = 15,
    GreenCard = 16,
    Hiper = 17,
    JCB = 18,
    Mais = 19,
    MaxVan = 20,
    Policard = 21,
    RedeCompras = 22,
    Sodexo = 23,
    ValeCard = 24,
    Verocheque = 25,
    VR = 26,
    Ticket = 27,
    Outros = 99
}
