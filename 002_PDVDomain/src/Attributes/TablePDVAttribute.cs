/*
 * Attribute for classes that carries a table name, set once by the constructor and exposed
 * read-only.
 */
using System;

namespace PDV.Domain.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TablePDVAttribute : Attribute
    {
        public string TableName { get; }

        public TablePDVAttribute(string tableName)
        {
            TableName = tableName;
        }
    }
}
