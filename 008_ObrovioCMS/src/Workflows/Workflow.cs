using System;
using System.Collections.Generic;
using System.Data;

namespace Obrovio.CMS.Workflows
{
    /// <summary>
    /// Workflow class
    /// </summary>
    public class Workflow
    {
        #region Public properties

        /// <summary>
        /// Gets of sets unique workflow id
        /// </summary>
        public int WorkflowId { get; set; }

        /// <summary>
        /// Gets or sets workflow name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets workflow description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets workflow enabled status
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets workflow creation date
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Gets or sets workflow modification date
        /// </summary>
        public DateTime DateModified { get; set; }

        /// <summary>
        /// Gets or sets collection of workflow steps
        /// </summary>
        public List<WorkflowStep> Steps { get; set; }

        #endregion Public properties

        #region Constructors

        /// <summary>
        /// Initializes new instance of this class
        /// </summary>
        public Workflow()
        {
            this.Steps = new List<WorkflowStep>();
        }

        /// <summary>
        /// Initializes new instance of this class from data row
        /// </summary>
        /// <param name="dr">Data row containing values for this object</param>
        public Workflow(DataRow dr)
        {
            this.WorkflowId = Convert.ToInt32(dr["WKF_WorkflowId"]);
            this.Name = Convert.ToString(dr["WKF_Name"]);
            this.Description = Convert.ToString(dr["WKF_Description"]);
            this.IsEnabled = Convert.ToBoolean(dr["WKF_IsEnabled"]);
            this.DateCreated = Convert.ToDateTime(dr["WKF_DateCreated"]);
            this.DateModified = Convert.ToDateTime(dr["WKF_DateModified"]);
            // Steps are never read from this row. They start empty and are filled separately.
            this.Steps = new List<WorkflowStep>();
        }

        #endregion Constructors
    }
}
