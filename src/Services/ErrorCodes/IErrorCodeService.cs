/*
 * Asynchronously returns a list of error code information entries.
 */
namespace Weltetor.Wildcat.Shared.Services.ErrorCodes;

public interface IErrorCodeService
{
    public Task<List<ErrorCodeInfo>> GetErrorCodesAsync(
        CancellationToken cancellationToken);
}
