/*
 * Holds the fields of a token request; HasScope reads scope as a list of space-separated names.
 */
using System;
using System.Linq;

namespace Obrovio.CMS.WebApi.Model
{
	public class AccessTokenRequestModel
	{
		public string grant_type { get; set; }

		public string username { get; set; }

		public string password { get; set; }

		public string scope { get; set; }

		public string client_id { get; set; }

		public string client_secret { get; set; }

		public string code { get; set; }

		public string authorization_code { get; set; }

		public bool remember_me { get; set; }

		public bool HasScope(string scopeName)
		{
			if(string.IsNullOrWhiteSpace(scope))
			{
				return false;
			}

			// Repeated spaces produce no empty entries, and matching is exact and case-sensitive,
			// so "read  write" gives true for "write" but false for "Write".
			return scope.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Contains(scopeName);
		}
	}
}
