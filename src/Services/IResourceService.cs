/*
 * Exposes image and font resources as string-to-string dictionaries.
 */
namespace Weltetor.Wildcat.Shared.Services;

public interface IResourceService
{
    public Dictionary<string, string> Images { get; }

    public Dictionary<string, string> Fonts { get; }
}
