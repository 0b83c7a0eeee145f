/*
 * Checks a scheduled task with FluentValidation. Each of Name, DateCreated, TaskFactoryType and
 * StartTrigger fails with its own fixed message when it is empty or holds its type's default
 * value.
 */
using FluentValidation;

namespace Obrovio.Common.ScheduledTasks
{
    public class ScheduledTaskValidator : AbstractValidator<ScheduledTask>
    {
        public ScheduledTaskValidator()
        {
            RuleFor(vm => vm.Name).NotEmpty().WithMessage("Field Name is required");
            RuleFor(vm => vm.DateCreated).NotEmpty().WithMessage("Field DateCreated is required");
            RuleFor(vm => vm.TaskFactoryType).NotEmpty().WithMessage("Field TaskFactoryType is required");
            RuleFor(vm => vm.StartTrigger).NotEmpty().WithMessage("Field StartTrigger is required");
        }
    }
}
