/*
 * Contract for configuration option classes that report through IsValid whether their values are
 * usable.
 */
namespace Weltetor.Wildcat.Shared.ConfigurationOptions;

public interface IConfigOptions
{
  bool IsValid();
}
