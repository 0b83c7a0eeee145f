/*
 * Rejects a Schedule whose StartDate is empty, which for a DateTime means its default value.
 */
using FluentValidation;
using Obrovio.Common.Schedules.Model;

namespace Obrovio.Common.Schedules.Validation
{
	public class ScheduleValidator : AbstractValidator<Schedule>
	{
		public ScheduleValidator()
		{
			RuleFor(vm => vm.StartDate)
				.NotEmpty()
				.WithMessage("Field StartDate is required");
		}
	}
}
