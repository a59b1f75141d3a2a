/*
 * Validation attribute that accepts null. A string passes only if EmailAddress.IsValidEmail
 * approves it after trimming. Any other value, including non-strings, fails with a message naming
 * the member.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

using System.ComponentModel.DataAnnotations;

namespace Weltetor.Wildcat.Shared.Attributes;

public sealed class NullableEmailAddressAttribute : ValidationAttribute
{
    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if(value == null)
            return ValidationResult.Success;

        if(value is string str && EmailAddress.IsValidEmail(str.Trim()))
            return ValidationResult.Success;

        return new ValidationResult($"The {validationContext.MemberName} field is not a valid e-mail address.");
    }
}
