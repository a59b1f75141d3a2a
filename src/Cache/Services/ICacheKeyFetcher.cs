using Weltetor.Wildcat.Shared.Models;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Cache.Services;

public interface ICacheKeyFetcher
{
    IEnumerable<Type> GetEntityTypes();
    IAsyncEnumerable<string> GetKeysForType(IEntity updatedEntity, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Method to generate language keys for multi-language support.
    /// </summary>
    /// <param name="template">The template to format multi-language keys.<br/>
    /// Should have the following format:<br/>
    /// <c>test-{0}-set:pi({1}):view({1})-language({number == args.Length})</c><br/>
    /// where <c>{number != args.Length}</c> will be populated with the keys.<br/>
    /// <c>{number == args.Length}</c> will be populated with a language code or "null"</param>
    /// <param name="args">The arguments to populate the template.</param>
    /// <returns>An enumerable of generated cache keys for all languages: <see cref="SupportedLangugageCodes"/>
    /// and one with null language for the default language.</returns>
    static IEnumerable<string> GetLanguageKeys(string template, params object[] args)
    {
        // The language slot is always the last format argument, index args.Length.
        var argsWithLanguage = new object[args.Length + 1];
        Array.Copy(args, argsWithLanguage, args.Length);
        
        // The "null" language key comes first and stands for the default language; for template
        // "k-{0}-language({1})" with args [5] the first key is "k-5-language(null)".
        argsWithLanguage[args.Length] = "null";
        yield return string.Format(template, argsWithLanguage);
        
        // Then one key per supported code, reusing the same array since each Format call completes
        // before the next assignment.
        foreach (var language in SupportedLangugageCodes.GetCodes())
        {
            argsWithLanguage[args.Length] = language;
            yield return string.Format(template, argsWithLanguage);
        }
    }
}
