/*
 * Sets the thread language from a LanguageCode or a CultureInfo and returns a bool outcome.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using System.Globalization;

namespace Weltetor.Wildcat.Shared.Services.Threads;

public interface IThreadLanguageService
{
    public bool SetThreadLanguage(LanguageCode languageCode);

    public bool SetThreadLanguage(CultureInfo culture);
}
