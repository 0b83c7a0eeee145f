using System;

namespace Obrovio.CMS.Templates.Obsolete
{
	/// <summary>
	/// Content type used as template content (for files only)
	/// </summary>
	[Serializable]
    public enum TemplateControlType
    {
        /// <summary>
        /// Value is 1, which ControlType does not define; values 2 to 5 match ControlType.
        /// </summary>
        Value = 1,
        Literal = 2,
        Text = 3,
        Image = 4,
        Link = 5
	}
}
