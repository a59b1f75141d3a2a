/*
 * Shape of the JSON payload that BaseClient reads from the applicationexception trailer and turns
 * into a typed exception.
 */
namespace Weltetor.Wildcat.Shared.Communication
{
    public class ExceptionModel
    {
        public System.Guid ErrorCode { get; set; }
        public string Message { get; set; }
        public object AdditionalData { get; set; }
        public System.Guid ObjectId { get; set; }
        public string ObjectType { get; set; }
        public System.TimeSpan? Timeout { get; set; }
    }
}
