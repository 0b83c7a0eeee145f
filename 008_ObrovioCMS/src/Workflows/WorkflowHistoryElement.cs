using System;
using System.Data;

namespace Obrovio.CMS.Workflows
{
    /// <summary>
    /// WorkflowHistoryElement class
    /// </summary>
    public class WorkflowHistoryElement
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
        /// Gets or sets step id
        /// </summary>
        public int StepId { get; set; }

        /// <summary>
        /// Gets of sets step order
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Gets or sets step creation date
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Gets or sets assigned user id
        /// </summary>
        public int? AssignedUserId { get; set; }

        /// <summary>
        /// Gets or sets assigned role id
        /// </summary>
        public int? AssignedRoleId { get; set; }

        /// <summary>
        /// Gets or sets notes provided with result
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Gets or sets result user id
        /// </summary>
        public int? ResultUserId { get; set; }

        /// <summary>
        /// Gets or sets result date
        /// </summary>
        public DateTime? DateResult { get; set; }

        /// <summary>
        /// Gets or sets workflow step result
        /// </summary>
        public WorkflowResult? Result { get; set; }

        #endregion Public properties

        #region Constructors

        /// <summary>
        /// Initializes new instance of this class
        /// </summary>
        public WorkflowHistoryElement()
        {
            // A new element gets a fresh id, but WorkflowHistoryId stays Guid.Empty until the
            // caller sets it.
            this.WorkflowHistoryElementId = Guid.NewGuid();
        }

        /// <summary>
        /// Initializes new instance of this class
        /// </summary>
        /// <param name="dr">Data row containing values for this object</param>
        public WorkflowHistoryElement(DataRow dr)
        {
            // Both ids must be in Guid text form, or a FormatException is thrown.
            this.WorkflowHistoryElementId = new Guid(Convert.ToString(dr["WHE_WorkflowHistoryElementId"]));
            this.WorkflowHistoryId = new Guid(Convert.ToString(dr["WFH_WorkflowHistoryId"]));
            this.StepId = Convert.ToInt32(dr["WST_StepId"]);
            this.Order = Convert.ToInt32(dr["WHE_Order"]);
            this.DateCreated = Convert.ToDateTime(dr["WHE_DateCreated"]);
            // A step may be assigned to a user, to a role, or to neither. Each null stays null
            // rather than becoming zero.
            this.AssignedUserId = dr.IsNull("USR_AssignedUserId") ? null : (int?)Convert.ToInt32(dr["USR_AssignedUserId"]);
            this.AssignedRoleId = dr.IsNull("URO_AssignedRoleId") ? null : (int?)Convert.ToInt32(dr["URO_AssignedRoleId"]);
            // A null WHE_Notes becomes an empty string, not null.
            this.Notes = Convert.ToString(dr["WHE_Notes"]);
            // The result user, date and result stay null until the step has been decided.
            this.ResultUserId = dr.IsNull("USR_ResultUserId") ? null : (int?)Convert.ToInt32(dr["USR_ResultUserId"]);
            this.DateResult = dr.IsNull("WHE_DateResult") ? null : (DateTime?)Convert.ToDateTime(dr["WHE_DateResult"]);
            // The stored byte is cast straight to WorkflowResult, so unknown codes are not
            // rejected.
            this.Result = dr.IsNull("WHE_Result") ? null : (WorkflowResult?)Convert.ToByte(dr["WHE_Result"]);
        }

        #endregion Constructors
    }
}
