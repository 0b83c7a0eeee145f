/*
 * Stores workflow definitions (a named workflow with ordered steps) and drives runs of them
 * against tree items. All data goes through WorkflowsDAL and, for publishing, CmsDAL, via
 * UniformDatabaseAccess. Calls that depend on who is acting read the current user from
 * ApplicationContext. StartWorkflow writes a history row plus an element for the first step. Each
 * call to SetWorkflowHistoryElementResult records one element's result and re-reads it to confirm
 * the write. It then either inserts an element for the next step or closes the history; a
 * successful final step publishes the tree item revision for the run's languages. Failures are
 * written to the audit log and returned as a failed Status.
 */
namespace Obrovio.CMS.Workflows
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Obrovio.CMS.DAL;
    using Obrovio.CMS.Pages;
    using Obrovio.Common;
    using Obrovio.Common.DAL;
    using Obrovio.Common.Security.Auditing;

    /// <summary>
    /// A singleton, so callers share one instance. IAuditable supplies the source name used when
    /// this instance is passed as the source of audit entries.
    /// </summary>
    public class WorkflowsManager : Singleton<WorkflowsManager>, IAuditable
    {
        /// <summary>
        /// These messages are used by SetWorkflowHistoryElementResult as the text of the audit
        /// entry returned when a check fails.
        /// </summary>
        private const string WKF_ElementHasResult = "Workflow history element already has a result.";
        private const string WKF_ElementMissing = "Workflow history element doesn't exist.";
        private const string WKF_ElementNotAssignedToCurrentUser = "Workflow history element has not been assigned to current user.";
        private const string WKF_ElementUpdateFailed = "Workflow history element result cannot be set.";
        private const string WKF_HistoryMissing = "Workflow history doesn't exist.";

        private const string WKF_HistoryStartedByOtherUser = "Workflow has been started by another user.";

        private const string WKF_HistoryUpdateFailed = "Workflow history result cannot be set.";
        private const string WKF_WorkflowMissing = "Workflow doesn't exist.";
        private const string WKF_WorkflowStepMissing = "Workflow step doesn't exist.";

        /// <summary>
        /// A WorkflowId above zero means an update; zero or below means an insert. The transaction
        /// is required. Any exception is logged and returned as a failed Status, and ending the
        /// transaction is left to the caller. On success the Status carries the workflow id.
        /// </summary>
        public Status SaveWorkflow(Workflow workflow, SqlTransactionContainer transaction)
        {
            if (transaction == null)
            {
                throw new ArgumentNullException("transaction");
            }

            try
            {
                if (workflow.WorkflowId > 0)  // Update.
                {
                    // Loads the stored definition without the transaction, before anything is
                    // written, so it can be compared with the incoming steps. If no workflow is
                    // stored under the id, the null result makes the step comparison throw, and
                    // the catch turns this into a failed Status.
                    var dbWorkflow = GetWorkflow(workflow.WorkflowId);

                    UniformDatabaseAccess<WorkflowsDAL>.Instance.SaveWorkflow(workflow.WorkflowId, workflow.Name, workflow.Description, workflow.IsEnabled, ApplicationContext.Current.MembershipProvider.GetUser().UserId, transaction);

                    // Picks stored steps whose StepId no longer appears in the incoming list. For
                    // example, with stored steps 4, 5 and 6 and incoming steps 4, 6 and a new step
                    // with StepId 0, only step 5 is deleted.
                    var idsOfRemovedSteps = dbWorkflow.Steps.Where(s => workflow.Steps.All(s2 => s2.StepId != s.StepId)).Select(s => s.StepId).ToList();
                    if (idsOfRemovedSteps.Count > 0)
                    {
                        UniformDatabaseAccess<WorkflowsDAL>.Instance.DeleteWorkflowSteps(idsOfRemovedSteps, transaction);
                    }

                    // Orders are renumbered from 1 without gaps, following the caller's Order
                    // values. For example, incoming orders 10, 3 and 7 are saved as 3→1, 7→2 and
                    // 10→3. This keeps the "next step" lookup in SetWorkflowHistoryElementResult
                    // consistent.
                    int order = 1;
                    foreach (var step in workflow.Steps.OrderBy(s => s.Order))
                    {
                        UniformDatabaseAccess<WorkflowsDAL>.Instance.SaveWorkflowStep(step.StepId, workflow.WorkflowId, order++, step.Description, step.UserId, step.UserRoldId, transaction);
                    }

                    return new Status(true, workflow.WorkflowId);
                }
                else // Insert.
                {
                    // In this branch, the value returned by SaveWorkflow becomes the new
                    // workflow's id and is used for its steps. The update branch ignores this
                    // value.
                    int idOfAddedWorkflow = UniformDatabaseAccess<WorkflowsDAL>.Instance.SaveWorkflow(
                        workflow.WorkflowId,
                        workflow.Name,
                        workflow.Description,
                        workflow.IsEnabled,
                        ApplicationContext.Current.MembershipProvider.GetUser().UserId,
                        transaction);

                    int order = 1;
                    foreach (var step in workflow.Steps.OrderBy(s => s.Order))
                    {
                        UniformDatabaseAccess<WorkflowsDAL>.Instance.SaveWorkflowStep(step.StepId, idOfAddedWorkflow, order++, step.Description, step.UserId, step.UserRoldId, transaction);
                    }

                    return new Status(true, idOfAddedWorkflow);
                }
            }
            catch (Exception ex)
            {
                // The exception is recorded with this manager as its source. The resulting entry
                // is returned so the caller can report it.
                AuditEntry auditEntry = CommonAuditManager.Instance.LogException(ex, this);
                return new Status(false, auditEntry);
            }
        }

        /// <summary>
        /// The current user's id is passed to the delete along with the workflow id. Exceptions are
        /// handled as in SaveWorkflow.
        /// </summary>
        public Status DeleteWorkflow(int workflowId, SqlTransactionContainer transaction)
        {
            if (transaction == null)
            {
                throw new ArgumentNullException("transaction");
            }

            try
            {
                UniformDatabaseAccess<WorkflowsDAL>.Instance.DeleteWorkflow(workflowId, ApplicationContext.Current.MembershipProvider.GetUser().UserId, transaction);

                return new Status(true, workflowId);
            }
            catch (Exception ex)
            {
                AuditEntry auditEntry = CommonAuditManager.Instance.LogException(ex, this);
                return new Status(false, auditEntry);
            }
        }

        /// <summary>
        /// Returns null when there is no workflow row. Otherwise, steps are appended in the row
        /// order returned by GetWorkflowSteps. StartWorkflow relies on that order, because it
        /// treats Steps[0] as the first step.
        /// </summary>
        public Workflow GetWorkflow(int workflowId)
        {
            var dataRow = UniformDatabaseAccess<WorkflowsDAL>.Instance.GetWorkflow(workflowId);

            if (dataRow == null)
            {
                return null;
            }

            var dataTable = UniformDatabaseAccess<WorkflowsDAL>.Instance.GetWorkflowSteps(new List<int>() { workflowId });

            var workflow = new Workflow(dataRow);
            foreach (var step in dataTable.AsEnumerable().Select(dr => new WorkflowStep(dr)))
            {
                workflow.Steps.Add(step);
            }

            return workflow;
        }

        /// <summary>
        /// Only workflow rows are read here; no step query is made.
        /// </summary>
        public List<Workflow> GetWorkflows()
        {
            return UniformDatabaseAccess<WorkflowsDAL>.Instance.GetWorkflows().AsEnumerable().Select(dr => new Workflow(dr)).ToList();
        }

        /// <summary>
        /// Loads the steps of several workflows with one query and returns them as a single flat
        /// list.
        /// </summary>
        public List<WorkflowStep> GetWorkflowsSteps(List<int> idsOfWorkflows)
        {
            return UniformDatabaseAccess<WorkflowsDAL>.Instance.GetWorkflowSteps(idsOfWorkflows).AsEnumerable().Select(dr => new WorkflowStep(dr)).ToList();
        }

        /// <summary>
        /// Records the current user's result for one history element. On a cancel, it closes the
        /// whole run. Otherwise, it either moves the run to the next step or closes it and, on
        /// final success, publishes. idsOfFailedLanguages is set to an empty list first, so it is
        /// non-null on every return. Each failed check logs an audit entry and returns it in a
        /// failed Status. Earlier writes in the transaction are not undone here.
        /// </summary>
        public Status SetWorkflowHistoryElementResult(Guid workflowHistoryElementId, WorkflowResult result, string notes, out List<int> idsOfFailedLanguages, SqlTransactionContainer transaction = null)
        {
            idsOfFailedLanguages = new List<int>();

            // The user is read once and used for every permission check and write below.
            var user = ApplicationContext.Current.MembershipProvider.GetUser();

            var workflowHistoryElement = GetWorkflowHistoryElement(workflowHistoryElementId, transaction);

            if (workflowHistoryElement == null)
            {
                var auditEntry = CommonAuditManager.Instance.Create(this, user.UserId, "SetWorkflowHistoryElementResult", WKF_ElementMissing, AuditType.Error, null, workflowHistoryElementId.ToString());
                ApplicationContext.Current.AuditManager.LogEntry(auditEntry);
                return new Status(false, auditEntry);
            }

            // A result can be set only once per element. A second attempt is logged as
            // AuditType.Other rather than Error.
            if (workflowHistoryElement.Result != null)
            {
                var auditEntry = CommonAuditManager.Instance.Create(this, user.UserId, "SetWorkflowHistoryElementResult", WKF_ElementHasResult, AuditType.Other, null, workflowHistoryElementId.ToString());
                ApplicationContext.Current.AuditManager.LogEntry(auditEntry);
                return new Status(false, auditEntry);
            }

            // A cancel skips the assignment check. Instead, only the user who started the run may
            // cancel it, and both the element and the history are set to Canceled.
            if (result == WorkflowResult.Canceled)
            {
                var workflowHistory = GetWorkflowHistory(workflowHistoryElement.WorkflowHistoryId, transaction);
                if (workflowHistory == null)
                {
                    var auditEntry = CommonAuditManager.Instance.Create(this, user.UserId, "SetWorkflowHistoryElementResult", WKF_HistoryMissing, AuditType.Error, null, workflowHistoryElementId.ToString());
                    ApplicationContext.Current.AuditManager.LogEntry(auditEntry);
                    return new Status(false, auditEntry);
                }

                if (workflowHistory.UserId != user.UserId)
                {
                    var auditEntry = CommonAuditManager.Instance.Create(this, user.UserId, "SetWorkflowHistoryElementResult", WKF_HistoryStartedByOtherUser, AuditType.Error, null, workflowHistoryElementId.ToString());
                    ApplicationContext.Current.AuditManager.LogEntry(auditEntry);
                    return new Status(false, auditEntry);
                }

                // Null notes are stored as an empty string.
                UniformDatabaseAccess<WorkflowsDAL>.Instance.SetWorkflowHistoryElementResult(workflowHistoryElementId, (byte)result, user.UserId, notes ?? string.Empty, transaction);

                // The element is read again inside the same transaction to confirm the stored
                // result matches the one requested. A mismatch is reported as ElementUpdateFailed.
                workflowHistoryElement = GetWorkflowHistoryElement(workflowHistoryElementId, transaction);

                if (workflowHistoryElement == null)
                {
                    var auditEntry = CommonAuditManager.Instance.Create(this, user.UserId, "SetWorkflowHistoryElementResult", WKF_ElementMissing, AuditType.Error, null, workflowHistoryElementId.ToString());
                    ApplicationContext.Current.AuditManager.LogEntry(auditEntry);
                    return new Status(false, auditEntry);
                }

                if (workflowHistoryElement.Result != result)
                {
                    var auditEntry = CommonAuditManager.Instance.Create(this, user.UserId, "SetWorkflowHistoryElementResult", WKF_ElementUpdateFailed, AuditType.Other, null, workflowHistoryElementId.ToString());
                    ApplicationContext.Current.AuditManager.LogEntry(auditEntry);
                    return new Status(false, auditEntry);
                }

                // After the element, the history itself is given the Canceled result and then read
                // back for the same confirmation.
                SetWorkflowHistoryResult(workflowHistory.WorkflowHistoryId, result, transaction);

                workflowHistory = GetWorkflowHistory(workflowHistory.WorkflowHistoryId, transaction);
                if (workflowHistory == null)
                {
                    var auditEntry = CommonAuditManager.Instance.Create(this, user.UserId, "SetWorkflowHistoryElementResult", WKF_HistoryMissing, AuditType.Error, null, workflowHistoryElementId.ToString());
                    ApplicationContext.Current.AuditManager.LogEntry(auditEntry);
                    return new Status(false, auditEntry);
                }

                if (workflowHistory.Result != result)
                {
                    var auditEntry = CommonAuditManager.Instance.Create(this, user.UserId, "SetWorkflowHistoryElementResult", WKF_HistoryUpdateFailed, AuditType.Other, null, workflowHistoryElementId.ToString());
                    ApplicationContext.Current.AuditManager.LogEntry(auditEntry);
                    return new Status(false, auditEntry);
                }

                return new Status(true);
            }
            else
            {
                // The user may act only when they are the assigned user or hold the assigned role.
                // GetValueOrDefault turns a missing assignment into 0. For example, with
                // AssignedUserId null, AssignedRoleId 3 and user roles {2, 3}, the role test
                // passes. With both assignments null, only a user or role with id 0 would match.
                if ((workflowHistoryElement.AssignedUserId.GetValueOrDefault() != user.UserId) && (user.RoleIDs.All(ur => ur != workflowHistoryElement.AssignedRoleId.GetValueOrDefault())))
                {
                    var auditEntry = CommonAuditManager.Instance.Create(this, user.UserId, "SetWorkflowHistoryElementResult", WKF_ElementNotAssignedToCurrentUser, AuditType.Error, null, workflowHistoryElementId.ToString());
                    ApplicationContext.Current.AuditManager.LogEntry(auditEntry);
                    return new Status(false, auditEntry);
                }

                UniformDatabaseAccess<WorkflowsDAL>.Instance.SetWorkflowHistoryElementResult(workflowHistoryElementId, (byte)result, user.UserId, notes ?? string.Empty, transaction);

                workflowHistoryElement = GetWorkflowHistoryElement(workflowHistoryElementId, transaction);

                if (workflowHistoryElement == null)
                {
                    var auditEntry = CommonAuditManager.Instance.Create(this, user.UserId, "SetWorkflowHistoryElementResult", WKF_ElementMissing, AuditType.Error, null, workflowHistoryElementId.ToString());
                    ApplicationContext.Current.AuditManager.LogEntry(auditEntry);
                    return new Status(false, auditEntry);
                }

                if (workflowHistoryElement.Result != result)
                {
                    var auditEntry = CommonAuditManager.Instance.Create(this, user.UserId, "SetWorkflowHistoryElementResult", WKF_ElementUpdateFailed, AuditType.Other, null, workflowHistoryElementId.ToString());
                    ApplicationContext.Current.AuditManager.LogEntry(auditEntry);
                    return new Status(false, auditEntry);
                }

                // The history is loaded only after the element write has been confirmed, using the
                // id stored on the re-read element.
                var workflowHistory = GetWorkflowHistory(workflowHistoryElement.WorkflowHistoryId, transaction);
                if (workflowHistory == null)
                {
                    var auditEntry = CommonAuditManager.Instance.Create(this, user.UserId, "SetWorkflowHistoryElementResult", WKF_HistoryMissing, AuditType.Error, null, workflowHistoryElementId.ToString());
                    ApplicationContext.Current.AuditManager.LogEntry(auditEntry);
                    return new Status(false, auditEntry);
                }

                // The workflow definition is read as it is stored now, not as it was when the run
                // began, and this read is made without the transaction.
                var workflow = GetWorkflow(workflowHistory.WorkflowId);
                if (workflow == null)
                {
                    var auditEntry = CommonAuditManager.Instance.Create(this, user.UserId, "SetWorkflowHistoryElementResult", WKF_WorkflowMissing, AuditType.Error, null, workflowHistoryElementId.ToString());
                    ApplicationContext.Current.AuditManager.LogEntry(auditEntry);
                    return new Status(false, auditEntry);
                }

                // If the element's step has been removed from the definition since the run
                // started, the run cannot advance and WorkflowStepMissing is returned.
                var completedStep = workflow.Steps.FirstOrDefault(s => s.StepId == workflowHistoryElement.StepId);
                if (completedStep == null)
                {
                    var auditEntry = CommonAuditManager.Instance.Create(this, user.UserId, "SetWorkflowHistoryElementResult", WKF_WorkflowStepMissing, AuditType.Error, null, workflowHistoryElementId.ToString());
                    ApplicationContext.Current.AuditManager.LogEntry(auditEntry);
                    return new Status(false, auditEntry);
                }

                // The next step has the smallest Order greater than the completed step's Order.
                // For example, with orders 1, 2 and 3 and step 2 completed, step 3 is next. Gaps
                // in the numbering are tolerated.
                var nextStep = workflow.Steps.Where(s => s.Order > completedStep.Order).OrderBy(s => s.Order).FirstOrDefault();
                // No later step means this was the last one, and any result other than success ends
                // the run early. The run is closed with this element's result.
                if (nextStep == null || result != WorkflowResult.Success)
                {
                    // The run is closed with the same result as the element, then read back to
                    // confirm the stored value.
                    SetWorkflowHistoryResult(workflowHistory.WorkflowHistoryId, result, transaction);

                    workflowHistory = GetWorkflowHistory(workflowHistory.WorkflowHistoryId, transaction);
                    if (workflowHistory == null)
                    {
                        var auditEntry = CommonAuditManager.Instance.Create(this, user.UserId, "SetWorkflowHistoryElementResult", WKF_HistoryMissing, AuditType.Error, null, workflowHistoryElementId.ToString());
                        ApplicationContext.Current.AuditManager.LogEntry(auditEntry);
                        return new Status(false, auditEntry);
                    }

                    if (workflowHistory.Result != result)
                    {
                        var auditEntry = CommonAuditManager.Instance.Create(this, user.UserId, "SetWorkflowHistoryElementResult", WKF_HistoryUpdateFailed, AuditType.Other, null, workflowHistoryElementId.ToString());
                        ApplicationContext.Current.AuditManager.LogEntry(auditEntry);
                        return new Status(false, auditEntry);
                    }

                    // Only a successful final step publishes. A rejection or other non-success
                    // result closes the run without touching the tree item.
                    if (result == WorkflowResult.Success)
                    {
                        List<int> idsOfUpdatedLanguages;
                        // Publishes the revision recorded on the history for the languages chosen
                        // at start. The DAL reports which languages it actually updated.
                        UniformDatabaseAccess<CmsDAL>.Instance.TreeItems_Publish(workflowHistory.TreeItemId, workflowHistory.TreeItemHistoryId, workflowHistory.LanguageIds, out idsOfUpdatedLanguages, transaction);

                        // Failed languages are the requested ones minus the updated ones. For
                        // example, requested {1, 2, 3} and updated {1, 3} gives {2}. The Status is
                        // still successful, so callers must check this list.
                        idsOfFailedLanguages = workflowHistory.LanguageIds.Where(i => !idsOfUpdatedLanguages.Contains(i)).ToList();
                    }

                    return new Status(true);
                }
                else
                {
                    // Opens an element for the next step, with a new id and that step's user and
                    // role assignment. The history stays without a result, so the run remains
                    // open.
                    UniformDatabaseAccess<WorkflowsDAL>.Instance.InsertWorkflowHistoryElement(Guid.NewGuid(), workflowHistory.WorkflowHistoryId, nextStep.StepId, nextStep.UserId, nextStep.UserRoldId, transaction);

                    return new Status(true);
                }
            }
        }

        /// <summary>
        /// The result is stored as its byte value, the same encoding used for element results.
        /// </summary>
        private void SetWorkflowHistoryResult(Guid workflowHistoryId, WorkflowResult result, SqlTransactionContainer transaction = null)
        {
            UniformDatabaseAccess<WorkflowsDAL>.Instance.SetWorkflowHistoryResult(workflowHistoryId, (byte)result, transaction);
        }

        /// <summary>
        /// Although the transaction parameter has a default, passing null throws. The history row
        /// is written first with the current user as starter, the notes and the selected languages.
        /// </summary>
        public void StartWorkflow(int workflowId, int treeItemId, int treeItemHistoryId, string notes, List<int> selectedLanguageIds, SqlTransactionContainer transaction = null)
        {
            if (transaction == null)
            {
                throw new ArgumentNullException("transaction");
            }

            var workflow = GetWorkflow(workflowId);

            // The history id is generated here, so the first element can reference it without
            // reading the row back.
            var workflowHistoryId = Guid.NewGuid();

            UniformDatabaseAccess<WorkflowsDAL>.Instance.SaveWorkflowHistory(workflowHistoryId, workflowId, treeItemId, treeItemHistoryId, ApplicationContext.Current.MembershipProvider.GetUser().UserId, notes, selectedLanguageIds, transaction);

            // The first element goes to Steps[0], which is the first step row returned by
            // GetWorkflowSteps. A workflow with no steps gets a history with no element, so
            // nothing is pending for it and it never gets a result through
            // SetWorkflowHistoryElementResult.
            if (workflow.Steps.Count > 0)
            {
                UniformDatabaseAccess<WorkflowsDAL>.Instance.InsertWorkflowHistoryElement(Guid.NewGuid(), workflowHistoryId, workflow.Steps[0].StepId, workflow.Steps[0].UserId, workflow.Steps[0].UserRoldId, transaction);
            }
        }

        /// <summary>
        /// Returns null when no row exists. The result checks in SetWorkflowHistoryElementResult
        /// depend on this.
        /// </summary>
        public WorkflowHistoryElement GetWorkflowHistoryElement(Guid workflowHistoryElementId, SqlTransactionContainer transaction = null)
        {
            DataRow dataRow = UniformDatabaseAccess<WorkflowsDAL>.Instance.GetWorkflowHistoryElement(workflowHistoryElementId, transaction);

            return dataRow == null ? null : new WorkflowHistoryElement(dataRow);
        }

        public List<WorkflowHistoryElementListItem> GetWorkflowHistoryElements(Guid workflowHistoryId, SqlTransactionContainer transaction = null)
        {
            return UniformDatabaseAccess<WorkflowsDAL>.Instance.GetWorkflowHistoryElements(workflowHistoryId, transaction).AsEnumerable().Select(row => new WorkflowHistoryElementListItem(row)).ToList();
        }

        /// <summary>
        /// A history is built from its row together with its language rows. Null means no history
        /// row exists, and in that case no language query is made.
        /// </summary>
        public WorkflowHistory GetWorkflowHistory(Guid workflowHistoryId, SqlTransactionContainer transaction = null)
        {
            DataRow dataRow = UniformDatabaseAccess<WorkflowsDAL>.Instance.GetWorkflowHistory(workflowHistoryId, transaction);

            if (dataRow == null)
            {
                return null;
            }
            else
            {
                DataTable languagesRows = UniformDatabaseAccess<WorkflowsDAL>.Instance.GetWorkflowHistoryLanguages(new List<Guid>() { workflowHistoryId }, transaction);

                return new WorkflowHistory(dataRow, languagesRows);
            }
        }

        /// <summary>
        /// Loads all histories of a tree item with one query, then all their languages with a
        /// second query. Each WorkflowHistory is built from its own row and the shared languages
        /// table.
        /// </summary>
        public List<WorkflowHistory> GetWorkflowHistoryByTreeItemId(int treeItemId, SqlTransactionContainer transaction = null)
        {
            DataTable workflowHistoryRows = UniformDatabaseAccess<WorkflowsDAL>.Instance.GetWorkflowHistoryByTreeItemId(treeItemId, transaction);

            // Returning early skips the language query when there are no history ids to pass to
            // it.
            if (workflowHistoryRows.Rows.Count == 0)
            {
                return new List<WorkflowHistory>();
            }

            // The id column is converted through its string form to build each Guid.
            var ids = workflowHistoryRows.AsEnumerable().Select(row => new Guid(Convert.ToString(row["WFH_WorkflowHistoryId"]))).ToList();
            DataTable languagesRows = UniformDatabaseAccess<WorkflowsDAL>.Instance.GetWorkflowHistoryLanguages(ids, transaction);

            return workflowHistoryRows.AsEnumerable().Select(row => new WorkflowHistory(row, languagesRows)).ToList();
        }

        /// <summary>
        /// Items are filtered in the DAL by the current user's id and all of the user's role ids.
        /// The flag decides whether runs started by this user are included.
        /// </summary>
        public List<WorkflowHistoryElementListItem> GetPendingItems(bool showWorkflowsStartedByCurrentUser, SqlTransactionContainer transaction = null)
        {
            var user = ApplicationContext.Current.MembershipProvider.GetUser();

            return UniformDatabaseAccess<WorkflowsDAL>.Instance.GetPendingItems(user.UserId, user.RoleIDs.ToList(), showWorkflowsStartedByCurrentUser, transaction).AsEnumerable().Select(dr => new WorkflowHistoryElementListItem(dr)).ToList();
        }

        /// <summary>
        /// Returns the WorkflowId of the nearest item in the parent chain that has one, starting
        /// with the item itself. For example, a page without a WorkflowId whose parent has 5
        /// returns 5. Null means no item up to the root has a workflow.
        /// </summary>
        public int? GetWorkflowId(TreeItem treeItem)
        {
            if (treeItem == null)
            {
                return null;
            }

            if (treeItem.WorkflowId.HasValue)
            {
                return treeItem.WorkflowId.Value;
            }

            if (treeItem.Parent == null)
            {
                return null;
            }

            return GetWorkflowId(treeItem.Parent);
        }

        /// <summary>
        /// This name identifies this manager as the source of its audit entries. The two item
        /// properties below return empty strings.
        /// </summary>
        public string AuditSourceName
        {
            get { return @"WorkflowsManager"; }
        }

        public string ItemID_Name
        {
            get { return string.Empty; }
        }

        public string ItemName_Description
        {
            get { return string.Empty; }
        }

    }
}
