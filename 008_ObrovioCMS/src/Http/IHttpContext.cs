using System;

namespace Obrovio.CMS.Http
{
	/// <summary>
	/// Access to current context.
	/// Why this interface: Because the ASP.NET libs HttpContext or HttpContextWrapper do not have interfaces
	/// and every call and usage of this from business and logic classes directly calls the root ASP.NET file!
	/// Why not the ASP.NET: Because it would make the whole code rejected to other environments and solutions!
	/// </summary>
	/// <remarks>
	/// Why not simply Context class with RequestUri etc.? there it would be only static properities preventing the DI.
	///  Also it might be improved, that here each property is retrieved only when it is needed, while 'Context' calls all properties in constructor!
	/// </remarks>
	public interface IHttpContext
	{
		/// <summary>
		/// The Remote IP address
		/// </summary>
		string RemoteIpAddress { get; }

		/// <summary>
		/// http user agent
		/// </summary>
		string UserAgent { get; }

		/// <summary>
		/// full http request address
		/// </summary>
		Uri RequestUri { get; }

		/// <summary>
		/// Gets the virtual path of the application root and makes it root-relative.
		/// </summary>
		string RequestApplicationPath { get; }

		/// <summary>
		/// Gets a value indicating whether the request is secured.
		/// </summary>
		bool RequestIsSecureConnection { get; }

		/// <summary>
		/// Gets the request context.
		/// </summary>
		IRequestContext RequestContext { get; }

		/// <summary>
		/// Gets the per-user session store with string values.
		/// </summary>
		ISession Session { get; }

		/// <summary>
		/// Gets the cache
		/// </summary>
		ICache Cache { get; }

		/// <summary>
		/// The cms logged user name
		/// </summary>
		string UserName { get; }

		/// <summary>
		/// Site language that User has selected
		/// </summary>
		int? UserLanguageId { get; set;  }

		/// <summary>
		/// Gets the request header.
		/// </summary>
		/// <param name="name">The name.</param>
		string GetRequestHeader(string name);

		/// <summary>
		/// Gets the request variable.
		/// </summary>
		/// <param name="name">The name</param>
		string GetRequestVariable(string name);

		/// <summary>
		/// Tells whether a virtual path exists in the application.
		/// </summary>
		bool VirtualPathExists(string path);

		/// <summary>
		/// Maps a virtual path to a physical one on the server.
		/// </summary>
		string MapPath(string path);
	}
}
