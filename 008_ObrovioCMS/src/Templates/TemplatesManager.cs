/*
 * Keeps an in-memory dictionary of templates keyed by template id, filled from the CMS database
 * and reloaded in the background once it is older than the configured cache time. Lookups call
 * CheckLoad first, which uses the isReading flag and the lastRead stamp to decide whether to start
 * a reload; Load builds a fresh dictionary and swaps the reference under a lock. Save and Delete
 * write through the data layer and then patch the cached dictionary, while Restore and
 * InvalidateCache force a reload. It also converts templates to and from XML, migrates an older
 * file-based definition list, and holds a fixed list of predefined templates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obrovio.Common;
using Obrovio.Common.DAL;
using Obrovio.Common.Security;
using Obrovio.Common.Security.ACLs;
using Obrovio.CMS;
using System.IO;
using Obrovio.CMS.Security;
using Obrovio.CMS.Xml;
using System.Xml;
using Obrovio.CMS.Pages;

using Obrovio.CMS.Pages.TreeItems;
using Obrovio.CMS.Http;
using Obrovio.CMS.Enums;

namespace Obrovio.CMS.Templates
{
    public class TemplatesManager : Common.Singleton<TemplatesManager>
    {
        /// <summary>
        /// Volatile so that a reload finishing on a worker thread is seen by request threads; it is
        /// set before each Load and cleared in Load's finally block.
        /// </summary>
        private volatile bool isReading = false;
        /// <summary>
        /// Time the last reload was started; DateTime.MinValue makes the next CheckLoad start one.
        /// </summary>
        private DateTime lastRead;
        /// <summary>
        /// Load replaces it as a whole; Save and Delete change it in place under lock(this).
        /// </summary>
        private Dictionary<Int32, Template> templates;

        internal const string XmlTemplateItem = "TemplateItem";
        private const string XmlId = "Id";
        private const string TEMPLATE_DEF_FILENAME = "~/App_Data/Templates.xml";

        /// <summary>
        /// Values of the Type attribute in the old definition file; only Frontend entries are
        /// migrated.
        /// </summary>
        private enum TemplateType
        {
            Backend = 0,
            Frontend= 1

        }

        private void CheckLoad()
        {
            // A reload starts only when none is running and the data is older than the cache time.
            // lastRead is stamped before the task starts, so calls made during the reload find the
            // data fresh and do not start another.
            if (!isReading && DateTime.Now.Subtract(lastRead) > (TimeSpan)Settings.Configuration.AppSettings.CacheServicesTime)
            {
                isReading = true;
                lastRead = DateTime.Now;
                // Load runs on a background task; until it swaps the dictionary, callers keep
                // reading the old one.
                Task.Factory.StartNew(Load);
            }
        }

        /// <summary>
        /// Builds a whole new dictionary and replaces the reference, so readers never see a
        /// half-filled map. A duplicate or null TemplateId from the database throws here, and
        /// isReading is still cleared.
        /// </summary>
        private void Load()
        {
            try
            {
            // first we read without locking
            Dictionary<Int32, Template> templatesRead = UniformDatabaseAccess<Obrovio.CMS.DAL.CmsDAL>.Instance.GetTemplates().ToDictionary(key => key.TemplateId.Value);

            // if we have data lock and set the data
            lock (this)
            {
                // Only the reference swap is locked; the database read above runs outside the
                // lock, so readers are not held up by it.
                templates = templatesRead;
            }
            }
            finally
            {
                isReading = false;
            }
        }

        private List<PredefinedTemplate> predefinedTemplates;

        public TemplatesManager()
            : base()
        {
            // The predefined list is built first, then the first Load runs on this thread. That
            // way templates is filled before the constructor returns, and an exception from the
            // database read propagates out of the constructor.
            CreatePredefinedTemplates();
            
            isReading = true;
            Load();
            // Stamped after the load, so the cache age counts from when the data arrived.
            lastRead = DateTime.Now;
        }

        public ACLEntry GetDefaultACLEntry()
        {
            MembershipUser mu = ApplicationContext.Current.MembershipProvider.GetUser();

            return GetDefaultACLEntry(mu);
        }

        public ACLEntry GetDefaultACLEntry(MembershipUser mu)
        {
            ACLEntry ace;
            int[] roleIds;

            // With no user, new int[1] passes a single role id of 0.
            if (mu != null)
                roleIds = mu.RoleIDs;
            else
                roleIds = new int[1];

            // Looks up the entry for the Template object type with object id 0 in the current
            // application; ACLEntry.Default is the fallback when none is found.
            if(ApplicationContext.Current.ACLManager.GetACLEntry((Byte)CmsObjectType.Template, 0, (Byte)ApplicationContext.Current.MembershipProvider.ApplicationID, roleIds, out ace))
                return ace;
            else
                return ACLEntry.Default;
        }

        public Template GetTemplate(Int32 id)
        {
            this.CheckLoad();

            Template templ;
            // Reads without the lock; an unknown id gives null.
            if (this.templates.TryGetValue(id, out templ))
                return templ;
            else
                return null;
        }

        public Template GetTemplate(String name)
        {
            this.CheckLoad();

            // Case-insensitive name match; with duplicate names the first in dictionary order is
            // returned, and no match gives null.
            return this.templates.Values.FirstOrDefault(t => String.Compare(t.Name, name, true) == 0);
        }

        public List<Template> GetAllTemplates()
        {
            this.CheckLoad();
            lock (this)
            {
                // A new list is returned, so callers may change it without touching the cache,
                // though the Template objects are shared.
                return new List<Template>(this.templates.Values);
            }
        }

        /// <summary>
        /// Returns templates available for specified tree item.
        /// </summary>
        /// <param name="treeItemId">TreeItem ID. If equals null, than a template available for new tree items will be returned.</param>
        public List<Template> GetAvailableTemplates(Int32? treeItemId, MembershipUser user)
        {
            this.CheckLoad();
            lock (this)
            {
                // Each template decides its own availability for the tree item and user; the
                // filter runs inside the lock and the result is copied.
                return new List<Template>(this.templates.Values.Where(tpl => tpl.IsAvailable(treeItemId, user)));
            }
        }
        public Int32[] GetTemplateIdsByNames(String name)
        {
            return this.GetTemplateIdsByNames(new String[] { name });
        }

        public Int32[] GetTemplateIdsByNames(String[] names)
        {
            // Names match case-sensitively here, unlike GetTemplate(String), and CheckLoad is not
            // called. Names without a template are skipped, so the array can be shorter than
            // names, or empty.
            return this.templates.Values.Where(tpl => names.Contains(tpl.Name)).Select(tpl => tpl.TemplateId.Value).ToArray();

        }

        internal Int32 CountTotal
        {
            get { return this.templates.Count; }
        }

        internal Int32 CountBlocked
        {
            get { return this.templates.Count(tpl => tpl.Value.BlockUserEdit); }
        }

        internal Boolean Save(Template template)
        {
            // A template whose id is already cached is saved and its cache entry replaced. Any
            // other template is saved as new and added to the cache only if it has an id after the
            // save.
            if (template.TemplateId.HasValue && this.templates.ContainsKey(template.TemplateId.Value))
            {
                if (UniformDatabaseAccess<Obrovio.CMS.DAL.CmsDAL>.Instance.SaveTemplate(template))
                {
                    lock (this)
                    {
                        this.templates[template.TemplateId.Value] = template;
                    }

                    // Runs only after a successful save and after the cache update; a failed save
                    // returns false and leaves the cache unchanged.
                    template.OnManagerEvent();

                    return true;
                }
            }
            else
            {
                if (UniformDatabaseAccess<Obrovio.CMS.DAL.CmsDAL>.Instance.SaveTemplate(template))
                {
                    if (template.TemplateId.HasValue)
                        lock (this)
                        {
                            this.templates.Add(template.TemplateId.Value, template);
                        }

                    template.OnManagerEvent();

                    return true;
                }
            }

            return false;
        }

        internal Boolean IsTemplateNameUsed(String name, Int32? templateId)
        {
            // Compares lower-cased names, so Home and HOME clash. When templateId is given, that
            // template's own entry is skipped, so a template can keep its name when saved. With no
            // match, FirstOrDefault yields a default pair whose Value is null, hence the null
            // test.
            return this.templates.FirstOrDefault(t => t.Value.Name.ToLower() == name.ToLower() && (!templateId.HasValue || t.Key != templateId.Value)).Value!=null;
        }

        internal List<ItemReference> GetTemplateReferences(Int32 templateId, Int32 languageId, IHttpContext httpContext)
        {
            List<ItemReference> pageRefs = Common.Singleton<PagesManager>.Instance.GetTemplateReferences(templateId, languageId, httpContext);
            // Union drops references that occur in both lists, using ItemReference's equality.
            return pageRefs.Union(UniformDatabaseAccess<Obrovio.CMS.DAL.CmsDAL>.Instance.GetTemplateReferences(templateId, httpContext)).ToList();
        }

        internal Boolean Delete(Template template)
        {
            // A null template, or one without an id, counts as deleted: true is returned without
            // touching the database.
            if (template != null && template.TemplateId.HasValue)
            {
                MembershipUser mu = ApplicationContext.Current.MembershipProvider.GetUser();

                return this.Delete(template, mu);
            }
            else
            {
                return true;
            }
        }

        private Boolean Delete(Template template, MembershipUser userContext)
        {
            // The && stops at the first false, so the database delete is attempted only for cached
            // ids. The cache entry is removed only after the database reports success, and the
            // result returned is Remove's.
            if (this.templates.ContainsKey(template.TemplateId.GetValueOrDefault()) &&
                UniformDatabaseAccess<Obrovio.CMS.DAL.CmsDAL>.Instance.DeleteTemplate(template.TemplateId.GetValueOrDefault(), 
                                                                                    userContext.UserId, 
                                                                                    userContext.UserName, 
                                                                                    ApplicationContext.Current.CurrentUser.ClientIpv4, 
                                                                                    false,
                                                                                    null))
            {
                lock (this)
                {
                    return this.templates.Remove(template.TemplateId.GetValueOrDefault());
                }
            }
            else
            {
                return false;
            }
        }

        public void InvalidateCache()
        {
            // Makes the age test in CheckLoad pass; the reload still runs in the background, so
            // reads right after this may see the old data.
            lastRead = DateTime.MinValue;
            this.CheckLoad();
        }

        public void Restore(Int32 templateId)
        {
            // The database restore runs first, then a background reload is forced, so the restored
            // template appears once it finishes.
            UniformDatabaseAccess<Obrovio.CMS.DAL.CmsDAL>.Instance.RestoreTemplate(templateId);
            lastRead = DateTime.MinValue;
            this.CheckLoad();
        }

        /// <summary>
        /// Called once from the constructor; afterwards the list is only read, and the public
        /// properties return copies.
        /// </summary>
        private void CreatePredefinedTemplates()
        {
            this.predefinedTemplates = new List<PredefinedTemplate>();
            this.predefinedTemplates.Add(new PredefinedTemplate("Page", true));
            this.predefinedTemplates.Add(new PredefinedTemplate("AccountDeleteConfirmation", true));
            this.predefinedTemplates.Add(new PredefinedTemplate("ActivateAccount", true));
            this.predefinedTemplates.Add(new PredefinedTemplate("ChangePassword", true));
            this.predefinedTemplates.Add(new PredefinedTemplate("ContactUs", true));
            this.predefinedTemplates.Add(new PredefinedTemplate("Registration", true));
            this.predefinedTemplates.Add(new PredefinedTemplate("LogIn", true));
            this.predefinedTemplates.Add(new PredefinedTemplate("RemoveAccount", true));
            this.predefinedTemplates.Add(new PredefinedTemplate("ResetPassword", true));
            this.predefinedTemplates.Add(new PredefinedTemplate("ResetPasswordNewPasswordForm", true));
            this.predefinedTemplates.Add(new PredefinedTemplate("Registration", true));
            this.predefinedTemplates.Add(new PredefinedTemplate("UserProfile", true));
            this.predefinedTemplates.Add(new PredefinedTemplate("UserProfileAddresses", true));
        }

        public List<PredefinedTemplate> PredefinedTemplates
        {
            get { return this.predefinedTemplates.ToList(); }
        }
        /// <summary>
        /// Returns all predefined templates available to end user.
        /// </summary>
        public List<PredefinedTemplate> UserPredefinedTemplates
        {
            get { return this.predefinedTemplates.Where(pt => pt.UserAvailable).ToList(); }
        }

        public PredefinedTemplate GetPredefinedTemplate(String name)
        {
            // Case-sensitive comparison, unlike GetTemplate(String); returns the first match or
            // null.
            return this.predefinedTemplates.FirstOrDefault(pt => String.Compare(pt.Name, name) == 0);
        }

        public String ExportToXml(Int32 templateId)
        {

            // Goes through GetTemplate, so an unknown id gives an empty string instead of XML.
            Template tpl = GetTemplate(templateId);

            if (tpl != null)
            {
                return this.ExportToXml(tpl);
            }

            return String.Empty;
        }


        public String ExportToXml(Template tpl)
        {
            
            Exporter exporter = new Exporter();

            // Calls follow a fixed order: document, object section, TemplateItem element with its
            // optional Id attribute, the template's own content, then EndObjectSection before
            // EndDocument returns the text.
            exporter.StartDocument();

            exporter.StartObjectSection(CmsObjectType.Template);

            exporter.WriteStartElement(XmlTemplateItem);
            if (tpl.TemplateId.HasValue)
                exporter.WriteAttribute(XmlId, tpl.TemplateId.Value);

            ((ICmsXmlSerializable)tpl).WriteXml(exporter);

            exporter.EndObjectSection();


            return exporter.EndDocument();

        }

        public List<Template> ReadFromXml(Stream inputStream)
        {

            List<Template> templateList = new List<Template>();

            Importer importer = new Importer(inputStream);

            // Reads sections one after another and stops at the first that is not a template
            // section, or when ReadDocumentElement reports no element; the result may be empty.
            while (true)
            {
                KeyValuePair<Boolean, CmsObjectType> objectDefinition = importer.ReadDocumentElement();
                if (objectDefinition.Key && objectDefinition.Value==CmsObjectType.Template)
                {
                    

                    Template tpl = new Template(String.Empty);

                    // Each template reads its content from a sub-tree importer of the current
                    // section.
                    Importer importerTpl = importer.GetSubTreeImporter();
                    ((ICmsXmlSerializable)tpl).ReadXml(importerTpl);
                    
                    templateList.Add(tpl);                   


                }
                else
                {
                    break;
                }

            }


            return templateList;

        }



        public Template ReadFromXml(PredefinedTemplate predefinedTemplate)
        {

            // No resource stream gives null; otherwise only the first template read from the
            // stream is returned.
            Stream stream = predefinedTemplate.GetResourceStream();

            if (stream != null)
            {
                List<Template> templates = this.ReadFromXml(stream);

                if (templates.Count > 0)
                    return templates.FirstOrDefault();
            }

            return null;
        }


        /// <summary>
        /// Turns one old Control node into a TemplateControl. The old Value type becomes Literal
        /// and every other type is cast by its numeric value, so both enums must keep matching
        /// numbers. The Id attribute becomes the control name and the name of both descriptions. A
        /// missing Type or Id attribute, or an unknown type name, throws.
        /// </summary>
        private TemplateControl MigrateControl(Template tpl, XmlNode node, Int32 order)
        {
            Obsolete.TemplateControlType controlType = (Obsolete.TemplateControlType)Enum.Parse(typeof(Obsolete.TemplateControlType), node.Attributes["Type"].Value);
            String controlName = node.Attributes[XmlId].Value;

            ControlType controlType2;
            if (controlType == Obsolete.TemplateControlType.Value)
                controlType2 = ControlType.Literal;
            else
                controlType2 = (ControlType)controlType;

            return new TemplateControl(tpl,
                                       0,
                                       null,
                                       order,
                                       controlName,
                                       false,
                                       controlType2,
                                       String.Empty,
                                       MetaBinding.Meta,
                                       null, 
                                       new TemplateControlDescription[] {
                                           new TemplateControlDescription(1, controlName, String.Empty),
                                           new TemplateControlDescription(2, controlName, String.Empty)
                                       },
                                       null);
        }


        /// <summary>
        /// Backend entries return a default pair whose Template is null, which Migrate skips. A
        /// frontend entry takes the path of its first Pages/Page node and its first
        /// EditControls/EditControl node, so it needs at least one of each, and a missing
        /// DynamicURLs attribute counts as false.
        /// </summary>
        private KeyValuePair<Int32, Template> MigrateTemplate(XmlNode node)
        {
            TemplateType templateType = (TemplateType)Enum.Parse(typeof(TemplateType), node.Attributes["Type"].Value);

            if (templateType == TemplateType.Frontend)
            {
                // The old id is kept as the pair's key, so Migrate can map it to the new id after
                // saving.
                Int32 id = Int32.Parse(node.Attributes[XmlId].Value);

                String name = node.Attributes["Name"].Value;

                Boolean dynamicUrl = Boolean.Parse(XmlUtils.GetXmlAttribute(node.Attributes["DynamicURLs"], "false"));

                String defaultPageUrl  = node.SelectNodes("./Pages/Page")[0].Attributes["Path"].Value;
                String defaultEditControl = node.SelectNodes("./EditControls/EditControl")[0].Attributes["Path"].Value;

                Template tpl = new Template(name,
                                            null,
                                            dynamicUrl,
                                            BackendControlType.ExternalFile,FrontendType.ExternalFile,
                                            String.Empty,
                                            defaultPageUrl,
                                            String.Empty,
                                            defaultEditControl,
                                            String.Empty,
                                            true,
                                            false,
                                            null,
                                            new TemplateDescription[] {
                                                new TemplateDescription(1, name, String.Empty), 
                                                new TemplateDescription(2, name, String.Empty)
                                            });



                tpl.Controls = new Dictionary<string,TemplateControl>();

                // Controls get order 0, 1, 2 and so on in document order; a repeated control name
                // makes Dictionary.Add throw.
                Int32 order = 0;
                foreach (XmlNode n in node.SelectNodes("./Controls/Control"))
                {
                    TemplateControl tc = MigrateControl( tpl, n, order);

                    tpl.Controls.Add(tc.ControlName, tc);

                    order++;
                }

                return new KeyValuePair<int, Template>(id, tpl);
            }

            return new KeyValuePair<int, Template>();


        }

        public void Migrate(IHttpContext httpContext)
        {

            XmlDocument doc = new XmlDocument();
            List<KeyValuePair<Int32, Template>> migratedTemplates = new List<KeyValuePair<int, Template>>();



            // Runs only when the cache has loaded but holds no templates and the old file exists,
            // so once templates are in the cache it does nothing.
            if (this.templates != null && this.templates.Count == 0 && WebUtility.PathExists(httpContext.MapPath(TEMPLATE_DEF_FILENAME), httpContext))
            {
                doc.Load(httpContext.MapPath(TEMPLATE_DEF_FILENAME));

                foreach (XmlNode n in doc.SelectNodes("/Templates/Template"))
                {
                    KeyValuePair<Int32, Template> tpl =  this.MigrateTemplate(n);

                    if (tpl.Value != null)
                    {
                        // Templates that fail to save are left out of the id upgrade below.
                        bool saved = UniformDatabaseAccess<Obrovio.CMS.DAL.CmsDAL>.Instance.SaveTemplate(tpl.Value);

                        if (saved)
                        {
                            migratedTemplates.Add(tpl);
                        }
                    }

                }

                // The upgrade runs after all saves, pairing each old id with the template's
                // TemplateId after its save, which must have a value here.
                foreach (KeyValuePair<Int32, Template> tpl in migratedTemplates)
                {
                    UniformDatabaseAccess<Obrovio.CMS.DAL.CmsDAL>.Instance.UpgradeOldTemplates(tpl.Key, tpl.Value.TemplateId.Value);
                }

                // Reloads on this thread, so the migrated templates are cached when Migrate
                // returns.
                this.Load();
            }

            
        }

    }
}
