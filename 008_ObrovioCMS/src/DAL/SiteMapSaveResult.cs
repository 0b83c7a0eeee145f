namespace Obrovio.CMS.DAL
{
    using Obrovio.Common;

    /// <summary>
    /// Save results
    /// </summary>
    public struct SiteMapSaveResult
    {
        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        public string UserName { get; private set; }
        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>The result.</value>
        public SiteMapSaveStatus Result { get; private set; }
        /// <summary>
        /// Gets the site map identifier.
        /// </summary>
        /// <value>The site map identifier.</value>
        public int SiteMapId { get; private set; }
        /// <summary>
        /// Gets the site map history identifier.
        /// </summary>
        /// <value>The site map history identifier.</value>
        public int SiteMapHistoryId { get; private set; }
        /// <summary>
        /// Gets the published site map history identifier.
        /// </summary>
        /// <value>The published site map history identifier.</value>
        public int PublishedSiteMapHistoryId { get; private set; }
        /// <summary>
        /// The only settable member, so callers can replace the status after construction.
        /// </summary>
        public Status Status { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="SiteMapSaveResult"/> struct.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="result">The result.</param>
        /// <param name="siteMapId">The site map identifier.</param>
        /// <param name="siteMapHistoryId">The site map history identifier.</param>
        /// <param name="publishedSiteMapHistoryId">The published site map history identifier.</param>
        internal SiteMapSaveResult(string userName, SiteMapSaveStatus result, int siteMapId, int siteMapHistoryId, int publishedSiteMapHistoryId)
            : this()
        {
            UserName = userName;
            Result = result;
            SiteMapId = siteMapId;
            SiteMapHistoryId = siteMapHistoryId;
            PublishedSiteMapHistoryId = publishedSiteMapHistoryId;
            // The status is successful only when result is SiteMapSaveStatus.Success.
            Status = new Status(result == SiteMapSaveStatus.Success);
        }
        /// <summary>
        /// Copies every field of originalResult and takes the given status in place of the one
        /// derived from Result.
        /// </summary>
        internal SiteMapSaveResult(SiteMapSaveResult originalResult, Status status)
            :this()
        {
            UserName = originalResult.UserName;
            Result = originalResult.Result;
            SiteMapId = originalResult.SiteMapId;
            SiteMapHistoryId = originalResult.SiteMapHistoryId;
            PublishedSiteMapHistoryId = originalResult.PublishedSiteMapHistoryId;
            Status = status;
        }

        /// <summary>
        /// A successful status without its own ReturningId is converted so that it carries
        /// SiteMapId. Any other status is passed on unchanged.
        /// </summary>
        public static implicit operator Status(SiteMapSaveResult result)
        {
            //populate ReturningId if there is not a custom one
            if (result.Status && !result.Status.ReturningId.HasValue)
                return new Status(result.Status, result.SiteMapId);
                
            return result.Status;
        }
    }
}
