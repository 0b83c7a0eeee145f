using System;

namespace Obrovio.Common.DAL.DAO.Attributes
{
    /// <summary>
    /// Marks a property whose value is translated to English.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AutomapToEnglishAttribute : Attribute
    {
    }
}
