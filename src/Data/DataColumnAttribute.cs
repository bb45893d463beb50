/*
 * Marks a property as a table column, holding its name, key flags and default value, all fixed
 * when the attribute is constructed.
 */
using System;

namespace Data
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class DataColumnAttribute : System.Attribute
    {
        public string Name { get; private set; }
        public bool IsPrimaryKey { get; private set; }
        public bool IsAutoincrement { get; private set; }
        public object DefaultValue { get; private set; }

        /// <summary>
        /// Only the name is required; omitted flags default to false and the default value to null.
        /// </summary>
        public DataColumnAttribute(string name, bool isPrimaryKey = false, bool isAutoincrement = false, object defaultValue = null)
        {
            Name            = name;
            IsPrimaryKey    = isPrimaryKey;
            IsAutoincrement = isAutoincrement;
            DefaultValue    = defaultValue;
        }
    }
}
