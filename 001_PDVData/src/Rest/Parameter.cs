namespace PDV.Data.Rest
{
    /// <summary>
    /// Parâmetro de query string; nomes repetidos viram um parâmetro com vários valores.
    /// </summary>
    public class Parameter
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }
}
