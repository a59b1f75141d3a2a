/*
 * Uploads, deletes and sets lifecycle rules for objects in one bucket of an S3-compatible store
 * reached through the configured service URL. Uploads and deletes use the default key pair.
 * Lifecycle changes go through an admin client, which is a separate instance only when both admin
 * keys are set and is otherwise the default client itself. Both upload overloads check their own
 * source, then share one routine that checks the key and content type and hands the request to the
 * transfer utility.
 */
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using Microsoft.Extensions.Options;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

#nullable disable
namespace Weltetor.Wildcat.Shared.MediaProviders.Spaces;

public class SpacesClient : IMediaClient, IDisposable
{
  private readonly ILogger _logger;
  private readonly SpacesOptions _options;
  private readonly AmazonS3Client _spacesClient;
  private readonly AmazonS3Client _adminSpacesClient;
  /// <summary>
  /// True only when both admin keys are non-blank. It decides whether _adminSpacesClient is its own
  /// instance and whether Dispose must release it.
  /// </summary>
  private readonly bool _hasAdminCredentials;
  private bool _disposed;

  public SpacesClient(IOptions<SpacesOptions> options, ILogger logger)
  {
    this._logger = logger;
    this._options = options.Value;
    this._spacesClient = new AmazonS3Client(this._options.AccessKey, this._options.SecretKey, new AmazonS3Config()
    {
      ServiceURL = this._options.ServiceUrl
    });
    this._hasAdminCredentials = !string.IsNullOrWhiteSpace(this._options.AdminAccessKey) && !string.IsNullOrWhiteSpace(this._options.AdminSecretKey);
    // Without admin keys this points at the default client, so lifecycle calls run with the
    // default credentials.
    this._adminSpacesClient = this._hasAdminCredentials ? new AmazonS3Client(this._options.AdminAccessKey, this._options.AdminSecretKey, new AmazonS3Config()
    {
      ServiceURL = this._options.ServiceUrl
    }) : this._spacesClient;
  }

  /// <summary>
  /// The stream is checked here before the internal key and content-type checks, so a null stream
  /// with a blank key reports the stream error.
  /// </summary>
  public async Task MultiPartUploadAsync(
    string filePath,
    string contentType,
    Stream stream,
    CancellationToken cancellationToken)
  {
    if (stream == null)
    {
      this._logger.Error("Stream is null for file {FilePath}", filePath);
      throw new ArgumentNullException(nameof (stream), "Stream cannot be null");
    }
    Stopwatch sw = Stopwatch.StartNew();
    this._logger.Information("Uploading file {FilePath} to Spaces", filePath);
    await this.MultiPartUploadInternalAsync(filePath, contentType, stream, null, cancellationToken);
    sw.Stop();
    // The elapsed time is logged only after a successful upload; a failure propagates from the
    // internal call without this entry.
    this._logger.Information("File {FilePath} uploaded successfully to Spaces in {ElapsedMilliseconds} ms.", filePath, sw.ElapsedMilliseconds);
  }

  public async Task MultiPartUploadAsync(
    string filePath,
    string contentType,
    string fileSystemFilePath,
    CancellationToken cancellationToken)
  {
    if (string.IsNullOrWhiteSpace(fileSystemFilePath) || !File.Exists(fileSystemFilePath))
    {
      this._logger.Error("File system file path is null, empty, or does not exist for file {FilePath}", filePath);
      throw new ArgumentException("File system file path cannot be null, empty, or non-existent", nameof (fileSystemFilePath));
    }
    Stopwatch sw = Stopwatch.StartNew();
    this._logger.Information("Uploading file {FilePath} to Spaces from file system", filePath);
    await this.MultiPartUploadInternalAsync(filePath, contentType, null, fileSystemFilePath, cancellationToken);
    sw.Stop();
    this._logger.Information("File {FilePath} uploaded successfully to Spaces from file system in {ElapsedMilliseconds} ms.", filePath, sw.ElapsedMilliseconds);
  }

  public async Task DeleteAsync(List<string> filePaths, CancellationToken cancellationToken)
  {
    if (filePaths == null || filePaths.Count == 0)
    {
      this._logger.Error("File paths list is null or empty");
      throw new ArgumentException("File paths cannot be null or empty", nameof (filePaths));
    }
    List<KeyVersion> list = filePaths.Select<string, KeyVersion>((Func<string, KeyVersion>) (filePath => new KeyVersion()
    {
      Key = filePath
    })).ToList<KeyVersion>();
    Stopwatch sw = Stopwatch.StartNew();
    this._logger.Information("Deleting files from Spaces: {FilePaths}", string.Join(", ", filePaths));
    // Quiet is false so that the response lists the deleted objects as well as the errors, and the
    // final log count relies on that list.
    DeleteObjectsRequest request = new DeleteObjectsRequest()
    {
      BucketName = this._options.BucketName,
      Objects = list,
      Quiet = false
    };
    DeleteObjectsResponse response = await this._spacesClient.DeleteObjectsAsync(request, cancellationToken);
    sw.Stop();
    // Any per-key error fails the whole call, but keys already listed as deleted stay deleted. The
    // thrown message carries only the HTTP status; the failed keys go to the log.
    if (response.DeleteErrors?.Count > 0)
    {
      this._logger.Error("Failed to delete files from Spaces: {FilePaths}. Status code: {StatusCode}", string.Join(", ", response.DeleteErrors.Select(e => e.Key)), response.HttpStatusCode);
      throw new Exception(string.Format("Failed to delete files from Spaces. Status code: {0}", response.HttpStatusCode));
    }
    this._logger.Information("{Count} files deleted successfully from Spaces in {ElapsedMilliseconds} ms.", (response.DeletedObjects?.Count ?? 0), sw.ElapsedMilliseconds);
  }

  /// <summary>
  /// Builds one rule from the arguments and writes it as the bucket's whole lifecycle
  /// configuration, so this PUT replaces any rules already on the bucket.
  /// </summary>
  public async Task ConfigureLifecyclePolicy(
    string lifecycleName,
    bool enabled,
    int? expireInDays,
    int? abortIncompleteMultipartUploadInDays,
    string prefix,
    CancellationToken cancellationToken)
  {
    LifecycleRule lifecycleRule = new LifecycleRule()
    {
      Id = lifecycleName,
      Status = enabled ? LifecycleRuleStatus.Enabled : LifecycleRuleStatus.Disabled,
      Expiration = !expireInDays.HasValue ? (LifecycleRuleExpiration) null : new LifecycleRuleExpiration()
      {
        Days = new int?(expireInDays.Value)
      },
      AbortIncompleteMultipartUpload = !abortIncompleteMultipartUploadInDays.HasValue ? (LifecycleRuleAbortIncompleteMultipartUpload) null : new LifecycleRuleAbortIncompleteMultipartUpload()
      {
        DaysAfterInitiation = new int?(abortIncompleteMultipartUploadInDays.Value)
      },
      Filter = new LifecycleFilter()
      {
        Prefix = prefix
      }
    };
    PutLifecycleConfigurationRequest request = new PutLifecycleConfigurationRequest()
    {
      BucketName = this._options.BucketName,
      Configuration = new LifecycleConfiguration()
      {
        Rules = new List<LifecycleRule>(1)
        {
          lifecycleRule
        }
      }
    };
    this._logger.Information("Configuring lifecycle policy '{LifecycleName}' using {CredentialSet} credentials", lifecycleName, this._hasAdminCredentials ? "admin" : "default");
    // The non-OK branch throws a plain Exception, which this catch does not intercept. Only SDK
    // service errors get the error-code and request-id log before being rethrown with their stack.
    try
    {
      PutLifecycleConfigurationResponse response = await this._adminSpacesClient.PutLifecycleConfigurationAsync(request, cancellationToken);
      if (response.HttpStatusCode != HttpStatusCode.OK)
      {
        this._logger.Error("Failed to configure lifecycle policy '{LifecycleName}'. Status code: {StatusCode}", lifecycleName, response.HttpStatusCode);
        throw new Exception(string.Format("Failed to configure lifecycle policy. Status code: {0}", response.HttpStatusCode));
      }
    }
    catch (AmazonS3Exception ex)
    {
      this._logger.Error(ex, "Amazon S3 Exception with ErrorCode {ErrorCode} and RequestId {RequestId}", ex.ErrorCode, ex.RequestId);
      throw;
    }
    this._logger.Information("Lifecycle policy '{LifecycleName}' configured with enabled={Enabled}, expireInDays={ExpireInDays}, prefix='{Prefix}'", new object[]
    {
      lifecycleName,
      enabled,
      expireInDays,
      prefix
    });
  }

  public void Dispose()
  {
    this.Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The _disposed flag turns repeat calls into no-ops. The admin client is released only when it
  /// is a separate instance, since otherwise it is the same object as _spacesClient.
  /// </summary>
  protected virtual void Dispose(bool disposing)
  {
    if (this._disposed)
      return;
    if (disposing)
    {
      if (this._hasAdminCredentials)
        this._adminSpacesClient?.Dispose();
      this._spacesClient?.Dispose();
    }
    this._disposed = true;
  }

  private async Task MultiPartUploadInternalAsync(
    string filePath,
    string contentType,
    Stream stream,
    string fileSystemFilePath,
    CancellationToken cancellationToken)
  {
    if (string.IsNullOrWhiteSpace(filePath))
    {
      this._logger.Error("File path is null or empty");
      throw new ArgumentException("File path cannot be null or empty", nameof (filePath));
    }
    if (string.IsNullOrWhiteSpace(contentType))
    {
      this._logger.Error("Content type is null or empty for file {FilePath}", filePath);
      throw new ArgumentException("Content type cannot be null or empty", nameof (contentType));
    }
    // A new TransferUtility wraps the default client on each call, so uploads always use the
    // default credentials.
    TransferUtility fileTransferUtility = new TransferUtility(this._spacesClient);
    TransferUtilityUploadRequest request = new TransferUtilityUploadRequest();
    request.BucketName = this._options.BucketName;
    request.Key = filePath;
    request.ContentType = contentType;
    request.CannedACL = S3CannedACL.PublicRead;
    // Leaving the stream open means the caller still owns it and must dispose it after the upload;
    // every object is also made publicly readable.
    request.AutoCloseStream = false;
    if (!string.IsNullOrWhiteSpace(this._options.CacheControl))
      request.Headers.CacheControl = this._options.CacheControl;
    // A non-null file path takes precedence. The stream overload passes null here, so its stream
    // is used.
    if (fileSystemFilePath != null)
      request.FilePath = fileSystemFilePath;
    else
      request.InputStream = stream;
    await fileTransferUtility.UploadAsync(request, cancellationToken);
  }
}
