using System;

namespace Obrovio.Common.DAL.DAO.Attributes
{
    /// <summary>
    /// Marks a property whose value is translated through the given enum type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TranslateEnumAttribute : Attribute
    {
        public TranslateEnumAttribute(Type enumType)
        {
            EnumType = enumType;
        }

        public Type EnumType { get; }
    }
}
