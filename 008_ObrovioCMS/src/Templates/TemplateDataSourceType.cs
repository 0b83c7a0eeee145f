using System;

namespace Obrovio.CMS.Templates
{
	/// <summary>
	/// Type of a template data source
	/// </summary>
	[Serializable]
	public enum TemplateDataSourceType
	{
		/// <summary>
		/// Database control
		/// </summary>
		Database = 0,

		/// <summary>
		/// Temporary control (not mappid to database)
		/// </summary>
		Temporary = 1,
	}
}
