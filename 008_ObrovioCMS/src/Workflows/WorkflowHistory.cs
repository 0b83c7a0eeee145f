using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Obrovio.CMS.Workflows
{
    /// <summary>
    /// Workflow history class
    /// </summary>
    public class WorkflowHistory
    {
        #region Public properties

        /// <summary>
        /// Gets unique workflow history id
        /// </summary>
        public Guid WorkflowHistoryId { get; private set; }

        /// <summary>
        /// Gets of sets workflow id
        /// </summary>
        public int WorkflowId { get; set; }

        /// <summary>
        /// Gets of sets tree item id
        /// </summary>
        public int TreeItemId { get; set; }

        /// <summary>
        /// Gets or sets tree item history id
        /// </summary>
        public int TreeItemHistoryId { get; set; }

        /// <summary>
        /// Gets or sets user id
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// Gets or sts workflow result notes
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Gets or sets workflow history creation date
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Gets or sets workflow history result date
        /// </summary>
        public DateTime? DateResult { get; set; }

        /// <summary>
        /// Gets or sets workflow history result
        /// </summary>
        public WorkflowResult? Result { get; set; }

        /// <summary>
        /// Gets or sets collection of language ids to which this workflow templates applies
        /// </summary>
        public List<int> LanguageIds { get; set; }

        #endregion Public properties

        #region Constructors

        /// <summary>
        /// Initializes new instance of this class
        /// </summary>
        public WorkflowHistory()
        {
            // A new history gets its own id here, because the setter is private and cannot be
            // assigned later.
            this.WorkflowHistoryId = Guid.NewGuid();
            this.LanguageIds = new List<int>();
        }

        /// <summary>
        /// Initializes new instance of this class
        /// </summary>
        /// <param name="dr">Data row containing values for this object</param>
        /// <param name="languagesDataTable">Data table containing languages ids</param>
        public WorkflowHistory(DataRow dr, DataTable languagesDataTable)
        {
            // The id comes in as text, so it must be a Guid string that Guid accepts, or a
            // FormatException is thrown.
            this.WorkflowHistoryId = new Guid(Convert.ToString(dr["WFH_WorkflowHistoryId"]));
            this.WorkflowId = Convert.ToInt32(dr["WKF_WorkflowId"]);
            this.TreeItemId = Convert.ToInt32(dr["TIT_TreeItemId"]);
            this.TreeItemHistoryId = Convert.ToInt32(dr["TIH_TreeItemHistoryId"]);
            this.UserId = Convert.ToInt32(dr["USR_UserId"]);
            this.Notes = Convert.ToString(dr["WFH_Notes"]);
            this.DateCreated = Convert.ToDateTime(dr["WFH_DateCreated"]);
            // A null date or result means the workflow has not finished yet.
            this.DateResult = dr.IsNull("WFH_DateResult") ? null : (DateTime?)Convert.ToDateTime(dr["WFH_DateResult"]);
            // The byte is cast to the enum without checking it. An unknown code is kept as an
            // undefined WorkflowResult value.
            this.Result = dr.IsNull("WFH_Result") ? null : (WorkflowResult?)Convert.ToByte(dr["WFH_Result"]);
            // Each language row must have LNG_LanguageId, and an empty table gives an empty list.
            this.LanguageIds = languagesDataTable.AsEnumerable().Where(row => new Guid(Convert.ToString(row["WFH_WorkflowHistoryId"])) == this.WorkflowHistoryId).Select(row => Convert.ToInt32(row["LNG_LanguageId"])).ToList();
        }

        #endregion Constructors
    }
}
