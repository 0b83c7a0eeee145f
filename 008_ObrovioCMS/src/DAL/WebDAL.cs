/*
 * Wraps the CMS database routines behind typed C# methods: baskets, coupons, custom style sheets,
 * galleries and their images, languages, orders, service elements, template previews, URL
 * redirects and search. Each public method builds SqlParameter objects from its arguments, turning
 * null values (and, for many strings, empty ones) into DBNull. It then hands them to an inherited
 * helper that runs one stored procedure or selects from one table-valued function in the cms
 * schema. Results come back as an output-parameter ID, a DataTable or a single DataRow. Add and
 * Edit methods often share one AddOrEdit procedure and differ only in whether the key parameter is
 * NULL. The class holds no fields of its own; some removal, restore and read calls accept an
 * optional SqlTransactionContainer so a caller can group them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Data.SqlClient;
using Obrovio.Common.DAL;
using Obrovio.CMS.Enums;
using Obrovio.CMS.Services;

namespace Obrovio.CMS.DAL
{
    /// <summary>
    /// Derives from the generic UniformDatabaseAccess with itself as the type argument;
    /// ExecuteStoredProcedure, GetDataTable and GetSingleRow used throughout come from that base.
    /// Methods here only shape parameters and pick the routine name, so changing a parameter name
    /// or adding one must match the database routine exactly.
    /// </summary>
    public class WebDAL : UniformDatabaseAccess<WebDAL>
    {
        #region Baskets

        /// <summary>
        /// Adds a basket to the database.
        /// </summary>
        /// <param name="sqlXml">XML with the package contents of the basket.</param>
        /// <param name="packageId">Package ID of the package from which a copy will be made to the basket.
        /// Null if there is no package and the basket only contains an empty XML definition.</param>
        /// <returns>ID of the added basket.</returns>
        public Guid Baskets_AddOrEdit(Guid? basketId, int? packageId, SqlXml sqlXml)
        {
            // The output parameter is created first and kept in a local because the same object
            // must be read after the call; the procedure writes the resulting basket ID into it.
            SqlParameter resultIdParameter = SqlParameterEx.CreateOutput("@Result_NewId", SqlDbType.UniqueIdentifier);

            // basketId and packageId are mapped by hand to DBNull when null. A plain null Value on
            // a SqlParameter would leave the parameter unsent, so NULL must be passed explicitly
            // for the procedure to see it. The XML is passed as SqlXml as given.
            ExecuteStoredProcedure(
                "cms.[Baskets_AddOrEdit]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@BasketId", (basketId == null) ? DBNull.Value : (object)basketId),
                new SqlParameter("@PackageId", (packageId == null) ? DBNull.Value : (object)packageId),
                new SqlParameter("@Products", sqlXml),
                resultIdParameter);

            // Reads the Guid the procedure wrote into @Result_NewId; this is the only source of
            // the returned ID, since the method computes nothing itself.
            return SqlParameterEx.GetValue<Guid>(resultIdParameter);
        }

        /// <summary>
        /// Gets a basket from the database.
        /// </summary>
        public DataRow Baskets_Get(Guid basketId)
        {
            // Selects from a table-valued function with the ID as argument and returns one row
            // through GetSingleRow. The second argument is false here, as for every call whose
            // text is a select statement; TemplatePreviews_Get is the one place that passes true
            // with a bare procedure name.
            return GetSingleRow("select * from cms.[Baskets_Get](@BasketId)", false, new SqlParameter("BasketId", basketId));
        }

        #endregion

        #region Coupons

        /// <summary>
        /// Adds a coupon to the database.
        /// </summary>
        public int Coupons_Add(string code, float? discountMonthlyFixed, float? discountMonthlyPercentage, float? discountSetupFixed,
            float? discountSetupPercentage, int count, DateTime dateFrom, DateTime dateTo, int? elementId,
            float? activeIfElementPriceMonthlyAbove, float? activeIfElementPriceSetupAbove, bool isAllowedWithOther)
        {
            // Receives the ID of the new coupon from the procedure after execution.
            SqlParameter resultIdParameter = SqlParameterEx.CreateOutput("@Result_NewId", SqlDbType.Int);

            // Sending @CouponId as NULL tells the shared Coupons_AddOrEdit procedure to insert
            // rather than update. Each optional float and the element ID use the (object)x ??
            // DBNull.Value pattern: boxing an empty nullable yields null, and the ?? then
            // substitutes DBNull. For example, discountSetupFixed = null sends NULL, while 5.0f
            // sends 5.
            ExecuteStoredProcedure(
                "[cms].[Coupons_AddOrEdit]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@CouponId", DBNull.Value),
                new SqlParameter("@Code", code),
                new SqlParameter("@DiscountMonthlyFixed", (object)discountMonthlyFixed ?? DBNull.Value),
                new SqlParameter("@DiscountMonthlyPercentage", (object)discountMonthlyPercentage ?? DBNull.Value),
                new SqlParameter("@DiscountSetupFixed", (object)discountSetupFixed ?? DBNull.Value),
                new SqlParameter("@DiscountSetupPercentage", (object)discountSetupPercentage ?? DBNull.Value),
                new SqlParameter("@Count", count),
                new SqlParameter("@DateFrom", dateFrom),
                new SqlParameter("@DateTo", dateTo),
                new SqlParameter("@ElementId", (object)elementId ?? DBNull.Value),
                new SqlParameter("@ActiveIfElementPriceMonthlyAbove", (object)activeIfElementPriceMonthlyAbove ?? DBNull.Value),
                new SqlParameter("@ActiveIfElementPriceSetupAbove", (object)activeIfElementPriceSetupAbove ?? DBNull.Value),
                new SqlParameter("@IsAllowedWithOther", isAllowedWithOther),
                resultIdParameter);

            // Returns the coupon ID read back from the output parameter; the arguments themselves
            // carry no ID for a new coupon.
            return SqlParameterEx.GetValue<int>(resultIdParameter);
        }

        /// <summary>
        /// Edits a coupon data in the database.
        /// </summary>
        public void Coupons_Edit(int couponId, string code, float? discountMonthlyFixed, float? discountMonthlyPercentage, float? discountSetupFixed,
            float? discountSetupPercentage, int count, DateTime dateFrom, DateTime dateTo, int? elementId,
            float? activeIfElementPriceMonthlyAbove, float? activeIfElementPriceSetupAbove, bool isAllowedWithOther)
        {
            // Declares the same output parameter as Coupons_Add, so both methods send an identical
            // parameter list to the shared procedure. Its value is not read or returned here.
            SqlParameter resultIdParameter = SqlParameterEx.CreateOutput("@Result_NewId", SqlDbType.Int);

            // Passing the real couponId instead of NULL is what makes the shared procedure edit
            // this coupon. All other parameters are mapped exactly as in Coupons_Add, so a change
            // to one method's parameter list usually has to be made in both.
            ExecuteStoredProcedure(
                "[cms].[Coupons_AddOrEdit]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@CouponId", couponId),
                new SqlParameter("@Code", code),
                new SqlParameter("@DiscountMonthlyFixed", (object)discountMonthlyFixed ?? DBNull.Value),
                new SqlParameter("@DiscountMonthlyPercentage", (object)discountMonthlyPercentage ?? DBNull.Value),
                new SqlParameter("@DiscountSetupFixed", (object)discountSetupFixed ?? DBNull.Value),
                new SqlParameter("@DiscountSetupPercentage", (object)discountSetupPercentage ?? DBNull.Value),
                new SqlParameter("@Count", count),
                new SqlParameter("@DateFrom", dateFrom),
                new SqlParameter("@DateTo", dateTo),
                new SqlParameter("@ElementId", (object)elementId ?? DBNull.Value),
                new SqlParameter("@ActiveIfElementPriceMonthlyAbove", (object)activeIfElementPriceMonthlyAbove ?? DBNull.Value),
                new SqlParameter("@ActiveIfElementPriceSetupAbove", (object)activeIfElementPriceSetupAbove ?? DBNull.Value),
                new SqlParameter("@IsAllowedWithOther", isAllowedWithOther),
                resultIdParameter);
        }

        /// <summary>
        /// Gets all coupons.
        /// </summary>
        public DataTable Coupons_Get()
        {
            // Reads every row the Coupons_Get function returns, with no filter parameters.
            return GetDataTable("select * from [cms].[Coupons_Get]()", false);
        }

        /// <summary>
        /// Removes a coupon from the database.
        /// </summary>
        public void Coupons_Remove(int couponId)
        {
            // Only the ID is sent; what removal means for stored data is decided inside the
            // procedure.
            ExecuteStoredProcedure(
                "[cms].[Coupons_Remove]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@CouponId", couponId));
        }

        /// <summary>
        /// Increments the number of uses of multiple coupons.
        /// </summary>
        public void Coupons_Use(SqlXml couponsXml)
        {
            // The coupons to count are passed as one XML value built by the caller, so a single
            // call covers several coupons at once.
            ExecuteStoredProcedure(
                "[cms].[Coupons_Use]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@CouponsXml", couponsXml));
        }

        #endregion

        #region CustomStyleSheets

        /// <summary>
        /// Adds a custom style sheet.
        /// </summary>
        /// <returns>Style ID of the added custom style sheet.</returns>
        public int CustomStyleSheets_Add(int? rootStyleId, string name, string value, int userId)
        {
            // Receives the style ID of the newly added sheet.
            SqlParameter resultIdParameter = SqlParameterEx.CreateOutput("@Result_NewId", SqlDbType.Int);

            // An empty or null value string is stored as NULL rather than an empty string, and a
            // missing rootStyleId is sent as NULL. Name is passed unchanged.
            ExecuteStoredProcedure(
                "[cms].[CustomStyleSheets_Add]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@RootStyleId", (object)rootStyleId ?? DBNull.Value),                
                new SqlParameter("@Name", name),
                new SqlParameter("@Value", String.IsNullOrEmpty(value) ? DBNull.Value : (object)value),
                new SqlParameter("@UserId", userId),
                resultIdParameter);
                   
            // Returns the new style ID written by the procedure into @Result_NewId.
            return SqlParameterEx.GetValue<int>(resultIdParameter);
        }
        
        /// <summary>
        /// Gets non-deleted custom style sheets.
        /// </summary>
        public DataTable CustomStyleSheets_Get()
        {
            // Returns the rows of the CustomStyleSheets_Get function with no parameters.
            return GetDataTable("select * from [cms].[CustomStyleSheets_Get]()", false);
        }
        
        /// <summary>
        /// Gets history data of a custom style sheet.
        /// </summary>
        public DataTable CustomStyleSheets_GetHistory(int rootStyleId)
        {
            // Takes the root style ID, which groups a sheet's versions, and returns all rows the
            // history function yields for it.
            return GetDataTable("select * from [cms].[CustomStyleSheets_GetHistory](@RootStyleId)", false, new SqlParameter("@RootStyleId", rootStyleId));
        }
        
        /// <summary>
        /// Removes a custom style sheet.
        /// </summary>
        public void CustomStyleSheets_Remove(
            int styleId, 
            int userId, 
            string login, 
            int clientIp, 
            bool permanent, 
            SqlTransactionContainer transaction = null)
        {
            // Uses the base overload that takes a transaction. The transaction argument defaults
            // to null and is passed straight through, so callers can run this removal inside a
            // wider unit of work. The user ID, login and client IP are sent alongside the style
            // ID, and permanent chooses between the two kinds of removal.
            ExecuteStoredProcedure(
                "[cms].[CustomStyleSheets_Remove]",
                transaction,
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@StyleId", styleId),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@UserLogin", login),
                new SqlParameter("@ClientIp", clientIp),
                new SqlParameter("@Permanent", permanent));
        }
        
        /// <summary>
        /// Restores a custom style sheet previously removed (by a non-permanent removal).
        /// </summary>
        public void CustomStyleSheets_Restore(int styleId)
        {
            // Sends only the style ID; the procedure performs the restore.
            ExecuteStoredProcedure(
                "[cms].[CustomStyleSheets_Restore]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@StyleId", styleId));
        }
        
        /// <summary>
        /// Rolls back a custom style sheet to its previous version.
        /// </summary>
        public void CustomStyleSheets_Rollback(int styleId, int userId)
        {
            // Sends the user ID and style ID; which version becomes current is decided in the
            // procedure.
            ExecuteStoredProcedure(
                "[cms].[CustomStyleSheets_Rollback]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@StyleId", styleId));
        }

        #endregion

        #region Galleries

        /// <summary>
        /// Creates a gallery for a tree item with every other field NULL and visibility on, through
        /// the same procedure Galleries_Edit uses. Unlike Galleries_Edit, it reads back no ID.
        /// </summary>
        public void Galleries_Add(int treeItemId)
        {
            ExecuteStoredProcedure(
                "[cms].[Galleries_AddOrEdit]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@TreeItemId", treeItemId),
                new SqlParameter("@GalleryId", DBNull.Value),
                new SqlParameter("@DefaultImageId", DBNull.Value),
                new SqlParameter("@LanguageId", DBNull.Value),
                new SqlParameter("@Title", DBNull.Value),
                new SqlParameter("@Description", DBNull.Value),
                new SqlParameter("@IsVisible", true),
                new SqlParameter("@Options", DBNull.Value));
        }
        
        /// <summary>
        /// Adds or edits a gallery's data in the database.
        /// Bypasses versioning algorithm.
        /// </summary>
        /// <returns>IDs of the added/updated gallery.</returns>
        public int Galleries_Edit(int treeItemId, int galleryId, int? defaultImageId, int languageId,
            string title, string description, bool isVisible, XmlReader options, DateTime dateModified)
        {            
            // Built by hand as an InputOutput int parameter so the same @GalleryId carries the
            // given ID in and the procedure's resulting ID back out.
            SqlParameter paramId = new SqlParameter() { ParameterName = "@GalleryId", Direction = ParameterDirection.InputOutput, SqlDbType = SqlDbType.Int, Value = galleryId };

            // Empty title or description strings become NULL. A null options reader becomes NULL;
            // otherwise the XmlReader is wrapped in SqlXml so the XML is sent as a typed value.
            ExecuteStoredProcedure(
                "[cms].[Galleries_AddOrEdit]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@TreeItemId", treeItemId),
                paramId,
                new SqlParameter("@DefaultImageId", (object)defaultImageId ?? DBNull.Value),
                new SqlParameter("@LanguageId", languageId),
                new SqlParameter("@Title", String.IsNullOrEmpty(title) ? DBNull.Value : (object)title),
                new SqlParameter("@Description", String.IsNullOrEmpty(description) ? DBNull.Value : (object)description),
                new SqlParameter("@IsVisible", isVisible),
                new SqlParameter("@Options", (options == null) ? DBNull.Value : (object)new SqlXml(options)));

            // Reads the value left in @GalleryId after execution; if the procedure does not change
            // it, this is the galleryId passed in. Convert.ToInt32 throws if the value comes back
            // as DBNull.
            return Convert.ToInt32(paramId.Value);
        }

        /// <summary>
        /// Gets non-deleted gallery's data by its tree item's ID.
        /// The last input parameter specifies whether the deleted ones should be returned too.
        /// </summary>
        public DataTable Galleries_Get(int treeItemId, int languageId, bool includeDeleted = false)
        {
            // The includeDeleted flag is forwarded as a third function argument; with the default
            // false the caller gets the non-deleted rows.
            return GetDataTable("select * from [cms].[Galleries_Get](@TreeItemId, @LanguageId, @IncludeDeleted)", false,
                new SqlParameter("@TreeItemId", treeItemId),
                new SqlParameter("@LanguageId", languageId),
				new SqlParameter("@IncludeDeleted", includeDeleted));
        }

        /// <summary>
        /// Gets gallery data for all tree items in relevant language.
        /// The second input parameter specifies whether the deleted ones should be returned too.
        /// </summary>
        public DataTable Galleries_GetAll(int languageId, bool includeDeleted = false)
        {
            // Same as Galleries_Get but without a tree item filter, covering every tree item for
            // the given language.
            return GetDataTable("select * from [cms].[Galleries_GetAll](@LanguageId, @IncludeDeleted)", false,
                new SqlParameter("@LanguageId", languageId),
                new SqlParameter("@IncludeDeleted", includeDeleted));
        }

        /// <summary>
        /// Removes a gallery.
        /// </summary>
        /// <param name="permanent">Whether remove should be permanent.</param>
        public void Galleries_Remove(
            int galleryId,
            int userId,
            string login,
            int clientIp,
            string galleryLocation,
            string imagesLocation,
            DateTime dateDeleted,
            bool permanent,
            SqlTransactionContainer transaction = null)
        {
            // Runs inside the optional transaction like the other removals. The gallery and images
            // locations and dateDeleted are passed with the user details, so the procedure has
            // both the paths and the removal time. Galleries_Multiple_Restore also takes a
            // deletion DateTime, together with a tree item ID.
            ExecuteStoredProcedure(
                "[cms].[Galleries_Remove]",
                transaction,
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@GalleryId", galleryId),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@UserLogin", login),
                new SqlParameter("@ClientIp", clientIp),
                new SqlParameter("@GalleryLocation", galleryLocation),
                new SqlParameter("@ImagesLocation", imagesLocation),
                new SqlParameter("@DateDeleted", dateDeleted),
                new SqlParameter("@Permanent", permanent));
        }

        /// <summary>
        /// Restores a gallery (and its images) previously removed (by a non-permanent removal).
        /// </summary>
        public void Galleries_Restore(int galleryId)
        {
            // Sends only the gallery ID to the restore procedure.
            ExecuteStoredProcedure(
                "[cms].[Galleries_Restore]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@GalleryId", galleryId));
        }

        /// <summary>
        /// Restores multiple galleries (and their images) previously removed (by a non-permanent removal).
        /// </summary>
        public void Galleries_Multiple_Restore(
            int treeItemId,
            DateTime dateDeleted,
            SqlTransactionContainer transaction = null)
        {
            // Identifies the galleries to restore by tree item and the DateTime given, rather than
            // by gallery ID, and can join the caller's transaction.
            ExecuteStoredProcedure(
                "[cms].[Galleries_Multiple_Restore]",
                transaction,
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@TreeItemId", treeItemId),
                new SqlParameter("@DateDeleted", dateDeleted));
        }

        #endregion

        #region GalleryImages

        /// <summary>
        /// Adds a gallery's image to the database.
        /// </summary>
        /// <returns>IDs of the added image.</returns>
        public int GalleryImages_Add(
            int treeItemId,
            int galleryId,
            string thumbA,
            bool? insertAtStart,
            short? width,
            short? height,
            string sdVideoSource,
            string hdVideoSource,
            bool? enableSharingInSocialNetworks,
            bool? isFullScreenAvailable,
            bool? shouldStartInHd,
            DateTime dateAdded)
        {
            // Receives the ID of the newly added image.
            SqlParameter resultIdParameter = SqlParameterEx.CreateOutput("@Result_NewId", SqlDbType.Int);

            // ImageId NULL selects the insert path of the shared procedure. Only ThumbA, width,
            // height, video sources, the three flags and dateAdded carry real values; order, other
            // thumbnails, language, title and description are NULL. Video sources are NULL only
            // when null, so an empty string is sent as empty. The three flag parameters are given
            // SqlDbType.Bit explicitly, so they are typed even when their value is DBNull. No
            // @IsVisible or @DateModified is sent here.
            ExecuteStoredProcedure(
                "[cms].[GalleryImages_AddOrEdit]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@ImageId", DBNull.Value),
                new SqlParameter("@TreeItemId", treeItemId),
                new SqlParameter("@GalleryId", galleryId),
                new SqlParameter("@Order", DBNull.Value),
                new SqlParameter("@ThumbA", thumbA),
                new SqlParameter("@ThumbB", DBNull.Value),
                new SqlParameter("@ThumbC", DBNull.Value),
                new SqlParameter("@BackgroundColor", DBNull.Value),
                new SqlParameter("@IsAutoGenerated", DBNull.Value),
                new SqlParameter("@LanguageId", DBNull.Value),
                new SqlParameter("@Title", DBNull.Value),
                new SqlParameter("@Description", DBNull.Value),
                new SqlParameter("@InsertAtStart", insertAtStart.HasValue ? (object)insertAtStart.Value : DBNull.Value),
                new SqlParameter("@Width", (object)width ?? DBNull.Value),
                new SqlParameter("@Height", (object)height ?? DBNull.Value),
                new SqlParameter("@SdVideoSource", sdVideoSource == null
                    ? DBNull.Value
                    : (object)sdVideoSource),
                new SqlParameter("@HdVideoSource", hdVideoSource == null
                    ? DBNull.Value
                    : (object)hdVideoSource),
                new SqlParameter("@EnableSharingInSocialNetworks", (object)enableSharingInSocialNetworks ?? DBNull.Value) { DbType = DbType.Boolean, SqlDbType = SqlDbType.Bit },
                new SqlParameter("@IsFullScreenAvailable", (object)isFullScreenAvailable ?? DBNull.Value) { DbType = DbType.Boolean, SqlDbType = SqlDbType.Bit },
                new SqlParameter("@ShouldStartInHd", (object)shouldStartInHd ?? DBNull.Value) { DbType = DbType.Boolean, SqlDbType = SqlDbType.Bit },
                new SqlParameter("@DateAdded", dateAdded),
                resultIdParameter);

            // Returns the image ID written into @Result_NewId.
            return SqlParameterEx.GetValue<int>(resultIdParameter);
        }

        /// <summary>
        /// Edits an image's data in the database.
        /// Bypasses versioning algorithm.
        /// </summary>
        public void GalleryImages_Edit(
            int imageId,
            int galleryId,
            int order,
            string thumbB,
            string thumbC,
            string backgroundColor,
            bool? isAutoGenerated,
            int? languageId,
            string title,
            string description,
            short? width,
            short? height,
            bool isVisible,
            string sdVideoSource,
            string hdVideoSource,
            bool? enableSharingInSocialNetworks,
            bool? isFullScreenAvailable,
            bool? shouldStartInHd,
            DateTime dateModified)
        {
            // Declared to match the shared procedure's parameter list; its value is not returned
            // by this method.
            SqlParameter resultIdParameter = SqlParameterEx.CreateOutput("@Result_NewId", SqlDbType.Int);

            // The real imageId selects the edit path. @TreeItemId, @ThumbA and @InsertAtStart are
            // NULL and @DateModified replaces the @DateAdded used by GalleryImages_Add, so the two
            // methods send different parameter sets. Thumbnails, background colour, title and
            // description turn empty strings into NULL, while the video sources do so only for
            // null. The three flags here get no explicit SqlDbType.
            ExecuteStoredProcedure(
                "[cms].[GalleryImages_AddOrEdit]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@ImageId", imageId),
                new SqlParameter("@TreeItemId", DBNull.Value),
                new SqlParameter("@GalleryId", galleryId),
                new SqlParameter("@Order", order),
                new SqlParameter("@ThumbA", DBNull.Value),
                new SqlParameter("@ThumbB", String.IsNullOrEmpty(thumbB) ? DBNull.Value : (object)thumbB),
                new SqlParameter("@ThumbC", String.IsNullOrEmpty(thumbC) ? DBNull.Value : (object)thumbC),
                new SqlParameter("@BackgroundColor", String.IsNullOrEmpty(backgroundColor) ? DBNull.Value : (object)backgroundColor),
                new SqlParameter("@IsAutoGenerated", (object)isAutoGenerated ?? DBNull.Value),
                new SqlParameter("@LanguageId", (object)languageId ?? DBNull.Value),
                new SqlParameter("@Title", String.IsNullOrEmpty(title) ? DBNull.Value : (object)title),
                new SqlParameter("@Description", String.IsNullOrEmpty(description) ? DBNull.Value : (object)description),
                new SqlParameter("@Width", (object)width ?? DBNull.Value),
                new SqlParameter("@Height", (object)height ?? DBNull.Value),
                new SqlParameter("@InsertAtStart", DBNull.Value),
                new SqlParameter("@IsVisible", isVisible),
                new SqlParameter("@SdVideoSource", sdVideoSource == null
                    ? DBNull.Value
                    : (object)sdVideoSource),
                new SqlParameter("@HdVideoSource", hdVideoSource == null
                    ? DBNull.Value
                    : (object)hdVideoSource),
                new SqlParameter("@EnableSharingInSocialNetworks", (object)enableSharingInSocialNetworks ?? DBNull.Value),
                new SqlParameter("@IsFullScreenAvailable", (object)isFullScreenAvailable ?? DBNull.Value),
                new SqlParameter("@ShouldStartInHd", (object)shouldStartInHd ?? DBNull.Value),
                new SqlParameter("@DateModified", dateModified),
                resultIdParameter);
        }
        
        /// <summary>
        /// Gets non-deleted gallery image data (combines versioned and non-versioned tables).
        /// Input parameter specifies whether the deleted ones should be returned too.
        /// </summary>
        public DataTable GalleryImages_Get(int treeItemId, int languageId, bool includeDeleted = false, SqlTransactionContainer transaction = null)
        {
            // Passes the optional transaction to GetDataTable ahead of the false flag, so this
            // read can see uncommitted changes made in the same transaction.
            return GetDataTable("select * from [cms].[GalleryImages_Get](@TreeItemId, @LanguageId, @IncludeDeleted)", transaction,
                false,
                new SqlParameter("@TreeItemId", treeItemId),
                new SqlParameter("@LanguageId", languageId),
                new SqlParameter("@IncludeDeleted", includeDeleted));
        }
        
        /// <summary>
        /// Gets non-deleted gallery image data (combines versioned and non-versioned tables).
        /// Input parameter specifies whether the deleted ones should be returned too.
        /// </summary>
        public DataTable GalleryImages_GetAll(int languageId, bool includeDeleted = false, SqlTransactionContainer transaction = null)
        {
            // Same as the tree-item overload of GalleryImages_Get but for every tree item in the
            // language, also able to join a transaction.
            return GetDataTable("select * from [cms].[GalleryImages_GetAll](@LanguageId, @IncludeDeleted)", transaction,
                false,
                new SqlParameter("@LanguageId", languageId),
                new SqlParameter("@IncludeDeleted", includeDeleted));
        }
        
        /// <summary>
        /// Gets non-deleted gallery image data (combines versioned and non-versioned tables).
        /// Input parameter specifies whether the deleted ones should be returned too.
        /// </summary>
        public DataTable GalleryImages_Get(int treeItemId, int languageId, int galleryId, bool includeDeleted = false)
        {
            // Reuses the GalleryImages_Get function and narrows its rows with a WHERE on the
            // GIM_GalleryId column. For example, galleryId 7 returns only the images of gallery 7
            // under that tree item. This overload has no transaction parameter.
            return GetDataTable("select * from [cms].[GalleryImages_Get](@TreeItemId, @LanguageId, @IncludeDeleted) WHERE GIM_GalleryId = @GalleryId", false,
                new SqlParameter("@TreeItemId", treeItemId),
                new SqlParameter("@LanguageId", languageId),
				new SqlParameter("@IncludeDeleted", includeDeleted),
                new SqlParameter("@GalleryId", galleryId));
        }

        /// <summary>
        /// Moves a gallery image.
        /// </summary>
        public void GalleryImages_Move(int imageId, bool up)
        {
            // The up flag picks the direction; the new position is computed inside the procedure.
            ExecuteStoredProcedure(
                "[cms].[GalleryImages_Move]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@ImageId", imageId),
                new SqlParameter("@Up", up));
        }

        /// <summary>
        /// Removes a gallery image.
        /// </summary>
        /// <param name="permanent">Whether remove should be permanent.</param>
        public void GalleryImages_Remove(
            int imageId,
            int userId,
            string login,
            int clientIp,
            string location,
            bool permanent,
            SqlTransactionContainer transaction = null)
        {
            // Optional transaction as in the other removals. location is sent with the user
            // details, and permanent chooses the kind of removal.
            ExecuteStoredProcedure(
                "[cms].[GalleryImages_Remove]",
                transaction,
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@ImageId", imageId),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@UserLogin", login),
                new SqlParameter("@ClientIp", clientIp),
                new SqlParameter("@Location", location),
                new SqlParameter("@Permanent", permanent));
        }
        
        /// <summary>
        /// Restores a gallery image previously removed.
        /// </summary>
        public void GalleryImages_Restore(int imageId)
        {
            // Sends only the image ID to the restore procedure.
            ExecuteStoredProcedure(
                "[cms].[GalleryImages_Restore]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@ImageId", imageId));
        }

        /// <summary>
        /// Moves multiple gallery images.
        /// </summary>
        public void GalleryImages_Multiple_Move(List<int> imageIds, int galleryId, int firstImageOrder)
        {
            // The ID list is turned into XML by ImageIds_ToXml and sent as SqlXml through an
            // XElement reader, with the target gallery and the order value for the first image. A
            // null list throws when the query in ImageIds_ToXml enumerates it; an empty list sends
            // a root element with no children.
            ExecuteStoredProcedure(
                "[cms].[GalleryImages_Multiple_Move]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@ImageIds", new SqlXml(ImageIds_ToXml(imageIds).CreateReader())),
                new SqlParameter("@GalleryId", galleryId),
                new SqlParameter("@FirstImageOrder", firstImageOrder));
        }

        /// <summary>
        /// Builds a Gallery_Ids root element holding one Gallery_Id child per ID.
        /// </summary>
        private XElement GalleryIds_ToXml(IEnumerable<int> galleryIds)
        {
            // Keeps the input order. For example, IDs 4 and 9 produce Gallery_Ids with children
            // Gallery_Id 4 and Gallery_Id 9.
            return new XElement("Gallery_Ids", from pp in galleryIds select new XElement("Gallery_Id", pp));
        }
        /// <summary>
        /// Builds the GalleryImage_Ids XML read by GalleryImages_Multiple_Move; element names must
        /// match what the procedure parses.
        /// </summary>
        private XElement ImageIds_ToXml(IEnumerable<int> imageIds)
        {
            // Keeps the list order, so the image order chosen by the caller reaches the procedure.
            // For example, [3, 5] becomes GalleryImage_Ids containing GalleryImage_Id 3 followed
            // by GalleryImage_Id 5.
            return new XElement("GalleryImage_Ids", from pp in imageIds select new XElement("GalleryImage_Id", pp));
        }

        #endregion

        #region Languages

        /// <summary>
        /// Gets multi-language settings data.
        /// </summary>
        public DataTable Languages_Get()
        {
            // Returns all rows of the Languages_Get function with no parameters.
            return GetDataTable("select * from [cms].[Languages_Get]()", false);
        }

        #endregion

        #region Orders

        /// <summary>
        /// Adds a new order to database
        /// </summary>
        public Guid Orders_Add(Guid? ownerId, int? packageId, SqlXml sqlXml, Guid id)
        {
            // The order's ID is chosen by the caller and sent as input. A missing owner or package
            // becomes NULL, and the data XML is passed as given.
            ExecuteStoredProcedure(
                "cms.[Orders_Add]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@OwnerId", ownerId ?? (object)DBNull.Value),
                new SqlParameter("@PackageId", packageId ?? (object)DBNull.Value),
                new SqlParameter("@Data", sqlXml),
                new SqlParameter("@Id", id));

            // Returns the same id that was passed in; no value is read back from the database.
            return id;
        }

        /// <summary>
        /// Gets an order.
        /// </summary>
        public DataRow Orders_Get(Guid orderId)
        {
            // Reads one order row through the table-valued function, as Baskets_Get does for
            // baskets.
            return GetSingleRow("select * from cms.[Orders_Get](@OrderId)", false, new SqlParameter("OrderId", orderId));
        }

        /// <summary>
        /// Sets the order as finished.
        /// </summary>
        public void Orders_SetFinished(Guid orderId)
        {
            // Sends only the order ID to mark it finished.
            ExecuteStoredProcedure(
                "cms.[Orders_SetFinished]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@OrderId", orderId));
        }

        /// <summary>
        /// Sets the payment info data for an order.
        /// </summary>
        public void Orders_SetPaymentInfo(Guid orderId, bool isOk, string info)
        {
            // Records the payment outcome flag and the info text for the order; info is passed
            // unchanged with no empty-to-NULL mapping.
            ExecuteStoredProcedure(
                "cms.Orders_SetPaymentInfo",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@OrderId", orderId),
                new SqlParameter("@IsOk", isOk),
                new SqlParameter("@Info", info));
        }

        #endregion

        #region Services

        /// <summary>
        /// Adds a service element to database.
        /// </summary>
        public int Services_Add(
            int userId,
            int? parentId,
            ServiceElementType type,
            bool isVisible,
            bool? isMultiSelect,
            bool? isDefault,
            bool? isCollapsed,
            int? linkToElementId)
        {
            // Receives the new element's ID through @Result_NewElementId, a different name from
            // the @Result_NewId used elsewhere.
            SqlParameter resultIdParameter = SqlParameterEx.CreateOutput("@Result_NewElementId", SqlDbType.Int);

            // ElementId NULL selects the add path. The enum is cast to int for @TypeId, and each
            // optional bool or int becomes NULL when empty.
            ExecuteStoredProcedure(
                "[cms].[Services_AddOrEdit]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@ElementId", DBNull.Value),
                new SqlParameter("@ParentId", parentId.HasValue ? (object)parentId.Value : DBNull.Value),
                new SqlParameter("@TypeId", (int)type),
                new SqlParameter("@IsVisible", isVisible),
                new SqlParameter("@IsMultiSelect", isMultiSelect.HasValue ? (object)isMultiSelect.Value : DBNull.Value),
                new SqlParameter("@IsDefault", isDefault.HasValue ? (object)isDefault.Value : DBNull.Value),
                new SqlParameter("@IsCollapsed", (object)isCollapsed ?? DBNull.Value),
                new SqlParameter("@LinkToElementId", linkToElementId.HasValue ? (object)linkToElementId.Value : DBNull.Value),
                resultIdParameter);

            // Returns the new element ID from the output parameter.
            return SqlParameterEx.GetValue<int>(resultIdParameter);
        }

        /// <summary>
        /// Edits an existing service element in database.
        /// </summary>
        public void Services_Edit(
            int userId,
            int elementId,
            bool? isMultiSelect,
            bool? isDefault,
            bool? isCollapsed,
            int? linkToElementId)
        {
            // Declared to match the procedure's parameters; the method returns nothing.
            SqlParameter resultIdParameter = SqlParameterEx.CreateOutput("@Result_NewElementId", SqlDbType.Int);

            // ParentId, TypeId and IsVisible are always NULL here, so an edit cannot change an
            // element's parent, type or visibility; visibility has its own method,
            // Services_SetVisible. Only the multi-select, default, collapsed and link values are
            // sent.
            ExecuteStoredProcedure(
                "[cms].[Services_AddOrEdit]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@ElementId", elementId),
                new SqlParameter("@ParentId", DBNull.Value),
                new SqlParameter("@TypeId", DBNull.Value),
                new SqlParameter("@IsVisible", DBNull.Value),
                new SqlParameter("@IsMultiSelect", isMultiSelect.HasValue ? (object)isMultiSelect.Value : DBNull.Value),
                new SqlParameter("@IsDefault", isDefault.HasValue ? (object)isDefault.Value : DBNull.Value),
                new SqlParameter("@IsCollapsed", (object)isCollapsed ?? DBNull.Value),
                new SqlParameter("@LinkToElementId", linkToElementId.HasValue ? (object)linkToElementId.Value : DBNull.Value),
                resultIdParameter);
        }

        /// <summary>
        /// Gets all service elements from database.
        /// </summary>
        public DataTable Services_Get()
        {
            // Returns all service element rows with no filter.
            return GetDataTable("select * from [cms].[Services_Get]()", false);
        }

        /// <summary>
        /// Removes a service element from database.
        /// </summary>
        public void Services_Remove(int userId, int elementId)
        {
            // Sends the acting user with the element ID, as the other service element writes do.
            ExecuteStoredProcedure(
                "[cms].[Services_Remove]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@ElementId", elementId));
        }

        /// <summary>
        /// Changes the visible flag of a service element from database.
        /// </summary>
        public void Services_SetVisible(int userId, int elementId, bool isVisible)
        {
            // Changes only the visible flag, which Services_Edit never sends.
            ExecuteStoredProcedure(
                "[cms].[Services_SetVisible]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@ElementId", elementId),
                new SqlParameter("@IsVisible", isVisible));
        }
        
        #endregion

        #region Services_Discounts

        /// <summary>
        /// Writes one element's discount for one language. The discount object must not be null,
        /// since each of its four optional amounts is read directly; each becomes NULL when it has
        /// no value.
        /// </summary>
        public void Services_Discounts_AddOrEdit(
            int userId, 
            int elementId,
            int languageId,
            ServiceElementDiscount discount)
        {
            // The four discount fields map one to one onto the fixed and percentage amounts for
            // monthly and setup fees; for example, MonthlyPercentage 10 with the others empty
            // sends 10 and three NULLs.
            ExecuteStoredProcedure(
                "[cms].[Services_Discounts_AddOrEdit]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@ElementId", elementId),
                new SqlParameter("@LanguageId", languageId),
                new SqlParameter("@MonthlyFixed", discount.MonthlyFixed.HasValue ? (object)discount.MonthlyFixed.Value : DBNull.Value),
                new SqlParameter("@MonthlyPercentage", discount.MonthlyPercentage.HasValue ? (object)discount.MonthlyPercentage.Value : DBNull.Value),
                new SqlParameter("@SetupFixed", discount.SetupFixed.HasValue ? (object)discount.SetupFixed.Value : DBNull.Value),
                new SqlParameter("@SetupPercentage", discount.SetupPercentage.HasValue ? (object)discount.SetupPercentage.Value : DBNull.Value));
        }

        #endregion

        #region Services_Languages

        /// <summary>
        /// Gets all data of service elements in all languages from database.
        /// </summary>
        public DataTable Services_Languages_Get()
        {
            // Returns every element's rows for every language with no parameters.
            return GetDataTable("select * from [cms].[Services_Languages_Get]()", false);
        }

        /// <summary>
        /// Adds a service element's data in a language to database.
        /// </summary>
        public void Services_Languages_AddOrEdit(
            int userId,
            int elementId,
            int languageId,
            string name,
            string description,
            float? feeSetup,
            float? feeMonthly,
            string shortName,
            bool? isVisibleInSummaryBox,
            string image,
            string url,
            string urlCaption)
        {
            // Name is sent unchanged, while description, short name, image, URL and URL caption
            // turn empty strings into NULL. The two fees and the summary-box flag become NULL when
            // they have no value.
            ExecuteStoredProcedure(
                "[cms].[Services_Languages_AddOrEdit]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@ElementId", elementId),
                new SqlParameter("@LanguageId", languageId),
                new SqlParameter("@Name", name),
                new SqlParameter("@Description", String.IsNullOrEmpty(description) ? DBNull.Value : (object)description),
                new SqlParameter("@FeeSetup", feeSetup.HasValue ? (object)feeSetup.Value : DBNull.Value),
                new SqlParameter("@FeeMonthly", feeMonthly.HasValue ? (object)feeMonthly.Value : DBNull.Value),
                new SqlParameter("@ShortName", String.IsNullOrEmpty(shortName) ? DBNull.Value : (object)shortName),
                new SqlParameter("@IsVisibleInSummaryBox", isVisibleInSummaryBox.HasValue ? (object)isVisibleInSummaryBox.Value : DBNull.Value),
                new SqlParameter("@Image", String.IsNullOrEmpty(image) ? DBNull.Value : (object)image),
                new SqlParameter("@Url", String.IsNullOrEmpty(url) ? DBNull.Value : (object)url),
                new SqlParameter("@UrlCaption", String.IsNullOrEmpty(urlCaption) ? DBNull.Value : (object)urlCaption));
        }

        /// <summary>
        /// Adds or edits the custom field of a service element's language to database.
        /// </summary>
        public void Services_Languages_EditCustom(
            int userId,
            int elementId,
            int languageId,
            ServiceElementLanguageCustom custom)
        {
            // A null custom object sends NULL; otherwise its XElement is read through CreateReader
            // and wrapped in SqlXml.
            ExecuteStoredProcedure(
                "[cms].[Services_Languages_EditCustom]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@ElementId", elementId),
                new SqlParameter("@LanguageId", languageId),
                new SqlParameter("@Custom", (custom == null) ? DBNull.Value : (object)new SqlXml(custom.XElement.CreateReader())));
        }

        #endregion

        #region TemplatePreviews

        /// <summary>
        /// Adds/updates a template custom data for preview.
        /// </summary>
        public void TemplatePreviews_AddOrUpdate(Guid temporaryGuid, string serializedData)
        {
            // The expiry is set to five minutes after the current local time (DateTime.Now), so a
            // call at 10:00 stores 10:05. The caller's Guid is the key.
            ExecuteStoredProcedure(
                "[cms].[TemplatePreviews_AddOrUpdate]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@TemporaryGuid", temporaryGuid),
                new SqlParameter("@DateExpires", DateTime.Now.AddMinutes(5)),
                new SqlParameter("@SerializedData", serializedData));
        }

        /// <summary>
        /// Gets a template custom data for preview.
        /// </summary>
        public DataRow TemplatePreviews_Get(Guid temporaryGuid)
        {
            // Here the bare procedure name is passed with true, unlike the select-based reads that
            // pass false, and the single row for the Guid is returned.
            return GetSingleRow("[cms].[TemplatePreviews_Get]", true, new SqlParameter("@TemporaryGuid", temporaryGuid));
        }

        #endregion

        #region UrlRedirects

        /// <summary>
        /// Adds or edits a url redirect to database.
        /// </summary>
        public void UrlRedirects_AddOrEdit(
            int userId,
            int? urlRedirectId,
            string urlSource,
            string urlTarget,
            bool isActive)
        {
            // A null urlRedirectId is sent as NULL and the procedure then takes the add path; a
            // value edits that redirect.
            ExecuteStoredProcedure(
                "[cms].[UrlRedirects_AddOrEdit]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@UrlRedirectId", urlRedirectId.HasValue ? (object)urlRedirectId.Value : DBNull.Value),
                new SqlParameter("@UrlSource", urlSource),
                new SqlParameter("@UrlTarget", urlTarget),
                new SqlParameter("@IsActive", isActive));
        }

        /// <summary>
        /// Gets all url redirects from database.
        /// </summary>
        public DataTable UrlRedirects_Get()
        {
            // Returns all redirect rows with no parameters.
            return GetDataTable("select * from [cms].[UrlRedirects_Get]()", false);
        }

        /// <summary>
        /// Removes a url redirect from database.
        /// </summary>
        public void UrlRedirects_Remove(int userId, int urlRedirectId)
        {
            // Sends the acting user with the redirect ID.
            ExecuteStoredProcedure(
                "[cms].[UrlRedirects_Remove]",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@UrlRedirectId", urlRedirectId));
        }
        #endregion

        #region Search
        /// <summary>
        /// Marked Obsolete, so any remaining caller gets a compiler warning. The search phrase is
        /// rewritten by GetSearchVarForFullTextSearch before it is sent.
        /// </summary>
        [Obsolete]
        public DataTable Search(string searchVar, int languageId)
        {            
            // The rewritten phrase and the language ID are the two arguments of the cms Search
            // function.
            return GetDataTable("SELECT * FROM [cms].[Search] (@SearchVar, @Language)",
                false,
                new SqlParameter("@SearchVar", GetSearchVarForFullTextSearch(searchVar)),
                new SqlParameter("@Language", languageId));
        }

        /// <summary>
        /// Transform input phrase to fulltext query syntax, changes every word as pefic for searching
        /// </summary>
        /// <param name="searchVar">Phrase to be searched;</param>
        /// <returns>Searching phrase in proper syntax for fulltext query.</returns>
        private object GetSearchVarForFullTextSearch(string searchVar)
        {
            // Null, empty or whitespace-only input is returned unchanged, with no quoting or
            // wildcard added.
            if (string.IsNullOrWhiteSpace(searchVar)) return searchVar;

            // Each single quote is doubled before the words are built, so a word like it's becomes
            // it''s in the result.
            string SearchString = searchVar.Replace("'", "''");
            // Splits only on spaces and drops empty pieces, so runs of several spaces yield no
            // empty words; tabs and other whitespace stay inside words.
            string[] SearchWords = SearchString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (SearchWords.Length == 0) return SearchString;

            // The first word becomes a quoted prefix term, for example red becomes "red*".
            StringBuilder sbNewSearchString = new StringBuilder();
            sbNewSearchString.AppendFormat("\"{0}*\"", SearchWords[0]);

            // Every later word is joined with near as another quoted prefix term. For example, red
            // car becomes "red*" near "car*", and a one-word phrase gives just "red*".
            for (int i = 1; i < SearchWords.Length; i++)
            {
                sbNewSearchString.AppendFormat(" near \"{0}*\"", SearchWords[i]);
            }

            // Returned as object to match its use as a SqlParameter value in Search.
            return sbNewSearchString.ToString();
        }
        /// <summary>
        /// Returns the rows of TreeItems_FindUsage for one tree item ID.
        /// </summary>
        public DataTable FindReferences(int TreeItemId)
        {
            // The tree item ID is passed as the function's only argument.
            return GetDataTable("SELECT * FROM cms.TreeItems_FindUsage (@TreeItemId)",
                false,
                new SqlParameter("@TreeItemId", TreeItemId));
        }

        /// <summary>
        /// Returns the rows of File_FindUsage for a file name.
        /// </summary>
        public DataTable FindFileReference(string fileName)
        {
            // The file name is sent unchanged as the function's only argument.
            return GetDataTable("SELECT * FROM cms.File_FindUsage (@FileName)",
                false,
                new SqlParameter("@FileName", fileName));
            }

        #endregion Search
    }
}
