/*
 * Persists page templates and reads them back. Saving covers the template row, its localized
 * descriptions, its tree of controls with their defaults, and its availability rules; the other
 * operations mark a template deleted, restore it, and build objects from rows and XML columns of
 * database views. SaveTemplate drives the save. It writes the template, works out which stored
 * controls have dropped out of the template, saves the control tree parents first, deletes the
 * dropped controls, and then syncs the availability rules. Each id a stored procedure returns is
 * written back onto the in-memory object, so later steps and later saves work on the stored rows.
 * Wherever descriptions are saved, the first carries all the fields and the rest carry only their
 * language's name and description.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;

using Microsoft.Data.SqlClient;

using Obrovio.CMS.Templates;
using Obrovio.Common.DAL;
using Obrovio.Common;
using Obrovio.CMS.Enums;
using System.Data.SqlTypes;

namespace Obrovio.CMS.DAL
{
    partial class CmsDAL : UniformDatabaseAccess<CmsDAL>
    {
        #region Templates

        /// <summary>
        /// Returns false only when the first description's save yields no id, and in that case
        /// nothing else is written. For an existing template, the controls to delete are collected
        /// from the database before SaveTemplateControls runs, so controls that the save creates
        /// can never land in that list.
        /// </summary>
        internal bool SaveTemplate(Template tpl)
        {
            int? templateId;
            // Captured before the loop, because the first description's save sets tpl.TemplateId
            // and would hide that this is a new template.
            var addingNew = !tpl.TemplateId.HasValue;
            TemplateNodesList itemsToDelete = new TemplateNodesList();

            foreach(var desc in tpl.Descriptions)
            {
                // The first description creates or updates the template row with all template-wide
                // fields and returns the id. Later descriptions reuse the id stored on tpl and
                // send nulls for everything except their own language text.
                if(tpl.Descriptions.IndexOf(desc) == 0)
                {
                    templateId = SaveTemplateInternal(tpl.TemplateId,
                                                      tpl.Name,
                                                      tpl.Image,
                                                      tpl.DynamicURLs,
                                                      (byte)tpl.BackendControlType,
                                                      (byte)tpl.FrontendType,
                                                      tpl.MasterPage,
                                                      tpl.PageAspx,
                                                      tpl.Page,
                                                      tpl.EditAscx,
                                                      tpl.EditControl,
                                                      tpl.AvailableByDefault,
                                                      tpl.BlockUserEdit,
                                                      (byte?)tpl.ControlsApiAvailability,
                                                      desc.AdminLanguageId,
                                                      desc.Name,
                                                      desc.Description);

                    if (templateId == null)
                        return false;

                    // The new id is pushed onto every availability rule so that
                    // SaveTemplateAvailability can save them under this template.
                    tpl.TemplateId = templateId;
                    foreach (TemplateAvailability ta in tpl.AvailabilityRules)
                        ta.TemplateId = templateId.Value;
                }
                else
                    SaveTemplateInternal(tpl.TemplateId,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        desc.AdminLanguageId,
                        desc.Name,
                        desc.Description);
            }

            if (!addingNew)
            {
                // Loads controls of all templates and keeps this template's. These are the rows
                // currently stored, which get compared against the edited set in tpl.Controls.
                var templateControls = GetTemplatesControls().Where(tc => tc.TemplateId == tpl.TemplateId.Value).ToList();
                if (tpl.Controls != null && tpl.Controls.Count > 0)
                {
                    // Controls without an id are new and cannot match a stored row, so only those
                    // with an id go into the lookup. Example: stored ids 4, 5 and 9 with edited
                    // ids 4 and 9 queue 5 for deletion.
                    var newControlsLookup = tpl.Controls.Values.Where(ctrl => ctrl.ControlId != null).ToLookup(ctrl => ctrl.ControlId.Value);
                    templateControls.Where(ctrl => !newControlsLookup.Contains(ctrl.ControlId.Value))
                        .ToList()
                        .ForEach(tc => itemsToDelete.Add(tc.ControlId.Value, tc.ParentControlId));
                    itemsToDelete.Sort();
                }
                else
                {
                    // With no controls left in the edited template, every stored control of the
                    // template is queued for deletion.
                    templateControls.ForEach(tc => itemsToDelete.Add(tc.ControlId.Value, tc.ParentControlId));
                    itemsToDelete.Sort();
                }
            }
            // The current tree is saved first; the queued deletions then run one id at a time in
            // the order TemplateNodesList.Sort leaves them.
            SaveTemplateControls(tpl);

            if (itemsToDelete.Count() > 0)
            {
                foreach (int itemId in itemsToDelete)
                    DeleteTemplateControl(itemId);
            }

            // Runs last, after tpl.TemplateId is known to hold the saved id.
            SaveTemplateAvailability(tpl);

            return true;
        }

        /// <summary>
        /// Označí šablonu jako smazanou
        /// </summary>
        internal bool DeleteTemplate(int templateId, int userId, string login, int clientIp, 
            bool permanent, SqlTransactionContainer transaction = null)
        {
            // Receives the stored procedure's return code; the result is true when that code
            // converts to true, so for example a code of 1 gives true and 0 gives false.
            SqlParameter pRetVal = new SqlParameter()
                {
                    Direction = ParameterDirection.ReturnValue
                };
            // The optional transaction is passed through so the caller can group this delete with
            // other work. A null login is sent as DBNull, and the procedure's row callback is
            // ignored.
            ExecuteStoredProcedure<int>("cms.Templates_Delete", transaction, 
                (ID) => { },
                new SqlParameter("@TPL_TemplateId", templateId),
                new SqlParameter("@TPL_DeletedUserId", userId),
                new SqlParameter("@TPL_DeletedLogin", login ?? (object)DBNull.Value),
                new SqlParameter("@TPL_DeletedClientIp", clientIp),
                new SqlParameter("@Permanent", permanent),
                pRetVal);

            return Convert.ToBoolean(pRetVal.Value);
        }

        /// <summary>
        /// Obnoví šablonu, kterou někdo smazal
        /// </summary>
        internal bool RestoreTemplate(int templateId)
        {
            // Same return-code pattern as DeleteTemplate, but without a transaction.
            SqlParameter pRetVal = new SqlParameter()
            {
                Direction = ParameterDirection.ReturnValue
            };
            ExecuteStoredProcedure<int>("cms.Templates_Restore",
                (ID) => { },
                new SqlParameter("@TPL_TemplateId", templateId),
                pRetVal);

            return Convert.ToBoolean(pRetVal.Value);
        }


        /// <summary>
        /// Creates a TemplateAvailability object from database row
        /// </summary>
        /// <param name="dr">Database row</param>
        /// <returns>TemplateAvailability object</returns>
        private TemplateAvailability GetTemplateAvailabilityFromDataRow(DataRow dr)
        {
            // Each child of the LanguagesAvailability XML holds a language id attribute, which is
            // resolved through the Languages singleton. A NULL column gives an empty list rather
            // than an error.
            var languages = (dr.IsNull("LanguagesAvailability")) ? new List<Language>() : XElement.Parse(dr["LanguagesAvailability"].ToString()).Nodes()
                .Select(n => Common.Singleton<Languages>.Instance[int.Parse((n as XElement).Attribute(LNG_LanguageId).Value)])
                .ToList();

            // Only an IncludeSubItems attribute equal to the text "1" counts as true; any other
            // value means the rule covers just the folder itself.
            var folders = (dr.IsNull("TreeItemsAvailability")) ? new List<TemplateAvailability.TemplateFolderAvailability>() : XElement.Parse(dr["TreeItemsAvailability"].ToString()).Nodes()
                .Select(n => new TemplateAvailability.TemplateFolderAvailability(int.Parse((n as XElement).Attribute(TIT_TreeItemId).Value), (n as XElement).Attribute(TPA_IncludeSubItems).Value == "1"))
                .ToList();

            return new TemplateAvailability(
                            Convert.ToInt32(dr[TPL_TemplateId]),
                            Convert.ToInt32(dr[TPA_TemplateAvailabilityId]),
                            Convert.ToInt32(dr[TPA_Order]),
                            Convert.ToBoolean(dr[TPA_Enabled]),
                            languages,
                            folders
                );
        }

        private DataTable GetTemplatesAvailabilityView()
        {
            // Rows are ordered by template id, so each template's rules come out adjacent.
            return GetDataTable("SELECT * FROM cms.TemplatesAvailabilityView ORDER BY TPL_TemplateId", false);
        }


        private List<TemplateAvailability> GetTemplatesAvailability()
        {
            return GetTemplatesAvailabilityView().AsEnumerable().Select(dr => GetTemplateAvailabilityFromDataRow(dr)).ToList();
        }


        private int? SaveTemplateAvailability(int templateId, int? templateAvailabilityId, int index, bool enabled, List<Language> languages, List<TemplateAvailability.TemplateFolderAvailability> folderAvailability)
        {
            // Sent as DBNull for a new rule and read back after the call, so it carries the id of
            // the inserted or updated row. Its name is the column constant
            // TPA_TemplateAvailabilityId.
            SqlParameter pRetVal = new SqlParameter()
            {
                Direction = ParameterDirection.InputOutput,
                SqlDbType = SqlDbType.Int,
                ParameterName = TPA_TemplateAvailabilityId,
                Value = templateAvailabilityId ?? (object)DBNull.Value
            };

            // Languages and folders are sent as XML documents, one child element per entry,
            // wrapped as SqlXml parameters.
            var xLanguages = new XElement("Languages", languages.Select(lng => new XElement("language", new XAttribute("LNG_LanguageId", lng.LanguageId))));

            var xFolders = new XElement("Folders", folderAvailability.Select(ta => new XElement("folder",
                                                        new XAttribute(TIT_TreeItemId, ta.TreeItemId),
                                                        new XAttribute(TPA_IncludeSubItems, ta.IncludeSubFolders))));

            ExecuteStoredProcedure<int>("cms.Templates_Availability_Save",
                (TPA_TemplateAvailabilityId) => { },
                    new SqlParameter("@TPL_TemplateId", templateId),
                    pRetVal,
                    new SqlParameter("@TPA_Order", index),
                    new SqlParameter("@TPA_Enabled", enabled),
                    new SqlParameter("@Languages", new SqlXml(xLanguages.CreateReader())),
                    new SqlParameter("@Folders", new SqlXml(xFolders.CreateReader()))
            );

            return pRetVal.GetValue<int?>();
        }


        private bool DeleteTemplateAvailabilities(int templateId, IEnumerable<int> templateAvailabilityItemsToDelete)
        {
            // The ids to delete are packed into one XML document, so a single procedure call
            // removes them all.
            var xTemplateAvailabilityItemsToDelete = new XElement("TemplateAvailabilityItemsToDelete",
                                                                  templateAvailabilityItemsToDelete.Select(id => new XElement("item",
                                                                                                           new XAttribute("TPA_TemplateAvailabilityId", id))));
            var i = ExecuteStoredProcedure<int>("cms.Templates_Availability_Delete",
                                                (result) => { },
                                                new SqlParameter("@TPL_TemplateId", templateId),
                                                new SqlParameter("@TemplateAvailabilityItemsToDelete", new SqlXml(xTemplateAvailabilityItemsToDelete.CreateReader())));
            // Reports success only when the procedure's int result is positive.
            return i > 0;
        }

        private void SaveTemplateAvailability(Template tpl)
        {
            //při ukládání šablony - smažou se položky, které uživatel z přehledu pravidel odstranil
            if (tpl.AvailabilityRules.TemplateAvailabilityItemsToDelete.Count > 0 &&
                DeleteTemplateAvailabilities(tpl.TemplateId.Value, tpl.AvailabilityRules.TemplateAvailabilityItemsToDelete))
                tpl.AvailabilityRules.TemplateAvailabilityItemsToDelete.Clear();

            foreach (var ta in tpl.AvailabilityRules)
            {
                // Rules created in the editor carry negative placeholder ids. These are sent as
                // null so the procedure inserts them. Example: a rule with id -1 goes in as null,
                // and the id the procedure returns replaces -1, so the next save updates that row.
                int? templateAvailabilityId = ta.TemplateAvailabilityId;
                //zde jsou nová pravidla kterým se proiřazuje jako TemplateAvailabilityId záporné číslo
                if (ta.TemplateAvailabilityId.HasValue && ta.TemplateAvailabilityId.Value < 0)
                    templateAvailabilityId = null;

                int? id = SaveTemplateAvailability(tpl.TemplateId.Value, templateAvailabilityId, ta.Index, ta.Enabled, ta.Languages, ta.FolderAvailability);
                if (id.HasValue)
                    ta.TemplateAvailabilityId = id.Value;
            }
        }



        #region Template Controls


        /// <summary>
        /// Creates object with defaults for given template control
        /// </summary>
        /// <param name="dr">Database record</param>
        private TemplateControlDefaults GetTemplateControlValueFromDataRow(DataRow dr)
        {
            // Nullable text columns become empty strings, while date, ident and state stay null
            // when the column is NULL.
            int controlId = Convert.ToInt32(dr[TPC_ControlId]),
                languageId = Convert.ToInt32(dr[LNG_LanguageId]);
            string value = dr.IsNull(TPC_Value) ? string.Empty : Convert.ToString(dr[TPC_Value]);
            DateTime? date = (dr.IsNull(TPC_Date)) ? null : (DateTime?)Convert.ToDateTime(dr[TPC_Date]);
            int? ident = (dr.IsNull(TPC_Ident)) ? null : (int?)Convert.ToInt32(dr[TPC_Ident]);
            bool? state = (dr.IsNull(TPC_State)) ? null : (bool?)Convert.ToBoolean(dr[TPC_State]);
            string meta = dr.IsNull(TPC_Meta) ? string.Empty : Convert.ToString(dr[TPC_Meta]);
            string options = dr.IsNull(TPC_Options) ? string.Empty : Convert.ToString(dr[TPC_Options]);

            return new TemplateControlDefaults(controlId, languageId, value, date, ident, state, meta, options);
        }

        private TemplateControlDescription GetTemplateControlDescriptionFromDataRow(DataRow dr)
        {
            // One description per view row, holding the admin language id, local name and
            // description.
            return new TemplateControlDescription(Convert.ToInt32(dr[TPC_AdminLanguageId]),
                                                  Convert.ToString(dr[TPC_LocalName]),
                                                  Convert.ToString(dr[TPC_Description]));
        }

        /// <summary>
        /// Creates TemplateControl object from database row
        /// </summary>
        /// <param name="dr">Database row</param>
        /// <param name="descriptions">Localized descriptions of the given control</param>
        /// <returns>Object containing the parameters of the control</returns>
        private TemplateControl GetTemplateControlFromDataRow(DataRow dr, IEnumerable<TemplateControlDescription> descriptions)
        {
            int controlId = Convert.ToInt32(dr[TPC_ControlId]),
                templateId = Convert.ToInt32(dr[TPL_TemplateId]);
            int? parentControlId = (dr.IsNull(TPC_ParentControlId)) ? null : (int?)Convert.ToInt32(dr[TPC_ParentControlId]);
            int order = Convert.ToInt32(dr[TPC_Order]);
            string controlName = Convert.ToString(dr[TPC_ControlName]);
            bool isContainer = Convert.ToBoolean(dr[TPC_IsContainer]);
            byte controlType = Convert.ToByte(dr[TPC_ControlType]);
            string className = dr.IsNull(TPC_ClassName) ? string.Empty : Convert.ToString(dr[TPC_ClassName]);
            byte metaBinding = Convert.ToByte(dr[TPC_MetaBinding]);
            // A NULL ApiAvailability stays null; the other byte columns are cast straight to their
            // enums.
            TemplateControlAvailability? apiAvailability = (dr.IsNull(TPC_ApiAvailability)) ? null : (TemplateControlAvailability?)Convert.ToByte(dr[TPC_ApiAvailability]);

            return new TemplateControl(controlId, templateId, parentControlId, order,
                                       controlName, isContainer,(ControlType)controlType,  className,
                                       (MetaBinding)metaBinding, apiAvailability, descriptions);
        }

        /// <summary>
        /// Returns view with defaults for template controls
        /// </summary>
        private DataTable GetTemplatesControlsDefaultsView()
        {
            // One row per control default, loaded unfiltered for all templates.
            return GetDataTable("SELECT * FROM cms.Templates_Controls_Defaults", false);
        }

        /// <summary>
        /// Returns view with definitions for template controls
        /// </summary>
        private DataTable GetTemplatesControlsView()
        {
            // The view repeats a control's row once per description language. Ordering by control
            // id keeps those rows adjacent, which the grouping in GetTemplatesControls relies on.
            return GetDataTable("SELECT * FROM cms.TemplatesControlsView ORDER BY TPC_ControlId", false);
        }

        /// <summary>
        /// Returns collection of template controls of all templates
        /// </summary>
        private List<TemplateControl> GetTemplatesControls()
        {
            // Groups consecutive rows with the same control id into one TemplateControl. The
            // control-level fields come from the group's last row and the descriptions from every
            // row in it. Example: ids 5, 5, 7 give control 5 with two descriptions, built when row
            // 2 breaks the run, then control 7 with one description, built after the loop.
            int i = 0, j = 0;
            var controlsTable = GetTemplatesControlsView();
            var controlsForTemplate = new List<TemplateControl>();

            var controlsDescriptions = new List<TemplateControlDescription>();

            if (controlsTable.Rows.Count > 0)
            {
                for (i = 0; i < controlsTable.Rows.Count; i++)
                {
                    // j tracks the control id of the group currently being collected.
                    if (i == 0)
                        j = (int)controlsTable.Rows[i][TPC_ControlId];


                    // A new id closes the previous group. That group is built from the prior row
                    // before the description list is reset.
                    if (i > 0 && j != (int)controlsTable.Rows[i][TPC_ControlId])
                    {
                        //tady u předchozího řádku
                        controlsForTemplate.Add(GetTemplateControlFromDataRow(controlsTable.Rows[i - 1], controlsDescriptions));
                        controlsDescriptions.Clear();

                        j = (int)controlsTable.Rows[i][TPC_ControlId];
                    }

                    controlsDescriptions.Add(GetTemplateControlDescriptionFromDataRow(controlsTable.Rows[i]));
                }
                // Builds the final group, which no id change closes. i equals the row count here,
                // so i - 1 is the last row.
                controlsForTemplate.Add(GetTemplateControlFromDataRow(controlsTable.Rows[i - 1], controlsDescriptions));
            }

            return controlsForTemplate;
        }


        /// <summary>
        /// Returns one defaults object per view row, in the view's order. The list is presized to
        /// the row count.
        /// </summary>
        private List<TemplateControlDefaults> GetTemplatesControlsDefaults()
        {
            var controlsTable = GetTemplatesControlsDefaultsView();
            var controlValues = new List<TemplateControlDefaults>(controlsTable.Rows.Count);

            foreach (DataRow dr in controlsTable.Rows)
                controlValues.Add(GetTemplateControlValueFromDataRow(dr));

            return controlValues;
        }


        private void SaveTemplateControls(Template tpl)
        {
            // Starts the save at the root controls, the ones without a parent; their descendants
            // are reached through the recursion.
            SaveTemplateControls(
                tpl.Controls.Values.Where(tc => tc.ParentControlId == null),
                tpl.Controls.Values,
                tpl.TemplateId.Value
            );
        }

        /// <summary>
        /// Saves depth first, each control before its children. The parent's real id is therefore
        /// already assigned, both on the parent and on the children's ParentControlId, when the
        /// children are selected and saved.
        /// </summary>
        private void SaveTemplateControls(IEnumerable<TemplateControl> ctrlsToSave, IEnumerable<TemplateControl> allCtrls, int templateId)
        {
            foreach (var tc in ctrlsToSave)
            {
                SaveTemplateControl(tc, allCtrls, templateId);

                //rekurzivne uložit všechny podřízené kontejnery
                SaveTemplateControls(allCtrls.Where(c => c.ParentControlId.HasValue && c.ParentControlId == tc.ControlId.Value), allCtrls, templateId);
            }
        }

        /// <summary>
        /// Save specified template control metadata
        /// </summary>
        /// <param name="ctrl">Control to save</param>
        /// <param name="allCtrls">All controls from given template</param>
        /// <param name="templateId">Template id</param>
        private void SaveTemplateControl(TemplateControl ctrl, IEnumerable<TemplateControl> allCtrls, int templateId)
        {
            // The first description writes the full control record and returns its id. Later
            // descriptions send nulls for all control fields and add only their language text. A
            // control with no descriptions is not written itself, though its defaults still are.
            int? retValue;
            for (int i = 0; i < ctrl.Descriptions.Count; i++)
            {
                if (i == 0)
                {
                    retValue = SaveTemplateControl(ctrl.ControlId, templateId, ctrl.ParentControlId, ctrl.Order, ctrl.ControlName, ctrl.IsContainer,
                                                  (byte)ctrl.ControlType, ctrl.ClassName, (byte)ctrl.MetaBinding,
                                                  (byte?)ctrl.ApiAvailability,
                                                  ctrl.Descriptions[i].AdminLanguageId,
                                                  ctrl.Descriptions[i].Name,
                                                  ctrl.Descriptions[i].Description);

                    ctrl.ControlId = retValue;
                    ctrl.TemplateId = templateId;

                    // A control created in the editor has a temporary id, and its children point
                    // at that id. Once the database id is known, those children are redirected to
                    // it before they are saved, and the temporary id is cleared.
                    if (ctrl.tempControlId != null)
                    {
                        //pokud se ladí ParentControlId pro všechny controly které mají rodičovský kontejner s dočasným tempControlId
                        //tak se pro tyto ctrls je nahradí něreálným číslem ktereré přiřadila vnitřní databáze
                        allCtrls.Where(tc => tc.ParentControlId == ctrl.tempControlId.Value).ToList().ForEach(tc => tc.ParentControlId = retValue);
                        ctrl.tempControlId = null;
                    }
                }
                else
                    SaveTemplateControl(ctrl.ControlId, null, null, null, null, null, null, null, null, null,
                                          ctrl.Descriptions[i].AdminLanguageId,
                                          ctrl.Descriptions[i].Name,
                                          ctrl.Descriptions[i].Description);
            }

            //ladi nastaveni controlu
            if (ctrl.Defaults != null)
            {
                // Each default is stored under the control's database id, once per language. The
                // id is also copied onto the defaults object, and missing metadata is sent as an
                // empty string.
                int? tempId = null;
                foreach (TemplateControlDefaults tcd in ctrl.Defaults.Values)
                {
                    tempId = ctrl.ControlId;
                    SaveTemplateControlDefaults(tempId.Value, tcd.LanguageId, tcd.Value, tcd.Date, tcd.Ident, tcd.State, tcd.MetaData != null ? tcd.MetaData.Serialize() : string.Empty, tcd.XmlStringOptions);
                    tcd.TemplateControlId = tempId.Value;
                }
            }

        }
        #endregion


        #endregion
    }
}
