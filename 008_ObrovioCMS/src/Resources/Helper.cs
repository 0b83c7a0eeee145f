/*
 * Opens a read stream for a named resource from a source chosen by ResourceType: embedded
 * resources, the file system, an HTTP download from the current host, or StreamRetriver delegates
 * supplied by the caller for internal and database content. Unknown types and missing delegates
 * return null, so callers must handle a null stream and dispose any stream they get.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Drawing.Imaging;
using System.Data.SqlTypes;

using Obrovio.CMS.Enums;

namespace Obrovio.CMS.Resources
{
    public static class Helper
    {
        static internal Stream GetResource(ResourceType resourceType, string name, StreamRetriver internalStreamRetriever, StreamRetriver databaseStreamRetriver, Obrovio.CMS.Http.IHttpContext httpContext )
        {    
            switch( resourceType )
            {
            case ResourceType.Resource:
                return Properties.Resources.ResourceManager.GetStream( name );
            case ResourceType.LocalFile:
                // Names starting with "~/" or "/" are site-relative and are mapped to a physical
                // path through the HTTP context. Other names are opened as given, relative to the
                // process working directory.
                if( name.StartsWith( "~/" ) || name.StartsWith( "/" ) )
                {
                    return new FileStream( httpContext.MapPath( name ), FileMode.Open, FileAccess.Read, FileShare.Read );
                }
                else
                {
                    return new FileStream( name, FileMode.Open, FileAccess.Read, FileShare.Read );
                }
            case ResourceType.HttpResource:
                // The downloaded text is encoded as UTF-8 bytes. A failed download gives an empty
                // stream, not null.
                return new MemoryStream( System.Text.Encoding.UTF8.GetBytes( GetWebResource( name, httpContext ) ?? string.Empty ) );
            case ResourceType.Internal:
                if( internalStreamRetriever != null )
                    return internalStreamRetriever( name );
                else
                    return null;
            case ResourceType.Database:
                if( databaseStreamRetriver != null )
                    return databaseStreamRetriver( name );
                else
                    return null;
            default:
                return null;
            }
        }

        static internal string GetWebResource(string resourcePath, Obrovio.CMS.Http.IHttpContext httpContext)
        {
            string result = string.Empty;

            System.Net.WebClient client = null;
            
            try
            {
                string resourceUrl = WebUtility.GetResourceUrl(resourcePath, httpContext);

                client = new System.Net.WebClient();
                // Requests the resource URL over plain http on the request's host. Any exception
                // is swallowed and leaves result as an empty string.
                result = client.DownloadString("http://" + httpContext.RequestUri.Host + resourceUrl);
            }
            catch
            {
            }
            finally
            {
                if (client != null) client.Dispose();
                client = null;
            }

            return result;
        }

        public delegate Stream StreamRetriver( string name );
    }
}
