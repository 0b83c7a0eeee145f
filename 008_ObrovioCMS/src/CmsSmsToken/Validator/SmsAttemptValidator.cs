/*
 * Declares the FluentValidation rules an SmsAttempt must pass: it needs a token id and a non-blank
 * entered token.
 */
using FluentValidation;
using Obrovio.CMS.CmsSmsToken.DAL;

namespace Obrovio.CMS.CmsSmsToken.Validator
{
    /// <summary>
    /// Handles model validation of SmsAttempt
    /// </summary>
    public class SmsAttemptValidator : AbstractValidator<SmsAttempt>
    {
        public SmsAttemptValidator()
        {
            RuleFor(vm => vm.TokenId).NotEmpty().WithMessage("TokenId is required");
            // NotEmpty rejects null, empty and whitespace-only strings.
            RuleFor(vm => vm.EnteredToken).NotEmpty().WithMessage("EnteredToken is required");
        }
    }
}
