using System;
using System.Data;

namespace Obrovio.CMS.Workflows
{
    /// <summary>
    /// WorkflowHistoryElementListItem class
    /// </summary>
    public class WorkflowHistoryElementListItem
    {
        #region Public properties

        /// <summary>
        /// Gets of sets workflow history element unique id
        /// </summary>
        public Guid WorkflowHistoryElementId { get; set; }

        /// <summary>
        /// Gets or sets workflow history unique id to which this workflow history element belongs
        /// </summary>
        public Guid WorkflowHistoryId { get; set; }

        /// <summary>
        /// Gets or sets workflow id
        /// </summary>
        public int WorkflowId { get; set; }

        /// <summary>
        /// Gets or sets workflow history element creation date
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Gets or sets notes provided with result
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Gets or sets workflow history result notes
        /// </summary>
        public string WorkflowHistoryNotes { get; set; }

        /// <summary>
        /// Gets of sets tree item id
        /// </summary>
        public int TreeItemId { get; set; }

        /// <summary>
        /// Gets or sets tree item history id
        /// </summary>
        public int TreeItemHistoryId { get; set; }

        /// <summary>
        /// Gets or sets step id
        /// </summary>
        public int StepId { get; set; }

        /// <summary>
        /// Gets of sets step order
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Gets or sets user id of user that initiated workflow
        /// </summary>
        public int InitiatedByUserId { get; set; }

        /// <summary>
        /// Gets or sets workflow step result
        /// </summary>
        public WorkflowResult? Result { get; set; }

        /// <summary>
        /// Gets or sets result date
        /// </summary>
        public DateTime? DateResult { get; set; }

        /// <summary>
        /// Gets or sets workflow history result
        /// </summary>
        public WorkflowResult? WorkflowResult { get; set; }

        /// <summary>
        /// Gets or sets workflow history result date
        /// </summary>
        public DateTime? WorkflowDateResult { get; set; }

        /// <summary>
        /// Gets or sets value indicating whether user has permission to accept/reject / workflow history item or not
        /// This property is calculated only for workflow element items which have result not provided
        /// </summary>
        public bool? CanAccept { get; set; }

        #endregion Public properties

        #region Constructors

        /// <summary>
        /// Initializes new instance of this class
        /// </summary>
        /// <param name="dr">Data row containing values for this object</param>
        public WorkflowHistoryElementListItem(DataRow dr)
        {
            this.WorkflowHistoryElementId = new Guid(Convert.ToString(dr["WHE_WorkflowHistoryElementId"]));
            this.WorkflowHistoryId = new Guid(Convert.ToString(dr["WFH_WorkflowHistoryId"]));
            this.WorkflowId = Convert.ToInt32(dr["WKF_WorkflowId"]);
            this.DateCreated = Convert.ToDateTime(dr["WHE_DateCreated"]);
            // A null from either notes column becomes an empty string.
            this.Notes = Convert.ToString(dr["WHE_Notes"]);

            this.TreeItemId = Convert.ToInt32(dr["TIT_TreeItemId"]);
            this.TreeItemHistoryId = Convert.ToInt32(dr["TIH_TreeItemHistoryId"]);
            this.StepId = Convert.ToInt32(dr["WST_StepId"]);
            this.Order = Convert.ToInt32(dr["WHE_Order"]);
            // USR_UserId here is the user who started the workflow, not the user who gave a
            // result.
            this.InitiatedByUserId = Convert.ToInt32(dr["USR_UserId"]);
            this.Result = dr.IsNull("WHE_Result") ? null : (WorkflowResult?)Convert.ToByte(dr["WHE_Result"]);
            this.DateResult = dr.IsNull("WHE_DateResult") ? null : (DateTime?)Convert.ToDateTime(dr["WHE_DateResult"]);
            this.WorkflowHistoryNotes = Convert.ToString(dr["WFH_Notes"]);
            // The run result can be null while a step result is already set, for example when a
            // run is still in progress.
            this.WorkflowResult = dr.IsNull("WFH_Result") ? null : (WorkflowResult?)Convert.ToByte(dr["WFH_Result"]);
            this.WorkflowDateResult = dr.IsNull("WFH_DateResult") ? null : (DateTime?)Convert.ToDateTime(dr["WFH_DateResult"]);

            // CanAccept is filled only when the query supplied the column. Otherwise it stays
            // null.
            if(dr.Table.Columns.Contains("CanAccept"))
                this.CanAccept = Convert.ToString(dr["CanAccept"]) == "1";
        }

        #endregion Constructors
    }
}
