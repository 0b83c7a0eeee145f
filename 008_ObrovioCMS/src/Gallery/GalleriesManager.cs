using System;
using System.Collections.Generic;
using System.Linq;
using Obrovio.CMS.DAL;
using Obrovio.CMS.Http;
using Obrovio.Common;
using Obrovio.Common.DAL;
using Obrovio.Common.Security;

namespace Obrovio.CMS.Gallery
{
    /// <summary>
    /// Gallery management (including adding/deleting).
    /// </summary>
    public class GalleriesManager : Singleton<GalleriesManager>
    {
        /// <summary>
        /// Single cache entry holding every language: language id -&gt; tree item id -&gt;
        /// galleries. Removing this key drops all languages at once.
        /// </summary>
        private const string CACHE_KEY = "GalleriesManager.Galleries";

        /// <summary>
        /// Constructor.
        /// </summary>
        public GalleriesManager()
        {
            // The manager subscribes for its whole lifetime, so deleting any page clears the
            // gallery cache.
            Pages.PagesManager.Instance.TreeItemDeleted += new EventHandler<Pages.PagesManager.TreeItemDeletedEventArgs>(Instance_TreeItemDeleted);
        }

        /// <summary>
        /// Clean up cache when PagesManager.TreeItemDeleted event has been raised.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void Instance_TreeItemDeleted(object sender, Pages.PagesManager.TreeItemDeletedEventArgs e)
        {
            // A deleted page may own galleries, and the whole cache is dropped rather than only
            // that page's entry.
            this.InvalidateCache(e.HttpContext);
        }

        /// <summary>
        /// Add new empty gallery to tree item.
        /// </summary>
        /// <param name="treeItemId">Tree item id.</param>
        /// <param name="httpContext">HTTP context.</param>
        public void Add(int treeItemId, IHttpContext httpContext)
        {
            // The database is written first and the cache cleared after, so a failed write leaves
            // the cache untouched.
            UniformDatabaseAccess<WebDAL>.Instance.Galleries_Add(treeItemId);

            this.InvalidateCache(httpContext);
        }

        /// <summary>
        /// Add new gallery to tree item with name specified by language version.
        /// </summary>
        /// <param name="treeItemId">Tree item id.</param>
        /// <param name="languageId">Language id.</param>
        /// <param name="title">Title.</param>
        /// <param name="httpContext">HTTP context.</param>
        /// <returns>Added gallery id.</returns>
        public int Add(int treeItemId, int languageId, string title, IHttpContext httpContext)
        {
            // Gallery id 0 passed to Galleries_Edit makes it an insert; its return value is taken
            // as the new gallery id. Visibility is set to true and the options XML to null.
            int output = UniformDatabaseAccess<WebDAL>.Instance.Galleries_Edit(treeItemId, 0, null, languageId, title, null, true, null, DateTime.Now);

            this.InvalidateCache(httpContext);

            return output;
        }

        /// <summary>
        /// Return list of galleries assigned to tree item id.
        /// </summary>
        /// <param name="treeItemId">Tree item id.</param>
        /// <param name="languageId">Language id.</param>
        /// <param name="httpContext">HTTP context.</param>
        /// <returns>List of galleries assigned to web element.</returns>
        public List<Gallery> Get(int treeItemId, int languageId, IHttpContext httpContext)
        {
            // The returned inner dictionary is the live cached object, so an entry added to it
            // below lands in the cache.
            Dictionary<int, List<Gallery>> languageContainer = GetGalleries(languageId, httpContext);
            List<Gallery> output = null;

            // A cached entry is served without touching the database. A null value stored under
            // the key is turned into an empty list.
            bool found;
            lock (this)
            {
                found = languageContainer.TryGetValue(treeItemId, out output);
            }

            if (found == true)
            {
                return output ?? new List<Gallery>();
            }
            else
            {
                // Cache miss: load from the database. The database call runs outside the lock, so
                // two requests can load the same tree item at once.
                var dataTable = UniformDatabaseAccess<WebDAL>.Instance.Galleries_Get(treeItemId, languageId, false);

                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    output = dataTable.Select()
                        .Select(dr => Gallery.CreateFrom(languageId, dr))
                        .ToList();

                    // The lock is on this manager, as in GetGalleries and InvalidateCache, so
                    // writers of the shared dictionaries never interleave.
                    lock (this)
                    {
                        // A racing request may already have stored this key; the later result
                        // overwrites it instead of making Add throw on a duplicate key.
                        if (languageContainer.ContainsKey(treeItemId) == false)
                        {
                            languageContainer.Add(treeItemId, output);
                        }
                        else // duplicate galleries safeguard
                        {
                            languageContainer[treeItemId] = output;
                        }
                    }

                    return output;
                }
                else
                {
                    // Empty results are not cached, so a tree item without galleries hits the
                    // database on every call.
                    return new List<Gallery>();
                }
            }
        }

        /// <summary>
        /// Return galleries for language.
        /// </summary>
        /// <param name="languageId">Language id.</param>
        /// <param name="httpContext">HTTP context.</param>
        /// <returns>Dictionary of galleries for language.</returns>
        private Dictionary<int, List<Gallery>> GetGalleries(int languageId, IHttpContext httpContext)
        {
            // Creating the container and its language slot happens under one lock, so two requests
            // cannot each install a separate container.
            lock (this)
            {
                var container = httpContext.Cache.Get(CACHE_KEY) as Dictionary<int, Dictionary<int, List<Gallery>>>;

                if (container == null)
                {
                    container = new Dictionary<int, Dictionary<int, List<Gallery>>>();

                    // Absolute expiry of now plus CacheGalleriesTime; after it expires the next
                    // call builds a new empty container.
                    httpContext.Cache.Set(CACHE_KEY, container, DateTime.Now.Add(Settings.Configuration.AppSettings.CacheGalleriesTime));
                }

                Dictionary<int, List<Gallery>> languageContainer;

                if (container.TryGetValue(languageId, out languageContainer) == false)
                {
                    languageContainer = new Dictionary<int, List<Gallery>>();

                    container.Add(languageId, languageContainer);
                }

                return languageContainer;
            }
        }

        /// <summary>
        /// Remove gallery from tree item.
        /// </summary>
        /// <param name="galleryId">Web element gallery id.</param>
        /// <param name="treeItemId">Tree item id.</param>
        /// <param name="dateDeleted">Date deleted.</param>
        /// <param name="httpContext">HTTP context.</param>
        public void Remove(int galleryId, int treeItemId, DateTime dateDeleted, IHttpContext httpContext)
        {
            var currentUser = ApplicationContext.Current.MembershipProvider.GetUser();

            string path = string.Empty;
            // The logged path falls back to an empty string when the tree item cannot be resolved.
            var ti = Pages.PagesManager.Instance.GetPathItem(treeItemId);
            if (ti != null)
            {
                // The default language is used for the logged path whatever language the gallery
                // is edited in.
                path = ti.GetFullNonEmptyPath(Languages.Instance.GetDefaultLanguageId(httpContext));
            }
            string fullpath = path;
            // The gallery is looked up only to get a readable title for the log path. If it is not
            // found or has no title, the id is used, e.g. "/about/42".
            var lstGalleries = this.Get(treeItemId, Languages.Instance.GetDefaultLanguageId(httpContext), httpContext);
            var gallery = lstGalleries.FirstOrDefault(g => g.GalleryId == galleryId);
            if (gallery != null && !string.IsNullOrWhiteSpace(gallery.Title))
            {
                fullpath += "/" + gallery.Title;
            }
            else
            {
                fullpath += "/" + galleryId.ToString();
            }

            // Both the page path and the path including the gallery are passed along with the
            // current user and IP.
            UniformDatabaseAccess<WebDAL>.Instance.Galleries_Remove(galleryId, currentUser.UserId, currentUser.UserName, ApplicationContext.Current.CurrentUser.ClientIpv4, path, fullpath, dateDeleted, false, null);

            this.InvalidateCache(httpContext);
        }

        /// <summary>
        /// Restore gallery to tree item.
        /// </summary>
        /// <param name="galleryId">Gallery id.</param>
        /// <param name="httpContext">HTTP context.</param>
        public void RestoreGallery(int galleryId, IHttpContext httpContext)
        {
            UniformDatabaseAccess<WebDAL>.Instance.Galleries_Restore(galleryId);

            this.InvalidateCache(httpContext);
        }

        /// <summary>
        /// Restore gallery image to gallery.
        /// </summary>
        /// <param name="imageId">Image id.</param>
        /// <param name="httpContext">HTTP context.</param>
        public void RestoreImage(int imageId, IHttpContext httpContext)
        {
            UniformDatabaseAccess<WebDAL>.Instance.GalleryImages_Restore(imageId);

            this.InvalidateCache(httpContext);
        }

        /// <summary>
        /// Move list of images to gallery and set new order to them.
        /// </summary>
        /// <param name="imageIds">List of image ids to move.</param>
        /// <param name="galleryId">Target gallery id.</param>
        /// <param name="firstImageOrder">First image order number.</param>
        /// <param name="httpContext">HTTP context.</param>
        public void Move(List<int> imageIds, int galleryId, int firstImageOrder, IHttpContext httpContext)
        {
            // Images take consecutive order numbers starting at firstImageOrder in the database.
            // Cached galleries of every language are then dropped.
            UniformDatabaseAccess<WebDAL>.Instance.GalleryImages_Multiple_Move(imageIds, galleryId, firstImageOrder);
            this.InvalidateCache(httpContext);
        }

        /// <summary>
        /// Remove cache of galleries.
        /// </summary>
        /// <param name="httpContext">HTTP context interface.</param>
        public void InvalidateCache(IHttpContext httpContext)
        {
            // Holds the same lock as the readers, so a reader never gets a container that is being
            // removed.
            lock (this)
            {
                httpContext.Cache.Remove(CACHE_KEY);
            }
        }

        /// <summary>
        /// Return gallery image from tree item object.
        /// </summary>
        /// <param name="ti"></param>
        /// <param name="languageId"></param>
        /// <param name="image"></param>
        /// <param name="httpContext"></param>
        /// <returns></returns>
        internal GalleryImage GetGalleryImage(Pages.TreeItem ti, int languageId, ImageSelector image, IHttpContext httpContext)
        {
            // A null tree item gives null rather than an exception.
            if (ti != null)
            {
                var lstGalleries = this.Get(ti.TreeItemId, languageId, httpContext);
                // Returns the first gallery on the page that holds the image id. Each gallery's
                // Images may hit the database on first access.
                foreach (var gl in lstGalleries)
                {
                    GalleryImage gi;
                    if (gl.Images.TryGetValue(image.ImageId, out gi))
                    {
                        return gi;
                    }
                }
            }
            return null;
        }
    }
}
