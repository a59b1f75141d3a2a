/*
 * Attaches a directory path to a field. Construction throws ArgumentException for a null or empty
 * path, or for characters the platform calls invalid in paths.
 */
namespace Weltetor.Wildcat.Shared.Attributes;

[AttributeUsage(AttributeTargets.Field)]
public class DirectoryAttribute(string path) : Attribute
{
    public string Path { get; } = ValidatePath(path);

    private static string ValidatePath(string path)
    {
        char[] invalidPathChars = System.IO.Path.GetInvalidPathChars();
        // IndexOfAny returns -1 when no invalid character occurs, so any index of 0 or more
        // rejects the path.
        if(string.IsNullOrEmpty(path) || path.IndexOfAny(invalidPathChars) >= 0)
        {
            throw new ArgumentException("Invalid directory path: " + path, nameof(path));
        }
        return path;
    }
}
