/*
 * Lists the three culture codes the program supports and checks strings against them.
 */
using System.Collections.Frozen;

namespace Weltetor.Wildcat.Shared.ValueObjects
{

    public static class SupportedLangugageCodes
    {
        public const string Swedish = "sv-SE";
        public const string English = "en-US";
        public const string Norwegian = "nb-NO";

        private static readonly FrozenSet<string> _codes = FrozenSet.Create(Swedish, English, Norwegian);

        public static FrozenSet<string> GetCodes() => _codes;

        public static bool HasCode(string? code)
        {
            if (string.IsNullOrWhiteSpace(code))
            {
                return false;
            }

            // The lookup uses the default string comparer, which is case-sensitive: "sv-SE"
            // matches, but "SV-SE" and " sv-SE" do not.
            return _codes.Contains(code);
        }
    }
}
