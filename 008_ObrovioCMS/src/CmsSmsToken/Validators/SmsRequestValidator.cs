/*
 * Checks that a stored SmsRequest has a token id, an HTTP method and a path; the body is not
 * checked.
 */
using FluentValidation;
using Obrovio.CMS.CmsSmsToken.DAL;

namespace Obrovio.CMS.CmsSmsToken.Validators
{
    /// <summary>
    /// Handles model validation of SmsRequestValidator
    /// </summary>
    public class SmsRequestValidator : AbstractValidator<SmsRequest>
    {
        public SmsRequestValidator()
        {
            RuleFor(vm => vm.TokenId).NotEmpty().WithMessage("TokenId is required");
            // Only presence is checked here; CmsSmsTokenHttpHandler maps any method it does not
            // recognise to GET.
            RuleFor(vm => vm.HttpMethod).NotEmpty().WithMessage("HttpMethod is required");
            RuleFor(vm => vm.Path).NotEmpty().WithMessage("Path is required");
        }
    }
}
