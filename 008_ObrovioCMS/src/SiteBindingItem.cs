using System;
using Obrovio.CMS.Enums;

namespace Obrovio.CMS
{
    /// <summary>
    /// گزاره به مقدار آیتم بایندینگ برای سایت
    /// شامل تمامی ویژگی ها و متدهای مورد نیاز
    /// می باشد
    /// </summary>
    public class SiteBindingItem
    {
        /// <summary>
        /// یک عدد منفی تصدفی تولید می کند تا در شی سازنده تستفاده شود
        /// </summary>
        static Random rnd = new Random();

        short hostHeaderId;
        short? siteId;
        short order;
        string hostHeader;
        bool isEnabled;
        bool isDefault;
        RedirectMode redirectMode;
        string redirectTo;
        RedirectType redirectType;
        bool isSslRequired;

        /// <summary>
        /// سازنده پیش فرض با ورودی های مورد نیاز بایندینگ
        /// </summary>
        public SiteBindingItem(
            short? siteId,
            short order,
            string hostHeader,
            bool isEnabled,
            bool isDefault,
            RedirectMode redirectMode,
            string redirectTo,
            RedirectType redirectType,
            bool isSslRequired)
        {
            // New, unsaved bindings get a temporary id from -32766 to 0, which keeps them apart
            // from stored positive ids. Random values can repeat, and a value of 0 is possible.
            this.hostHeaderId = Convert.ToInt16(-1 * Convert.ToInt16(rnd.Next(32767)));
            this.siteId = siteId;
            this.order = order;
            this.hostHeader = hostHeader;
            this.isEnabled = isEnabled;
            this.isDefault = isDefault;
            this.redirectMode = redirectMode;
            this.redirectTo = redirectTo;
            this.redirectType = redirectType;
            this.isSslRequired = isSslRequired;
        }
        /// <summary>
        /// Used when loading stored bindings, so the given id is kept as is.
        /// </summary>
        internal SiteBindingItem(
            short hostHeaderId,
            short? siteId,
            short order,
            string hostHeader,
            bool isEnabled,
            bool isDefault,
            RedirectMode redirectMode,
            string redirectTo,
            RedirectType redirectType,
            bool isSslRequired)
        {
            this.hostHeaderId = hostHeaderId;
            this.siteId = siteId;
            this.order = order;
            this.hostHeader = hostHeader;
            this.isEnabled = isEnabled;
            this.isDefault = isDefault;
            this.redirectMode = redirectMode;
            this.redirectTo = redirectTo;
            this.redirectType = redirectType;
            this.isSslRequired = isSslRequired;
        }

        #region "Properties"

        public short HostHeaderId
        {
            get { return hostHeaderId; }
            set { hostHeaderId = value; }
        }
        public short? SiteId
        {
            get { return siteId; }
            set { siteId = value; }
        }
        public short Order
        {
            get { return order; }
            set { order = value; }
        }
        public string HostHeader
        {
            get { return hostHeader; }
            set { hostHeader = value; }
        }
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }
        /// <summary>
        /// آیا این گزاره برای ایجاد لینک مورد استفاده قرار می گیرد یا خیر؟
        /// در صورت استفاده از آن برای ایجاد لینک ورودی که بدون
        /// لینک وارد شده باشد از آن استفاده می شود
        /// </summary>
        public bool IsDefault
        {
            get { return isDefault; }
            set { isDefault = value; }
        }
        public RedirectMode RedirectMode
        {
            get { return redirectMode; }
            set { redirectMode = value; }
        }
        public string RedirectTo
        {
            get { return redirectTo; }
            set { redirectTo = value; }
        }
        public RedirectType RedirectType
        {
            get { return redirectType; }
            set { redirectType = value; }
        }
        public bool IsSslRequired
        {
            get { return isSslRequired; }
            set { isSslRequired = value; }
        }

        #endregion

        public override string ToString()
        {
            return string.Format("{0}({1})", HostHeader, IsEnabled);
        }

        public bool IncludeWildcard
        {
            get
            {
                // A null HostHeader throws here and in CleanHostHeader.
                return hostHeader.StartsWith("*");
            }
        }
        public string CleanHostHeader
        {
            get
            {
                // This drops the leading "*." or, without a dot, the lone "*". For example,
                // "*.example.com" gives "example.com", and a bare "*" gives an empty string.
                if (IncludeWildcard) return hostHeader.Substring(hostHeader.StartsWith("*.") ? 2 : 1);
                else return hostHeader;
            }
        }
    }
}
