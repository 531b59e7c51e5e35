namespace PDV.Data.Pix
{
    /// <summary>
    /// Tipos de chave PIX aceitos pelo Bacen (DICT).
    /// </summary>
    public enum TipoChavePix
    {
        /// <summary>CPF: 11 dígitos.</summary>
        Cpf = 1,
        /// <summary>CNPJ: 14 dígitos.</summary>
        Cnpj = 2,
        /// <summary>E-mail.</summary>
        Email = 3,
        /// <summary>Celular: formato +5511999999999.</summary>
        Celular = 4,
        /// <summary>Chave aleatória (UUID v4, 36 caracteres).</summary>
        Aleatoria = 5
    }
}
