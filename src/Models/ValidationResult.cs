/*
 * Outcome of a validation: a flag with an optional error code and message, plus shared Success and
 * Failure instances. The constructors chain from three arguments down to one, so each later one
 * sets its own field after the flag.
 */
namespace Weltetor.Wildcat.Shared.Models
{
    public class ValidationResult
    {
        public static ValidationResult Success = new ValidationResult(true);

        public static ValidationResult Failure = new ValidationResult(false);

        public ValidationResult(bool isValid)
        {
            IsValid = isValid;
            ErrorCode = isValid ? null : ErrorCode;
            ErrorMessage = isValid ? null : ErrorMessage;
        }

        /// <summary>
        /// ErrorCode is set even when isValid is true, because this line runs after the chained
        /// constructor.
        /// </summary>
        public ValidationResult(bool isValid, Guid errorCode)
        : this(isValid)
        {
            ErrorCode = errorCode;
        }

        public ValidationResult(bool isValid, Guid errorCode, string errorMessage)
            : this(isValid, errorCode)
        {
            ErrorMessage = errorMessage;
        }

        public bool IsValid { get; set; }

        public Guid? ErrorCode { get; set; }

        public string? ErrorMessage { get; set; }
    }
}
