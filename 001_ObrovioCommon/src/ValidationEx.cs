/*
 * Turns a failed validation result into one audit entry of type Failure under the name
 * ValidationError and logs it through the current application's audit manager.
 */
using System.Text;
using FluentValidation.Results;
using Obrovio.Common.Security.Auditing;

namespace Obrovio.Common
{
    public class ValidationEx
    {
        public static void CreateFailedValidationAudit(ValidationResult validationResult, IAuditable source, int? id,
            string itemName)
        {
            var sbDesc = new StringBuilder();
            // Each failure adds "Property: message. "; with no failures the description is only
            // the fixed prefix.
            foreach (var validationFailure in validationResult.Errors)
                sbDesc.Append(validationFailure.PropertyName).Append(": ").Append(validationFailure.ErrorMessage).Append(". ");

            var ae = ApplicationContext.Current.AuditManager.Create(source, "ValidationError",
                "Errors during validation:" + sbDesc, AuditType.Failure, id, itemName);
            ApplicationContext.Current.AuditManager.LogEntry(ae);
        }
    }
}
