/*
 * Class-only attribute that keeps the section name passed to its constructor in Secao.
 */
using System;

namespace PDV.Data.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SecaoINIAttribute: Attribute
    {
        public string Secao { get; set; }

        public SecaoINIAttribute(string secao)
        {
            this.Secao = secao;
        }
    }
}
