/*
 * Disposable media storage client: multipart upload from a stream or from a local file path,
 * deletion of a list of paths, and lifecycle policy setup by prefix with optional expiry and
 * incomplete-upload abort days.
 */
namespace Weltetor.Wildcat.Shared.MediaProviders;

public interface IMediaClient : IDisposable
{
    Task MultiPartUploadAsync(string filePath, string contentType, Stream stream, CancellationToken cancellationToken);
    Task MultiPartUploadAsync(string filePath, string contentType, string fileSystemFilePath, CancellationToken cancellationToken);
    Task DeleteAsync(List<string> filePaths, CancellationToken cancellationToken);
    Task ConfigureLifecyclePolicy(string lifecycleName, bool enabled, int? expireInDays, int? abortIncompleteMultipartUploadInDays, string prefix, CancellationToken cancellationToken);
}
