using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using Obrovio.CMS.DAL;
using Obrovio.CMS.Http;
using Obrovio.Common;
using Obrovio.Common.DAL;
using Obrovio.Common.Security;

namespace Obrovio.CMS.Gallery
{
    /// <summary>
    /// Gallery's element.
    /// </summary>
    public class Gallery
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parentLanguageId"></param>
        private Gallery(int parentLanguageId)
        {
            // The gallery's language is fixed here; image lists are loaded in this language.
            this.languageId = parentLanguageId;

            // Null means images are not loaded yet; Images fills this on first access.
            this.dictImages = null;
        }

        #endregion

        #region Methods

        #region Private

        /// <summary>
        /// Invalidate image cache.
        /// </summary>
        private void InvalidateImages()
        {
            // Clears only this instance's image list. The manager-level gallery cache is not
            // cleared here.
            lock (this)
            {
                this.dictImages = null;
            }
        }

        #endregion

        #region Public

        /// <summary>
        /// Add new image to gallery.
        /// </summary>
        /// <param name="thumbA">Image A path.</param>
        /// <param name="insertAtStart">Insert image at gallery start.</param>
        /// <param name="width">Full image width.</param>
        /// <param name="height">Full image height.</param>
        /// <param name="sdVideoSource">SD video source path.</param>
        /// <param name="hdVideoSource">HD video source path.</param>
        /// <param name="enableSharingInSocialNetworks">Enable or disable image sharing in social networks.</param>
        /// <param name="isFullScreenAvailable">Don't display full screen button when Lightbox is open?</param>
        /// <returns>Image id.</returns>
        public int AddImage(string thumbA, bool? insertAtStart, short? width, short? height, string sdVideoSource, string hdVideoSource, bool? enableSharingInSocialNetworks, bool? isFullScreenAvailable, bool? shouldStartInHd)
        {
            // The same timestamp is stored in the database and kept on this object.
            dateModified = DateTime.Now;
            int output = UniformDatabaseAccess<WebDAL>.Instance.GalleryImages_Add(this.treeItemId, this.galleryId, thumbA, insertAtStart, width, height, sdVideoSource, hdVideoSource, enableSharingInSocialNetworks, isFullScreenAvailable, shouldStartInHd, dateModified);

            this.InvalidateImages();

            return output;
        }

        /// <summary>
        /// Return gallery image object.
        /// </summary>
        /// <param name="imageId">Image id.</param>
        /// <returns>Gallery image object or null if image doesn't exist.</returns>
        public GalleryImage Get(int imageId)
        {
            GalleryImage output;
            // Reading Images may load the whole image list from the database.
            if (this.Images.TryGetValue(imageId, out output)) return output; else return null;
        }

        /// <summary>
        /// Return default image object.
        /// </summary>
        /// <returns>Gallery image object or null if image doesn't exist.</returns>
        public GalleryImage Get()
        {
            GalleryImage img = null;
            // Falls back to the image with the lowest Order when no default is set or the default
            // id is not among the images. Returns null for an empty gallery.
            if ((!this.DefaultImageId.HasValue) || (!this.Images.TryGetValue(this.DefaultImageId.Value, out img)))
                img = this.Images.Values.OrderBy(gi => gi.Order).FirstOrDefault();
            return img;
        }


        /// <summary>
        /// Removes one image and logs a path like "/about/Holiday", or "/about/42" when the title
        /// is blank.
        /// </summary>
        public void RemoveImage(int imageId, IHttpContext httpContext)
        {
            var currentUser = ApplicationContext.Current.MembershipProvider.GetUser();

            string path = string.Empty;
            Pages.TreeItem ti = Pages.PagesManager.Instance.GetPathItem(treeItemId);
            if (ti != null)
            {
                path = ti.GetFullNonEmptyPath(Languages.Instance.GetDefaultLanguageId(httpContext));
            }
            if (!string.IsNullOrWhiteSpace(Title))
            {
                path += "/" + Title;
            }
            else
            {
                path += "/" + GalleryId.ToString();
            }

            UniformDatabaseAccess<WebDAL>.Instance.GalleryImages_Remove(imageId, currentUser.UserId, currentUser.UserName, ApplicationContext.Current.CurrentUser.ClientIpv4, path, false, null);

            this.InvalidateImages();
        }

        /// <summary>
        /// Update gallery.
        /// </summary>
        public void Update()
        {
            dateModified = DateTime.Now;
            // Options are stored as XML text produced by GalleryOptions.Serialize. galleryOptions
            // must not be null here.
            UniformDatabaseAccess<WebDAL>.Instance.Galleries_Edit(this.treeItemId, this.galleryId, this.defaultImageId, this.languageId, this.title, this.description, this.isVisible, XmlReader.Create(new StringReader(this.galleryOptions.Serialize())), dateModified);
        }

        /// <summary>
        /// The image's modified time also becomes this gallery's modified time. The gallery row
        /// itself is not saved here.
        /// </summary>
        public void UpdateImage(GalleryImage image, IHttpContext httpContext)
        {
            image.DateModified = DateTime.Now;
            dateModified = image.DateModified;
            image.Update(httpContext);
        }
        #endregion
        #endregion

        #region Properties

        #region Private

        /// <summary>Tree item id.</summary>
        private int treeItemId;
        /// <summary>Gallery id.</summary>
        private int galleryId;
        /// <summary>Default image id. (optional)</summary>
        private int? defaultImageId;
        /// <summary>Language id.</summary>
        private int languageId;
        /// <summary>Gallery title.</summary>
        private string title;
        /// <summary>Gallery description.</summary>
        private string description;
        /// <summary>Is gallery visible.</summary>
        private bool isVisible;
        /// <summary>Gallery options (serialized)</summary>
        private GalleryOptions galleryOptions;
        /// <summary>Time a gallery was modified.</summary>
        private DateTime dateModified;

        /// <summary>Dictionary of images.</summary>
        private Dictionary<int, GalleryImage> dictImages = null;

        #endregion

        #region Public

        /// <summary>Gallery's images.</summary>
        public Dictionary<int, GalleryImage> Images
        {
            get
            {
                // Lock is held only for the check and the store, not during the database load. Two
                // callers may both load, and the last store wins.
                lock (this)
                {
                    if (dictImages != null) return dictImages;
                }
                // ToDictionary throws if two rows share the same image id.
                var images =
                    UniformDatabaseAccess<WebDAL>.Instance.GalleryImages_Get(this.treeItemId, this.languageId, this.galleryId, false)
                        .Rows.Cast<DataRow>()
                        .Select(row => GalleryImage.CreateFrom(this.languageId, row, GalleryId))
                        .ToDictionary(ks => ks.ImageId);
                lock (this)
                {
                    dictImages = images;
                }
                return images;
            }
        }

        /// <summary>Gallery ordered images.</summary>
        public IEnumerable<GalleryImage> OrderedImages
        {
            get
            {
                // Images never returns null, so the else branch never runs.
                if (this.Images != null)
                    return this.Images.OrderBy(img => img.Value.Order).Select(pair => pair.Value);
                else
                    return new GalleryImage[0];
            }
        }

        /// <summary>Tree item id.</summary>
        public int TreeItemId { get { return this.treeItemId; } }
        /// <summary>Gallery id.</summary>
        public int GalleryId { get { return this.galleryId; } }
        /// <summary>Default image id. (optional)</summary>
        public int? DefaultImageId { get { return this.defaultImageId; } set { this.defaultImageId = value; } }
        /// <summary>Language id.</summary>
        public int LanguageId { get { return this.languageId; } }
        /// <summary>Gallery title.</summary> 
        public string Title { get { return this.title; } set { this.title = value; } }
        /// <summary>Gallery description.</summary>
        public string Description { get { return this.description; } set { this.description = value; } }
        /// <summary>Is gallery visible.</summary>
        public bool IsVisible { get { return this.isVisible; } set { this.isVisible = value; } }
        /// <summary>Gallery options (serialized)</summary>
        public GalleryOptions GalleryOptions { get { return this.galleryOptions; } set { this.galleryOptions = value; } }
        /// <summary>Time a gallery was modified.</summary>
        public DateTime DateModified { get { return this.dateModified; } set { this.dateModified = value; } }

        #endregion Public

        #region Shared

        /// <summary>
        /// Create new gallery object from data row.
        /// </summary>
        /// <param name="languageId">Language id.</param>
        /// <param name="row">Data row.</param>
        /// <returns>Gallery object.</returns>
        public static Gallery CreateFrom(int languageId, DataRow row)
        {
            // Rows must contain every column named below. Null options text becomes an empty
            // string, which Deserialize turns into default options.
            return new Gallery(languageId)
            {
                treeItemId = (int)row["TIT_TreeItemId"],
                galleryId = (int)row["GIM_GalleryId"],
                defaultImageId = Utils.GetValueOrDefault<int?>(row["GIM_DefaultImageId"], default(int?)),
                title = Utils.GetValueOrDefault<string>(row["GAL_Title"], null),
                description = Utils.GetValueOrDefault<string>(row["GAL_Description"], null),
                isVisible = (bool)row["GIM_IsVisible"],
                galleryOptions = GalleryOptions.Deserialize(Utils.GetValueOrDefault<string>(row["GIM_Options"], string.Empty)),
                dateModified = (DateTime)row["GIM_DateModified"],
            };
        }

        #endregion

        #endregion
    }
}
