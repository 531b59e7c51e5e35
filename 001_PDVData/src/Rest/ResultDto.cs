namespace PDV.Data.Rest
{
    /// <summary>
    /// Resposta padrão da API do gestor.
    /// </summary>
    public class ResultDto
    {
        public bool Success { get; set; }

        public string Error { get; set; }
    }

    public class ResultDto<T> : ResultDto
    {
        public T Data { get; set; }
    }
}
