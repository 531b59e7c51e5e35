namespace PDV.Data.Extensions
{
    public static class DecimalExt
    {
        /// <summary>
        /// Zero vira nulo, para que o campo fique fora do XML.
        /// </summary>
        public static decimal? DecimalOuNulo(this decimal valor)
        {
            return valor == 0 ? null : valor;
        }
    }
}
