/*
 * Loads global controls from the cms.GlobalControlsView view and writes or removes them through
 * the cms.GlobalControls_Save and cms.GlobalControls_Delete stored procedures. The view returns
 * one row per control and language, and GetGlobalControls walks the rows in id order, folding each
 * run of equal ids into one GlobalControl whose per-language values come from every row in the
 * run. Saving a GlobalControl calls the private parameter-level Save once per language value. The
 * first call for a new control returns the id through an InputOutput parameter, and later calls
 * reuse that id.
 */
namespace Obrovio.CMS.DAL
{
    #region Using Directives

    using Common;
    using Common.DAL;
    using Microsoft.Data.SqlClient;
    using Enums;
    using GlobalControls;
    using Templates;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    #endregion

    /// <summary>
    /// Class DataAccessLayer.
    /// </summary>
    /// <seealso cref="Obrovio.Common.DAL.UniformDatabaseAccess{Obrovio.CMS.DAL.GlobalControlsDAL}" />
    internal class GlobalControlsDAL : UniformDatabaseAccess<GlobalControlsDAL>
    {
        /// <summary>
        /// Column names in the view; prefixed with At they also serve as the stored procedure
        /// parameter names.
        /// </summary>
        private const string At = "@";
        private const string GCL_Id = "GCL_Id";
        private const string GCL_ParentId = "GCL_ParentId";
        private const string GCL_Name = "GCL_Name";
        private const string GCL_Order = "GCL_Order";
        private const string GCL_IsContainer = "GCL_IsContainer";
        private const string GCL_ControlType = "GCL_ControlType";
        private const string GCL_ClassName = "GCL_ClassName";
        private const string GCL_IsLocalizable = "GCL_IsLocalizable";
        private const string GCL_Created = "GCL_Created";
        private const string GCL_Modified = "GCL_Modified";
        private const string GCL_Description = "GCL_Description";
        private const string GCL_ApiAvailability = "GCL_ApiAvailability";
        private const string LNG_LanguageId = "LNG_LanguageId";
        private const string GCL_Value = "GCL_Value";
        private const string GCL_Date = "GCL_Date";
        private const string GCL_Ident = "GCL_Ident";
        private const string GCL_State = "GCL_State";
        private const string GCL_Meta = "GCL_Meta";

        /// <summary>
        /// Retrieve a GlobalControl instance from a DataRow object
        /// </summary>
        GlobalControl GetGlobalControlFromDataRow(DataRow dr, List<GlobalControlValue> values)
        {
            // Create and return the new GlobalControl instance.
            return new GlobalControl(
                Convert.ToInt32(dr[GCL_Id]),
                dr.IsNull(GCL_ParentId) ? (int?)null : Convert.ToInt32(dr[GCL_ParentId]),
                Convert.ToString(dr[GCL_Name]),
                Convert.ToInt32(dr[GCL_Order]),
                Convert.ToBoolean(dr[GCL_IsContainer]),
                (ControlType)Convert.ToByte(dr[GCL_ControlType]),
                Convert.ToString(dr[GCL_ClassName]),
                Convert.ToBoolean(dr[GCL_IsLocalizable]),
                dr.IsNull(GCL_ApiAvailability) ? (GlobalControlAvailability?)null : (GlobalControlAvailability)Convert.ToByte(dr[GCL_ApiAvailability]),
                Convert.ToDateTime(dr[GCL_Created]),
                Convert.ToDateTime(dr[GCL_Modified]),
                values.ToDictionary(key => key.LanguageId.HasValue ? key.LanguageId.Value : 0),
                dr.IsNull(GCL_Description) ? new GlobalControlDescriptions() : GlobalControlDescriptions.Deserialize(dr[GCL_Description].ToString())
                );
        }

        /// <summary>
        /// Retrieve a GlobalControlValue instance from a DataRow object
        /// </summary>
        GlobalControlValue GetGlobalControlValueFromDataRow(DataRow dr)
        {
            // Every NULL column becomes null, except the language id, which becomes 0; rows
            // without a language therefore end up under key 0 in the control's value dictionary.
            return new GlobalControlValue(
                dr.IsNull(GCL_Name) ? null : Convert.ToString(dr[GCL_Name]),
                dr.IsNull(LNG_LanguageId) ? 0 : Convert.ToInt32(dr[LNG_LanguageId]),
                dr.IsNull(GCL_Value) ? null : Convert.ToString(dr[GCL_Value]),
                dr.IsNull(GCL_Date) ? (DateTime?)null : Convert.ToDateTime(dr[GCL_Date]),
                dr.IsNull(GCL_Ident) ? (int?)null : Convert.ToInt32(dr[GCL_Ident]),
                dr.IsNull(GCL_State) ? (bool?)null : Convert.ToBoolean(dr[GCL_State]),
                dr.IsNull(GCL_Meta) ? null : Convert.ToString(dr[GCL_Meta])
                );
        }
        /// <summary>
        /// The ORDER BY GCL_Id is required: GetGlobalControls groups rows only by spotting id
        /// changes between neighbours, so unsorted rows would split one control into several.
        /// </summary>
        DataTable GetGlobalControlView()
        {
            string query = "SELECT * FROM cms.GlobalControlsView ORDER BY GCL_Id";
            return GetDataTable(query, false);
        }

        /// <summary>
        /// Example: rows with ids 5, 5, 7 give two controls, 5 with two values and 7 with one. An
        /// empty view returns an empty list.
        /// </summary>
        internal List<GlobalControl> GetGlobalControls()
        {
            var i = 0;
            int controlId = 0;

            List<GlobalControl> Controls = new List<GlobalControl>();
            var controlView = GetGlobalControlView();
            List<GlobalControlValue> values = new List<GlobalControlValue>();

            if (controlView.Rows.Count > 0)
            {
                for (i = 0; i < controlView.Rows.Count; i++)
                {
                    if (i == 0)
                        controlId = (int)controlView.Rows[i][GCL_Id];

                    // The id changed, so the previous row closes the run; its control-level
                    // columns are used, since every row of one control repeats them.
                    if (i > 0 && controlId != (int)controlView.Rows[i][GCL_Id])
                    {
                        // ToDictionary throws if two rows of the same control share a language id,
                        // counting a null language as 0.
                        Controls.Add(GetGlobalControlFromDataRow(controlView.Rows[i - 1], values));
                        // Clearing is possible because ToDictionary has already copied the values
                        // into a new dictionary owned by the built control.
                        values.Clear();
                        controlId = (int)controlView.Rows[i][GCL_Id];
                    }
                    // Runs for every row, including the first row of a new run right after the
                    // flush above, so no value is dropped.
                    values.Add(GetGlobalControlValueFromDataRow(controlView.Rows[i]));
                }
                // After the loop, i equals Rows.Count, so Rows[i - 1] is the last row; this emits
                // the final run, which the loop itself never flushes.
                Controls.Add(GetGlobalControlFromDataRow(controlView.Rows[i - 1], values));
            }

            return Controls;
        }

        /// <summary>
        /// Nullable arguments travel as DBNull. Name, class name and descriptions are also sent as
        /// DBNull when empty, while value and meta send an empty string as it is.
        /// </summary>
        int? Save(int? id, int? parentId, string name, int? order, bool? isContainer, byte? controlType, string className, bool? isLocalizable, byte? apiAvailability, string descriptions, int? languageId, string value, DateTime? date, int? ident, bool? state, string meta)
        {
            const string At = "@";
            const string GCL_Id = "GCL_Id";
            const string GCL_ParentId = "GCL_ParentId";
            const string GCL_Name = "GCL_Name";
            const string GCL_Order = "GCL_Order";
            const string GCL_IsContainer = "GCL_IsContainer";
            const string GCL_ControlType = "GCL_ControlType";
            const string GCL_ClassName = "GCL_ClassName";
            const string GCL_IsLocalizable = "GCL_IsLocalizable";
            const string GCL_ApiAvailability = "GCL_ApiAvailability";
            const string GCL_Description = "GCL_Description";
            const string LNG_LanguageId = "LNG_LanguageId";
            const string GCL_Value = "GCL_Value";
            const string GCL_Date = "GCL_Date";
            const string GCL_Ident = "GCL_Ident";
            const string GCL_State = "GCL_State";
            const string GCL_Meta = "GCL_Meta";

            // InputOutput lets the procedure receive a null id for a new control and hand back the
            // id it assigned.
            SqlParameter sqlParameterId = new SqlParameter(At + GCL_Id, id ?? (object)DBNull.Value) { SqlDbType = SqlDbType.Int, Direction = ParameterDirection.InputOutput };

            string SP = "cms.GlobalControls_Save";

            SqlParameter[] sqlParms ={
                                        sqlParameterId
                                        , new SqlParameter(At + GCL_ParentId, parentId ?? (object)DBNull.Value)
                                        , new SqlParameter(At + GCL_Name, !string.IsNullOrEmpty(name) ? name : (object)DBNull.Value)
                                        , new SqlParameter(At + GCL_Order, order ?? (object)DBNull.Value)
                                        , new SqlParameter(At + GCL_IsContainer, isContainer ?? (object)DBNull.Value)
                                        , new SqlParameter(At + GCL_ControlType, controlType ?? (object)DBNull.Value)
                                        , new SqlParameter(At + GCL_ClassName, !string.IsNullOrEmpty(className) ? className : (object)DBNull.Value)
                                        , new SqlParameter(At + GCL_IsLocalizable, isLocalizable ?? (object)DBNull.Value)
                                        , new SqlParameter(At + GCL_ApiAvailability, apiAvailability ?? (object)DBNull.Value)
                                        , new SqlParameter(At + GCL_Description, !string.IsNullOrEmpty(descriptions) ? descriptions : (object)DBNull.Value)
                                        , new SqlParameter(At + LNG_LanguageId, languageId ?? (object)DBNull.Value)
                                        , new SqlParameter(At + GCL_Value, value ?? (object)DBNull.Value)
                                        , new SqlParameter(At + GCL_Date, date ?? (object)DBNull.Value)
                                        , new SqlParameter(At + GCL_Ident, ident ?? (object)DBNull.Value)
                                        , new SqlParameter(At + GCL_State, state ?? (object)DBNull.Value)
                                        , new SqlParameter(At + GCL_Meta, meta ?? (object)DBNull.Value)
                                        };

            // The row count from ExecuteNonQuery is ignored; only the output id is read
            // afterwards.
            ExecuteStoredProcedure(SP, (cmd) => cmd.ExecuteNonQuery(), sqlParms);

            // The output value is converted as the procedure left it; the only guard is the null
            // check.
            return sqlParameterId.Value != null ? Convert.ToInt32(sqlParameterId.Value) : (int?)null;
        }

        internal void Save(GlobalControl ctrl)
        {
            int? controlId;

            //If ctrl is modified or is new, save the control with all languages, else just save the language values
            if (ctrl.isModified || ctrl.Id == null)
            {
                // With no language values the loop never runs, so nothing reaches the database and
                // a new control keeps a null Id.
                foreach (var langValue in ctrl.LanguageValues.Values)
                {
                    // Example: a new control with languages 1 and 2. The first pass sends a null
                    // id and all control fields, and gets back, say, 42. With isModified cleared,
                    // the second pass sends 42 with language 2's value fields only.
                    if (ctrl.Id == null || ctrl.isModified)
                    {
                        // Descriptions are always serialized here. Missing metadata is sent as an
                        // empty string, not DBNull.
                        controlId = Save(
                            ctrl.Id,
                            ctrl.ParentId,
                            ctrl.Name,
                            ctrl.Order,
                            ctrl.IsContainer,
                            (byte)ctrl.ControlType,
                            ctrl.ClassName,
                            ctrl.IsLocalizable,
                            ctrl.ApiAvailability == null ? null : (byte?)ctrl.ApiAvailability,
                            ctrl.Descriptions.Serialize(),
                            langValue.LanguageId,
                            langValue.Value,
                            langValue.Date,
                            langValue.Ident,
                            langValue.State,
                            langValue.MetaData != null ? langValue.MetaData.Serialize() : string.Empty
                            );

                        // Only a new control adopts the returned id; an existing control's Id
                        // stays as it was.
                        if (ctrl.Id == null && controlId != null)
                            ctrl.Id = controlId.Value;
                    }
                    else
                        controlId = Save(
                        ctrl.Id,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        langValue.LanguageId,
                        langValue.Value,
                        langValue.Date,
                        langValue.Ident,
                        langValue.State,
                        langValue.MetaData != null ? langValue.MetaData.Serialize() : string.Empty
                        );

                    // Cleared for every value written, whether or not it was flagged as modified.
                    langValue.IsModified = false;
                    // Clearing this inside the loop puts every later language of the same control
                    // on the value-only branch.
                    ctrl.isModified = false;
                }
                // Also clears the flag when there were no language values, in which case the loop
                // body never ran.
                ctrl.isModified = false;
            }
            else
            {
                // An unchanged control still resends all its language values, not only those
                // flagged IsModified, passing null for every control-level field.
                foreach (var langValue in ctrl.LanguageValues.Values)
                {
                    controlId = Save(
                        ctrl.Id,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        langValue.LanguageId,
                        langValue.Value,
                        langValue.Date,
                        langValue.Ident,
                        langValue.State,
                        langValue.MetaData != null ? langValue.MetaData.Serialize() : string.Empty
                        );
                    langValue.IsModified = false;
                }
            }
        }

        /// <summary>
        /// A control that was never saved has a null Id and is skipped without a database call.
        /// </summary>
        internal void Delete(GlobalControl ctrl)
        {
            if (ctrl.Id != null)
                Delete(ctrl.Id.Value);
        }

        internal void Delete(int ctrlId)
        {
            const string SP = "cms.GlobalControls_Delete";
            const string GCL_Id = "GCL_Id";

            // Runs the delete procedure for this id and ignores the affected row count.
            ExecuteStoredProcedure(SP, (cmd) => cmd.ExecuteNonQuery(), new SqlParameter(At + GCL_Id, ctrlId));
        }
    }
}
