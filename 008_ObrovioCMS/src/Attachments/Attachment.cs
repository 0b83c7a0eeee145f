using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Obrovio.CMS.Attachments;
using Obrovio.CMS.Http;
using Obrovio.CMS.Pages;
using static Obrovio.CMS.Settings.Configuration;
using Obrovio.Common;

namespace Obrovio.CMS.Attachments
{
	/// <summary>
	/// A file attached to a page, stored in a folder per page and language, with titles per
	/// language.
	/// </summary>
	public class Attachment
	{
		int attachmentId;
		int treeItemId;
		int groupId;
		int order;
		string name;
		int? languageId;
		DateTime dateCreated;
		DateTime dateModified;
		bool isVisible;
		Dictionary<int, string> dictLanguages;

		/// <summary>
		/// Retrieves the informations
		/// </summary>
		internal Attachment( int attachmentId, int treeItemId, int groupId, bool isVisible, int order, int? languageId, string name, DateTime dtCreated, DateTime dtModified, int? parentAttachmentId, IEnumerable<KeyValuePair<int, string>> descriptions )
		{
			this.attachmentId = attachmentId;
			this.treeItemId = treeItemId;
			this.languageId = languageId;
			this.name = name;
			ParentAttachmentId = parentAttachmentId;
			dateCreated = dtCreated;
			dateModified = dtModified;

			// A null description list becomes an empty dictionary, so Languages is never null.
			if ( descriptions != null )
				dictLanguages = descriptions.ToDictionary( kvp => kvp.Key, kvp => kvp.Value );
			else
				dictLanguages = new Dictionary<int, string>();


			this.groupId = groupId;
			this.order = order;
			this.isVisible = isVisible;
		}

		/// <summary>
		/// Gets the unique ID of the attachment
		/// </summary>
		public int AttachmentId
		{
			get 
			{ 
				return attachmentId; 
			}
		}

		/// <summary>
		/// Gets the unique ID of the parent tree item
		/// </summary>
		public int TreeItemId
		{
			get 
			{ 
				return treeItemId; 
			}
		}

		/// <summary>
		/// Gets the name of the item (physical file name)
		/// </summary>
		public string Name
		{
			get 
			{ 
				return name; 
			}
            set
            {
                name = value;
            }
		}

		/// <summary>
		/// Gets the ID of the language of the current attachment
		/// </summary>
		public int? LanguageId
		{
			get 
			{ 
				return languageId; 
			}
            set
            {
                languageId = value;
            }
		}

		/// <summary>
		/// Gets the creation date of the attachment
		/// </summary>
		public DateTime DateCreated
		{
			get 
			{ 
				return dateCreated; 
			}
		}

		/// <summary>
		/// Gets the modification date of the attachment
		/// </summary>
		public DateTime DateModified
		{
			get 
			{ 
				return dateModified; 
			}
		}

        /// <summary>
        /// Gets the id of the parent attachment
        /// </summary>
        public int? ParentAttachmentId { get; set; }

        /// <summary>
        /// Gets the appropriate title for the attachment depending on the current HttpContext
        /// </summary>
        /// <param name="httpContext"></param>
        /// <returns></returns>
        public string GetTitle(IHttpContext httpContext)
        {
            string title;
            
            // attemp to retrieve the title from the dictionary
            if (Languages.TryGetValue(httpContext.UserLanguageId ?? Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext), out title) && !string.IsNullOrWhiteSpace(title))
                return title;

            // if the retrieval fails (empty dictionary or invalid null entry), return the filename instead
            return this.Name;
        }

		/// <summary>
		/// Gets the unique id of the attachment group
		/// </summary>
		public int GroupId
		{
			get 
			{ 
				return groupId; 
			}
            set
            {
                groupId = value;
            }
		}

		/// <summary>
		/// Gets the display order of the attachment within the group
		/// </summary>
		public int Order
		{
			get 
			{ 
				return order; 
			}
            set
            {
                order = value;
            }
		}

       

		/// <summary>
		/// Gets all the associated attachment descriptions
		/// </summary>
		public Dictionary<int, string> Languages
		{
			get 
			{ 
				return dictLanguages; 
			}
		}

		/// <summary>
		/// Determines whether a the file exists on the current app server
		/// </summary>
		/// <returns></returns>
        public bool IsAvailable(IHttpContext httpContext)
		{
            return WebUtility.PathExists(Path.Combine(this.BaseServerPath(httpContext), name), httpContext);
		}

		/// <summary>
		/// Gets whether the attachment is visible or not
		/// </summary>
		public bool IsVisible
		{
			get { return isVisible; }
			set { isVisible = value; }
		}

		/// <summary>
		/// Gets the actual, current file server path of the attachment, let that be an image or a resource file
		/// </summary>
        public string BaseServerPath(IHttpContext httpContext)
		{
            // A null language maps to 0, which GetLanguageFolderName turns into the "-" folder.
            return Attachment.GetBasePath(httpContext.MapPath(AppSettings.UploadPath), treeItemId, this.LanguageId.GetValueOrDefault());
		}

		/// <summary>
		/// Gets the extension of the attachment
		/// </summary>
		public string FileExtensions
		{
            // Follows the parent attachment when there is one, so a child reports the parent's
            // extension.
            get { return Path.GetExtension(GetFullInternalPath()).ToLower(); }
		}

        /// <summary>
        /// Gets the full download path
        /// </summary>
        /// <param name="languageId"></param>
        /// <param name="httpContext"></param>
        /// <returns></returns>
        public string GetDownloadPath(int languageId, IHttpContext httpContext)
        {
            var treeItem = Singleton<PagesManager>.Instance.GetPathItem(treeItemId);

            if (treeItem != null)
            {
                var fullPath = treeItem.GetFullPath(languageId, httpContext);

                // A root page path of "/" is dropped so the link does not start with "//".
                if (fullPath == "/")
                    fullPath = string.Empty;

                return string.Format("{0}/{1}/{2}", fullPath, GetLanguageFolderName(languageId), WebUtility.UrlEncode(Singleton<AttachmentsManager>.Instance.GetName(AttachmentId, languageId)));
            }

            return string.Empty;
        }

		/// <summary>
		/// Gets whether the attachment can be renamed or not
		/// </summary>
        /// <param name="targetName"></param>
        /// <returns></returns>
        public bool CanRename(string targetName)
        {
            return CanRename(targetName, LanguageId);
        }

        /// <summary>
        /// Gets whether the attachment can be renamed or not
        /// </summary>
        /// <param name="targetName"></param>
        /// <param name="targetLanguageId"></param>
        /// <returns></returns>
        public bool CanRename(string targetName, int? targetLanguageId)
        {
            // Keeping the same name in the same language is always allowed, ignoring case.
            if (string.Compare(name, targetName, true) == 0 && LanguageId == targetLanguageId)
                return true;

            List<Attachment> files = Singleton<AttachmentsManager>.Instance.GetAttachments(this.TreeItemId, false, false);

            // Any other file on the page with the target name, ignoring case, in the target
            // language blocks the rename.
            foreach (Attachment attachment in files)
                if (attachment.Name.ToLower() == targetName.ToLower() && attachment.LanguageId == targetLanguageId)
                    return false;

            return true;
        }

		/// <summary>
		/// Renames the attachment
		/// </summary>
        /// <param name="targetName"></param>
        /// <param name="httpContext"></param>
        /// <returns></returns>
        public bool Rename(string targetName, IHttpContext httpContext)
        {
			// The name is cleaned first, so the check and the move both use the cleaned name.
			targetName = GetCleanFileName(targetName);
            
			if (CanRename(targetName))
			{
                string fileSource = Path.Combine(this.BaseServerPath(httpContext), name);
                string fileTarget = Path.Combine(this.BaseServerPath(httpContext), targetName);

				// maybe a file with the same name exists... delete it...
				if (string.Compare(fileSource, fileTarget, true) != 0 && WebUtility.PathExists(Path.Combine(this.BaseServerPath(httpContext), targetName), httpContext))
					File.Delete(Path.Combine(this.BaseServerPath(httpContext), targetName));

				File.Move(fileSource, fileTarget);
				
                Name = targetName;
				return true;
			}

			return false;
        }

		/// <summary>
		/// Moves the attachment to the specified language
		/// </summary>
        /// <param name="targetLanguageId"></param>
        /// <param name="httpContext"></param>
        /// <returns></returns>
        public bool ChangeLanguage(int? targetLanguageId, IHttpContext httpContext)
        {
            if (CanRename(name, targetLanguageId))
            {
                string fileSource = Path.Combine(this.BaseServerPath(httpContext), name);

                // The language must change before the target path is built, because the folder
                // depends on it.
                LanguageId = targetLanguageId;

                string fileTarget = Path.Combine(this.BaseServerPath(httpContext), name);

                // maybe a file with the same name exists... delete it...
                if (string.Compare(fileSource, fileTarget, true) != 0 && WebUtility.PathExists(Path.Combine(this.BaseServerPath(httpContext), name), httpContext))
                    File.Delete(Path.Combine(this.BaseServerPath(httpContext), name));

                // The target language folder may not exist yet, and File.Move needs it.
                if (!Directory.Exists(this.BaseServerPath(httpContext)))
                    Directory.CreateDirectory(this.BaseServerPath(httpContext));

                File.Move(fileSource, fileTarget);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the full internal path of the file, not dependant on the current HttpContext
        /// </summary>
        /// <returns></returns>
        internal string GetFullInternalPath()
        {
            // A child attachment uses its parent's file; if the parent is not found, its own path
            // is used.
            if (ParentAttachmentId.HasValue)
            {
                Attachment parentAttachment = Singleton<AttachmentsManager>.Instance.GetAttachment(ParentAttachmentId.Value, true);

                if (parentAttachment != null)
                    return parentAttachment.GetFullInternalPath();
            }

            string path = GetBasePath(AppSettings.DownloadPath, TreeItemId, LanguageId.GetValueOrDefault());

            // Makes the path application-relative, e.g. "/files/12/-" becomes "~/files/12/-".
            if (!path.StartsWith("~"))
                path = "~" + path;

            return Path.Combine(path, Name);
        }

        /// <summary>
        /// Determines whether the file associated with this attachment exists
        /// </summary>
        /// <param name="httpContext"></param>
        /// <returns></returns>
        internal bool FileExists(IHttpContext httpContext)
        {
            return WebUtility.PathExists(GetFullInternalPath(), httpContext);
        }

        /// <summary>
        /// Returns the standardized folder structure
        /// </summary>
        /// <param name="path"></param>
        /// <param name="treeItemId"></param>
        /// <param name="languageId"></param>
        /// <returns></returns>
        public static string GetBasePath(string path, int treeItemId, int languageId)
        {
            // Example: path "up", page 12, language 0 gives "up/12/-".
            return Path.Combine(Path.Combine(path, treeItemId.ToString()), GetLanguageFolderName(languageId));
        }

        /// <summary>
        /// Gets the valid language folder name
        /// </summary>
        /// <param name="languageId"></param>
        /// <returns></returns>
        public static string GetLanguageFolderName(int? languageId)
        {
            // Null or 0 means no language and maps to "-".
            if (languageId.GetValueOrDefault() == 0)
                return "-";

            Language defaultLanguage = Singleton<Languages>.Instance[languageId.GetValueOrDefault()];
            return defaultLanguage.ShortName;
        }

        /// <summary>
        /// Gets a valid and clean version of the specified file name
        /// </summary>
        public static string GetCleanFileName(string fileName)
        {
            // Spaces become underscores before other characters are stripped, e.g. "my file
            // (1).pdf" gives "my_file_1.pdf".
            string cleanFileName = CleanFileName(fileName.Replace(" ", "_"));

            // A leading dot is prefixed, e.g. ".htaccess" becomes "_.htaccess", so the name is not
            // read as an extension alone.
            if (cleanFileName.StartsWith("."))
                cleanFileName = "_" + cleanFileName;

            return cleanFileName;
                
        }

        /// <summary>
        /// Gets a valid and clean version of the specified file name
        /// </summary>
        public static string CleanFileName(string fileName)
        {
            // Keeps only word characters, dots, "@" and "-"; all other characters are removed.
            return Regex.Replace(fileName, @"[^\w\.@-]", string.Empty);
        }

    }
}
