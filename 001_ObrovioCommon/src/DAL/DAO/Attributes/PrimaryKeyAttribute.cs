using System;

namespace Obrovio.Common.DAL.DAO.Attributes
{
    /// <summary>
    /// Marks the primary key property of a model class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }
}
