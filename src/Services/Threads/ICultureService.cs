/*
 * Supplies a default CultureInfo and resolves other cultures from a culture string.
 */
using System.Globalization;

namespace Weltetor.Wildcat.Shared.Services.Threads;

public interface ICultureService
{
    public CultureInfo Default { get; }

    public CultureInfo GetCulture(string culture);
}
