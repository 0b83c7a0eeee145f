using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Obrovio.Common;
using Obrovio.Common.DAL;
using Obrovio.CMS.Enums;
using System.Runtime.CompilerServices;

namespace Obrovio.CMS.Services
{
    /// <summary>
    /// Represent price discount applied to service.
    /// </summary>
    [Serializable]
    public struct ServiceElementDiscount
    {
        private float? monthlyFixed;
        private float? monthlyPercentage;
        private float? setupFixed;
        private float? setupPercentage;

        internal ServiceElementDiscount (DataRow row)
        {
            // Each column arrives as a double and is narrowed to float?. A DBNull column stays
            // null, so IsDiscount can tell "no discount" apart from a discount of zero.
            monthlyFixed = (float?)Utils.GetValueOrDefault<double?>(row["SDI_Monthly_Fixed"], null);
            monthlyPercentage = (float?)Utils.GetValueOrDefault<double?>(row["SDI_Monthly_Percentage"], null);
            setupFixed = (float?)Utils.GetValueOrDefault<double?>(row["SDI_Setup_Fixed"], null);
            setupPercentage = (float?)Utils.GetValueOrDefault<double?>(row["SDI_Setup_Percentage"], null);
        }

        /// <param name="monthlyFixed">If not null, signify amount of monthly discount in fixed amount.</param>
        /// <param name="monthlyPercentage">If not null, signify percentage of monthly discount between 0 = 0% and 1 = 100%.</param>
        /// <param name="setupFixed">If not null, signify amount of setup discount in fixed amount.</param>
        /// <param name="setupPercentage">If not null, signify percentage of setup discount between 0 = 0% and 1 = 100%.</param>
        public ServiceElementDiscount (float? monthlyFixed, float? monthlyPercentage, float? setupFixed, float? setupPercentage)
        {
            this.monthlyFixed = monthlyFixed;
            this.monthlyPercentage = monthlyPercentage;
            this.setupFixed = setupFixed;
            this.setupPercentage = setupPercentage;
        }

        /// <summary>
        /// Returns amount of monthly discount in fixed amount.
        /// </summary>
        public float? MonthlyFixed { get { return monthlyFixed; } }

        /// <summary>
        /// Returns percentage of monthly discount between 0 = 0% and 1 = 100%.
        /// </summary>
        public float? MonthlyPercentage { get { return monthlyPercentage; } }

        /// <summary>
        /// Returns amount of setup discount in fixed amount.
        /// </summary>
        public float? SetupFixed { get { return setupFixed; } }

        /// <summary>
        /// Returns percentage of setup discount between 0 = 0% and 1 = 100%.
        /// </summary>
        public float? SetupPercentage { get { return setupPercentage; } }

        /// <summary>
        /// Gets indicator if discount is applied to fees.
        /// </summary>
        public bool IsDiscount { get { return (monthlyFixed != null) || (monthlyPercentage != null) || (setupFixed != null) || (setupPercentage != null); } }

        /// <summary>
        /// Creates empty discount where is not any discount applied to item.
        /// </summary>
        /// <returns></returns>
        public static ServiceElementDiscount CreateEmpty ()
        {
            // With all four values null, IsDiscount is false. This is the same state as
            // default(ServiceElementDiscount).
            return new ServiceElementDiscount { monthlyFixed = null, monthlyPercentage = null, setupFixed = null, setupPercentage = null, };
        }
    }

    /// <summary>
    /// Content of service element (package/group/item) for specific language
    /// </summary>
    [Serializable]
    public class ServiceElementLanguage
    {
        private int languageId;

        private string name;
        private string description;

        private float? feeSetup;
        private float? feeMonthly;

        private string shortName;
        private bool? isVisibleInSummaryBox;

        private string image;
        private string url;
        private string urlCaption;

        private ServiceElementLanguageCustom custom;

        private ServiceElementDiscount discount;

        private ServiceElementLanguage ()
        {
        }

        public ServiceElementLanguage (int languageId, string name, string description, float? feeSetup, float? feeMonthly,
            string shortName, bool? isVisibleInSummaryBox, string image, string url, string urlCaption, ServiceElementDiscount discount, ServiceElementLanguageCustom custom)
        {
            this.languageId = languageId;

            this.name = name;
            this.description = description;

            this.feeSetup = feeSetup;
            this.feeMonthly = feeMonthly;

            this.shortName = shortName;
            this.isVisibleInSummaryBox = isVisibleInSummaryBox;

            this.image = image;
            this.url = url;
            this.urlCaption = urlCaption;

            this.discount = discount;
            this.custom = custom;
        }

        public ServiceElementLanguage (DataRow row)
        {
            // These two casts throw if the column is DBNull. The optional texts below fall back to
            // string.Empty, while fees and visibility stay null when the column is DBNull.
            languageId = (int)row["LNG_LanguageId"];

            name = (string)row["SLO_Name"];
            description = Utils.GetValueOrDefault<string>(row["SLO_Description"], string.Empty);

            feeSetup = (float?)Utils.GetValueOrDefault<double?>(row["SLO_FeeSetup"], null);
            feeMonthly = (float?)Utils.GetValueOrDefault<double?>(row["SLO_FeeMonthly"], null);

            shortName = Utils.GetValueOrDefault<string>(row["SLO_ShortName"], string.Empty);
            isVisibleInSummaryBox = Utils.GetValueOrDefault<bool?>(row["SLO_IsVisibleInSummaryBox"], null);
            image = Utils.GetValueOrDefault<string>(row["SLO_Image"], string.Empty);
            url = Utils.GetValueOrDefault<string>(row["SLO_Url"], string.Empty);
            urlCaption = Utils.GetValueOrDefault<string>(row["SLO_UrlCaption"], string.Empty);

            // The custom XML is parsed here, so a malformed SLO_Custom value makes the whole row
            // fail to load.
            custom = new ServiceElementLanguageCustom(row);
            discount = new ServiceElementDiscount(row);
        }

        public int LanguageId { get { return languageId; } }

        /// <summary>
        /// Gets name of item for current specific language
        /// </summary>
        public string Name { get { return name; } }

        /// <summary>
        /// Gets description of item
        /// </summary>
        public string Description { get { return description; } }

        /// <summary>
        /// Gets fee for item setup.
        /// </summary>
        public float? FeeSetup { get { return feeSetup; } }

        /// <summary>
        /// Gets monthly fee for item.
        /// </summary>
        public float? FeeMonthly { get { return feeMonthly; } }

        /// <summary>
        /// Gets short name of item.
        /// </summary>
        public string ShortName { get { return shortName; } }

        /// <summary>
        /// Gets indicator if item is visible in services summary box.
        /// </summary>
        public bool? IsVisibleInSummaryBox { get { return isVisibleInSummaryBox; } }

        /// <summary>
        /// Gets link of image pointing to item image.
        /// </summary>
        public string Image { get { return image; } }

        /// <summary>
        /// Gets link of item.
        /// </summary>
        public string Url { get { return url; } }

        /// <summary>
        /// Gets caption of link to item.
        /// </summary>
        public string UrlCaption { get { return urlCaption; } }

        /// <summary>
        /// Gets cusomized values for item.
        /// </summary>
        public ServiceElementLanguageCustom Custom { get { return custom; } }

        /// <summary>
        /// Gets discount applied on current item.
        /// </summary>
        public ServiceElementDiscount Discount { get { return discount; } }

        /// <summary>
        /// Creates empty instance of element
        /// </summary>
        public static ServiceElementLanguage CreateEmpty (int languageId)
        {
            // Unlike the DataRow constructor, this leaves the optional texts null rather than
            // empty, sets name to string.Empty, and never assigns custom, so Custom returns null.
            return new ServiceElementLanguage
            {
                languageId = languageId,

                name = string.Empty,
                description = null,

                feeSetup = null,
                feeMonthly = null,

                shortName = null,
                isVisibleInSummaryBox = null,

                image = null,
                url = null,
                urlCaption = null,

                discount = ServiceElementDiscount.CreateEmpty()
            };
        }
    }

    /// <summary>
    /// Represent customized values of sevice item in XML
    /// </summary>
    [Serializable]
    public class ServiceElementLanguageCustom
    {
        /// <summary>
        /// Initializes new instance of ServiceElementLanguageCustom
        /// </summary>
        public ServiceElementLanguageCustom ()
        {
            InitializeDefault();
        }

        /// <summary>
        /// Initializes new instance of ServiceElementLanguageCustom
        /// </summary>
        /// <param name="row">Data row holding the customized values.</param>
        public ServiceElementLanguageCustom (DataRow row)
        {
            InitializeDefault();

            // content of SLO_Custom column
            object value = row["SLO_Custom"];

            // A DBNull column keeps the defaults from InitializeDefault, and the XML setter is not
            // run.
            if (value == System.DBNull.Value) return;

            // The private setter fills every property from the parsed root element.
            this.XElement = XElement.Parse(value.ToString());
        }

        /// <summary>
        /// Define default values of properties.
        /// </summary>
        private void InitializeDefault ()
        {
            IsDiscountsInsteadOfPrices = null;
            IsLearnMoreExpanded = null;

            // Tabs and the three settings objects start non-null, so GetTab, SetTab and the
            // XElement getter work before any XML is loaded.
            Tabs = new Dictionary<ServiceTabType, Tab>();

            Package = new PackageSettings();
            Group = new GroupSettings();
            Item = new ItemSettings();
        }

        /// <summary>
        /// Gets Tab value by defined tab type.
        /// </summary>
        /// <param name="tabType">Type of tab</param>
        /// <returns></returns>
        public Tab GetTab (ServiceTabType tabType)
        {
            // A missing type returns a new Tab whose texts are null. It is not added to Tabs, so
            // edits to it are lost unless passed to SetTab.
            if (Tabs.TryGetValue(tabType, out Tab tab))
                return tab;
            else
                return new Tab { Type = tabType };
        }

        /// <summary>
        /// Saves current content in XML custom column.
        /// </summary>
        /// <param name="elementId">ID of service element.</param>
        /// <param name="languageId">ID of language</param>
        public void Save (int elementId, int languageId)
        {
            // This stores the XML built by the XElement getter under the current user's id, so it
            // needs a current user in ApplicationContext.
            UniformDatabaseAccess<Obrovio.CMS.DAL.WebDAL>.Instance.Services_Languages_EditCustom(ApplicationContext.Current.CurrentUser.UserId, elementId, languageId, this);
        }

        /// <summary>
        /// Sets tab info of specific type
        /// </summary>
        /// <param name="tab">Instance of tab object</param>
        public void SetTab (Tab tab)
        {
            // Tabs holds at most one tab per type, and a tab with the same Type replaces the
            // earlier one.
            Tabs[tab.Type] = tab;
        }

        /// <summary>
        /// Signify if show discounts or prices in services page.
        /// </summary>
        public bool? IsDiscountsInsteadOfPrices { get; set; }

        

        /// <summary>
        /// If true, expand service boxes by default on page load.
        /// </summary>
        public bool? IsLearnMoreExpanded { get; set; }

        /// <summary>
        /// Meta title of item
        /// </summary>
        public string MetaTitle { get; set; }

        /// <summary>
        /// Meta description of item
        /// </summary>
        public string MetaDescription { get; set; }

        /// <summary>
        /// Meta keywords of item
        /// </summary>
        public string MetaKeywords { get; set; }

        /// <summary>
        /// Specific settings of package
        /// </summary>
        public PackageSettings Package { get; set; }

        /// <summary>
        /// Specific settings of group
        /// </summary>
        public GroupSettings Group { get; set; }

        /// <summary>
        /// Specific settings of item
        /// </summary>
        public ItemSettings Item { get; set; }

        /// <summary>
        /// List of Tab settings of item.
        /// </summary>
        public Dictionary<ServiceTabType, Tab> Tabs { get; set; }

        /// <summary>
        /// Gets XML load of instance of ServiceElementLanguageCustom object.
        /// </summary>
        public XElement XElement
        {
            get
            {
                // The XML is rebuilt on every read. Null booleans and null or empty strings are
                // left out, so after a reload they come back as null.
                List<XElement> elements = new List<XElement>();

                if (IsDiscountsInsteadOfPrices != null) elements.Add(new XElement("IsDiscountsInsteadOfPrices", IsDiscountsInsteadOfPrices.Value));
                if (IsLearnMoreExpanded != null) elements.Add(new XElement("IsLearnMoreExpanded", IsLearnMoreExpanded.Value));

                if (!string.IsNullOrEmpty(MetaTitle)) elements.Add(new XElement("MetaTitle", MetaTitle));
                if (!string.IsNullOrEmpty(MetaDescription)) elements.Add(new XElement("MetaDescription", MetaDescription));
                if (!string.IsNullOrEmpty(MetaKeywords)) elements.Add(new XElement("MetaKeywords", MetaKeywords));

                // The Tabs element is always written, even when it has no Tab children. Package,
                // Group and Item are written only when they have content.
                IEnumerable<XElement> elementsTabs = Tabs.Values.Select(tab => new XElement("Tab", new XAttribute("Type", tab.Type), new XElement("Inactive", tab.Inactive), new XElement("Active", tab.Active), new XElement("Completed", tab.Completed)));
                elements.Add(new XElement("Tabs", elementsTabs));

                List<XElement> elementsPackage = new List<XElement>();

                if (!string.IsNullOrEmpty(Package.EmailToBilling)) elementsPackage.Add(new XElement("EmailToBilling", Package.EmailToBilling));
                if (!string.IsNullOrEmpty(Package.EmailToCustomer)) elementsPackage.Add(new XElement("EmailToCustomer", Package.EmailToCustomer));
                if (!string.IsNullOrEmpty(Package.EmailToSales)) elementsPackage.Add(new XElement("EmailToSales", Package.EmailToSales));
                if (!string.IsNullOrEmpty(Package.PDFToBilling)) elementsPackage.Add(new XElement("PDFToBilling", Package.PDFToBilling));
                if (!string.IsNullOrEmpty(Package.PDFToCustomer)) elementsPackage.Add(new XElement("PDFToCustomer", Package.PDFToCustomer));
                if (!string.IsNullOrEmpty(Package.PDFToSales)) elementsPackage.Add(new XElement("PDFToSales", Package.PDFToSales));

                if (!string.IsNullOrEmpty(Package.SLAlevel)) elementsPackage.Add(new XElement("SLAlevel", Package.SLAlevel));

                if (Package.AdditionalCharges != null)
                {
                    // A charge with both Label and Price empty is dropped. If only one of them is
                    // set, the other is written as an empty attribute and reads back as an empty
                    // string, not null.
                    IEnumerable<XElement> elementsCharges = Package.AdditionalCharges
                        .Where(ac => !string.IsNullOrEmpty(ac.Label) || ! string.IsNullOrEmpty(ac.Price))
                        .Select(ac => new XElement("Item", new XAttribute("Label", ac.Label ?? string.Empty), new XAttribute("Price", ac.Price ?? string.Empty)));

                    // elementsCharges is lazy, so the filter runs once for Count and again when
                    // the XElement is built.
                    if (elementsCharges.Count() > 0)
                        elementsPackage.Add(new XElement("AdditionalCharges", elementsCharges));
                }

                // When the Package section is left out, reading it back keeps the PackageSettings
                // from InitializeDefault, and its AdditionalCharges is then null.
                if (elementsPackage.Count > 0) elements.Add(new XElement("Package", elementsPackage.ToArray()));


                List<XElement> elementsGroup = new List<XElement>();

                if (Group.IsContractPeriod != null) elementsGroup.Add(new XElement("IsContractPeriod", Group.IsContractPeriod.Value));

                if (elementsGroup.Count > 0) elements.Add(new XElement("Group", elementsGroup.ToArray()));


                List<XElement> elementsItem = new List<XElement>();

                if (!string.IsNullOrEmpty(Item.ContractNotice)) elementsItem.Add(new XElement("ContractNotice", Item.ContractNotice));
                if (!string.IsNullOrEmpty(Item.ContractRenewal)) elementsItem.Add(new XElement("ContractRenewal", Item.ContractRenewal));

                if (elementsItem.Count > 0) elements.Add(new XElement("Item", elementsItem.ToArray()));

                return new XElement("Custom", elements.ToArray());
            }
            // The booleans are parsed with bool.Parse, which accepts only "true" or "false" in any
            // letter case and throws on anything else. The getter writes booleans in that form.
            private set
            {
                XElement el = null;

                // Missing top-level elements set their properties to null rather than keeping
                // earlier values.
                el = value.Element("IsDiscountsInsteadOfPrices");
                IsDiscountsInsteadOfPrices = (el != null ? new bool?(bool.Parse(el.Value)) : null);

                el = value.Element("IsLearnMoreExpanded");
                IsLearnMoreExpanded = (el != null ? new bool?(bool.Parse(el.Value)) : null);

                el = value.Element("MetaTitle");
                MetaTitle = (el != null ? el.Value : null);

                el = value.Element("MetaDescription");
                MetaDescription = (el != null ? el.Value : null);

                el = value.Element("MetaKeywords");
                MetaKeywords = (el != null ? el.Value : null);

                // Tabs
                //

                Tabs = ((IEnumerable)value.XPathSelectElements("./Tabs/Tab")).Cast<XElement>().Select(tabElement => new Tab
                {
                    Type = (ServiceTabType)Enum.Parse(typeof(ServiceTabType), XmlUtils.GetXmlAttribute(tabElement.Attribute("Type"), ServiceTabType.Custom.ToString())),
                    Inactive = XmlUtils.GetXmlValue(tabElement.Element("Inactive"), null),
                    Active = XmlUtils.GetXmlValue(tabElement.Element("Active"), null),
                    Completed = XmlUtils.GetXmlValue(tabElement.Element("Completed"), null),
                }).ToDictionary(tab => tab.Type);

                // ToDictionary above throws on two tabs of the same Type, and Enum.Parse throws on
                // an unknown type name. A Tab without a Type attribute counts as Custom. When no
                // Tab elements exist, the flat TabInactive, TabActive and TabCompleted elements
                // become a single Custom tab. An empty Tabs element written by the getter also
                // ends up here, giving a Custom tab whose texts are null.
                if (Tabs.Count == 0)
                {
                    Tab tab = new Tab
                    {
                        Type = ServiceTabType.Custom,

                        Inactive = (el = value.Element("TabInactive")) != null ? el.Value : null,
                        Active = (el = value.Element("TabActive")) != null ? el.Value : null,
                        Completed = (el = value.Element("TabCompleted")) != null ? el.Value : null
                    };

                    Tabs.Add(tab.Type, tab);
                }

                // Package specific
                //

                XElement packageEl = value.Element("Package");
                // With no Package element, the Package properties are left unchanged.
                if (packageEl != null)
                {
                    Package.EmailToBilling = XmlUtils.GetXmlValue(packageEl.Element("EmailToBilling"), null);
                    Package.EmailToCustomer = XmlUtils.GetXmlValue(packageEl.Element("EmailToCustomer"), null);
                    Package.EmailToSales = XmlUtils.GetXmlValue(packageEl.Element("EmailToSales"), null);

                    Package.PDFToBilling = XmlUtils.GetXmlValue(packageEl.Element("PDFToBilling"), null);
                    Package.PDFToCustomer = XmlUtils.GetXmlValue(packageEl.Element("PDFToCustomer"), null);
                    Package.PDFToSales = XmlUtils.GetXmlValue(packageEl.Element("PDFToSales"), null);

                    Package.SLAlevel = XmlUtils.GetXmlValue(packageEl.Element("SLAlevel"), null);

                    XElement chargesEl = packageEl.Element("AdditionalCharges");
                    // A Package without AdditionalCharges gets an empty list rather than null.
                    if (chargesEl != null)
                    {
                        Package.AdditionalCharges = ((IEnumerable)chargesEl.XPathSelectElements("./Item")).Cast<XElement>().Select(elItem => new PackageSettings.AdditionalCharge()
                        {
                            Label = XmlUtils.GetXmlAttribute(elItem.Attribute("Label"), null),
                            Price = XmlUtils.GetXmlAttribute(elItem.Attribute("Price"), null)
                        }).ToList();
                    }
                    else Package.AdditionalCharges = new List<PackageSettings.AdditionalCharge>();
                }

                // Group specific
                //

                XElement groupEl = value.Element("Group");
                if (groupEl != null)
                {
                    string tmpIsContractPeriod = XmlUtils.GetXmlValue(groupEl.Element("IsContractPeriod"), null);
                    // An empty IsContractPeriod value is read as null, the same as a missing one.
                    // Any other text must be "true" or "false", or bool.Parse throws.
                    Group.IsContractPeriod = (string.IsNullOrEmpty(tmpIsContractPeriod) ? null : new bool?(bool.Parse(tmpIsContractPeriod)));
                }

                // Item specific
                //

                XElement itemEl = value.Element("Item");
                // With no Item element, ContractNotice and ContractRenewal are left unchanged.
                if (itemEl != null)
                {
                    Item.ContractNotice = XmlUtils.GetXmlValue(itemEl.Element("ContractNotice"), null);
                    Item.ContractRenewal = XmlUtils.GetXmlValue(itemEl.Element("ContractRenewal"), null);
                }
            }
        }

        /// <summary>
        /// Represent tab definition.
        /// </summary>
        [Serializable]
        public class Tab
        {
            public ServiceTabType Type { get; set; }
            public string Inactive { get; set; }
            public string Active { get; set; }
            public string Completed { get; set; }
        }

        /// <summary>
        /// Range of specific settings for Package
        /// </summary>
        [Serializable]
        public class PackageSettings
        {
            public string PDFToCustomer { get; set; }
            public string PDFToSales { get; set; }
            public string PDFToBilling { get; set; }

            public string EmailToCustomer { get; set; }
            public string EmailToSales { get; set; }
            public string EmailToBilling { get; set; }

            public string SLAlevel { get; set; }

            public List<AdditionalCharge> AdditionalCharges { get; set; }

            [Serializable]
            public class AdditionalCharge
            {
                public string Label { get; set; }
                public string Price { get; set; }
            }
        }

        /// <summary>
        /// Range of specific settings for Group
        /// </summary>
        [Serializable]
        public class GroupSettings
        {
            public bool? IsContractPeriod { get; set; }
        }

        /// <summary>
        /// Range of specific settings for Item
        /// </summary>
        [Serializable]
        public class ItemSettings
        {
            public string ContractNotice { get; set; }
            public string ContractRenewal { get; set; }
        }
    }
}
