/*
 * Checks an AgentCloudAndLocalSettingsViewModel with FluentValidation. The validator's constructor
 * registers non-null rules for two properties, each with its own Polish message. The extension
 * method builds the validator and runs it in one call, so callers can write model.Validate() and
 * get back a ValidationResult.
 */
using FluentValidation;
using Evvitor.API.ViewModels;

namespace Evvitor.API.Validators
{
    public class AgentCloudAndLocalSettingsViewModelValidator : AbstractValidator<AgentCloudAndLocalSettingsViewModel>
    {
        public AgentCloudAndLocalSettingsViewModelValidator()
        {
            // NotNull only checks that a value is present and sets no range, so any non-null value
            // passes.
            RuleFor(vm => vm.LiczbaDniLokalnieTrzymanejHistorii).NotNull()
                .WithMessage("Należy podać liczbę dni lokalnie trzymanej historii.");
            RuleFor(vm => vm.TrybPracyCloud).NotNull()
                .WithMessage("Należy podać czy przekazywać dane do chmury.");
        }
    }

    public static class AgentCloudAndLocalSettingsViewModelValidatorEx
    {
        /// <summary>
        /// A new validator is built on every call, so the constructor's rules are registered again
        /// each time before they run.
        /// </summary>
        public static FluentValidation.Results.ValidationResult Validate(this AgentCloudAndLocalSettingsViewModel thisObjToValidate)
        {
            AgentCloudAndLocalSettingsViewModelValidator validator = new AgentCloudAndLocalSettingsViewModelValidator();

            return validator.Validate(thisObjToValidate);
        }
    }
}
