/*
 * Declares two property-only attributes: ChaveINIAttribute keeps the key string passed to its
 * constructor in Chave, and IdIniAttribute holds no data and acts only as a marker.
 */
using System;

namespace PDV.Data.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ChaveINIAttribute: Attribute
    {
        public string Chave { get; set; }

        public ChaveINIAttribute(string chave)
        {
            this.Chave = chave;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class IdIniAttribute : Attribute
    {
        public IdIniAttribute()
        {

        }
    }
}
