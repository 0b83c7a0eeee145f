/*
 * Requires the SmsToken fields that GenerateToken and SendTokenSms fill in.
 */
using FluentValidation;
using Obrovio.CMS.CmsSmsToken.DAL;

namespace Obrovio.CMS.CmsSmsToken.Validators
{
    /// <summary>
    /// Handles model validation of SmsToken
    /// </summary>
    public class SmsTokenValidator : AbstractValidator<SmsToken>
    {
        public SmsTokenValidator()
        {
            // SendTokenSms sets MessageId only after the message is sent, so a token checked
            // before sending, or one whose send threw, gets no MessageId from it.
            RuleFor(vm => vm.MessageId).NotEmpty().WithMessage("MessageId is required");
            RuleFor(vm => vm.UserId).NotEmpty().WithMessage("UserId is required");
            RuleFor(vm => vm.Token).NotEmpty().WithMessage("Token is required");
            RuleFor(vm => vm.ExpirationDate).NotEmpty().WithMessage("ExpirationDate is required");
        }
    }
}
