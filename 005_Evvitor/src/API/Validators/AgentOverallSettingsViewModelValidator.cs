/*
 * Validates an AgentOverallSettingsViewModel with FluentValidation. The validator's constructor
 * requires three properties to be non-null. The static extension builds the validator, runs it,
 * and returns the ValidationResult.
 */
using FluentValidation;
using Evvitor.API.ViewModels;

namespace Evvitor.API.Validators
{
    public class AgentOverallSettingsViewModelValidator : AbstractValidator<AgentOverallSettingsViewModel>
    {
        public AgentOverallSettingsViewModelValidator()
        {
            // Each rule is checked on its own, so a model missing all three values gives three
            // failures, each with its own message.
            RuleFor(vm => vm.Id).NotNull()
                .WithMessage("Należy podać identyfikator agenta.");
            RuleFor(vm => vm.Nazwa).NotNull()
                .WithMessage("Należy podać nazwę agenta.");
            RuleFor(vm => vm.IdKlienta).NotNull()
                .WithMessage("Należy podać identyfikator klienta.");
        }
    }

    public static class AgentOverallSettingsViewModelValidatorEx
    {
        /// <summary>
        /// Builds a new validator for each call and returns its result unchanged.
        /// </summary>
        public static FluentValidation.Results.ValidationResult Validate(this AgentOverallSettingsViewModel thisObjToValidate)
        {
            AgentOverallSettingsViewModelValidator validator = new AgentOverallSettingsViewModelValidator();

            return validator.Validate(thisObjToValidate);
        }
    }
}
