using System;
using System.Data;

namespace Obrovio.CMS.Workflows
{
    /// <summary>
    /// One step of a workflow, built from a database row whose columns carry the WST_, WKF_, USR_
    /// and URO_ prefixes.
    /// </summary>
    public class WorkflowStep
    {
        /// <summary>
        /// Step ID
        /// </summary>
        public int StepId { get; set; }

        /// <summary>
        /// Workflow id
        /// </summary>
        public int WorkflowId { get; set; }

        /// <summary>
        /// Step order
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Step description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// User ID
        /// </summary>
        public int? UserId { get; set; }

        /// <summary>
        /// User role ID
        /// </summary>
        public int? UserRoldId { get; set; }

        public WorkflowStep() {}

        public WorkflowStep(DataRow dr)
        {
            // Every column named here must exist in the row, or the indexer throws; the
            // non-nullable columns must not hold DBNull.
            StepId = Convert.ToInt32(dr["WST_StepId"]);
            WorkflowId = Convert.ToInt32(dr["WKF_WorkflowId"]);
            Order = Convert.ToInt32(dr["WST_Order"]);
            Description = Convert.ToString(dr["WST_Description"]);
            // USR_UserId and URO_UserRoleId may be DBNull; a null column maps to a null property,
            // because Convert.ToInt32 on DBNull would throw.
            UserId = dr.IsNull("USR_UserId") ? default(int?) : Convert.ToInt32(dr["USR_UserId"]);
            UserRoldId = dr.IsNull("URO_UserRoleId") ? default(int?) : Convert.ToInt32(dr["URO_UserRoleId"]);
        }
    }
}
