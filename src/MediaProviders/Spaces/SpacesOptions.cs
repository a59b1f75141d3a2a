/*
 * Settings for the Spaces client. The admin key pair applies only when both keys are non-blank,
 * and a blank CacheControl sets no header.
 */
#nullable disable
namespace Weltetor.Wildcat.Shared.MediaProviders.Spaces;

public class SpacesOptions
{
  public string ServiceUrl { get; set; }

  public string AccessKey { get; set; }

  public string SecretKey { get; set; }

  public string BucketName { get; set; }

  public string AdminAccessKey { get; set; }

  public string AdminSecretKey { get; set; }

  public string CacheControl { get; set; }
}
