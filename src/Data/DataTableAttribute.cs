using System;

namespace Data
{
    /// <summary>
    /// Names the database table that holds the rows of a DataEntry subclass.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class DataTableAttribute : System.Attribute
    {
        public string Name { get; private set; }

        public DataTableAttribute(string name)
        {
            Name = name;
        }
    }
}
