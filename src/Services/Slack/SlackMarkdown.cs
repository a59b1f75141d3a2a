using System.Text;

namespace Weltetor.Wildcat.Shared.Services.Slack;

/// <summary>
/// Escapes untrusted content so it can be safely embedded inside a <c>mrkdwn</c> message.
/// </summary>
/// <remarks>
/// Untrusted content must never be allowed to forge Slack mentions (such as <c>&lt;!channel&gt;</c>)
/// or break the message layout simply by containing special characters.
/// </remarks>
public static class SlackMarkdown
{
    /// <summary>
    /// Escapes the given value so it renders literally inside a <c>mrkdwn</c> message section.
    /// </summary>
    /// <param name="value">The value to escape; may be <c>null</c> or empty.</param>
    /// <returns>The escaped value, or <c>null</c> when the input contains no usable content.</returns>
    public static string Escape(string value)
    {
        // Whitespace-only input also returns null, which callers use to omit the title, label or
        // field.
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        // The capacity is only a hint; entity expansion can make the result longer, e.g. "a<b"
        // becomes "a&lt;b", five characters longer.
        StringBuilder builder = new StringBuilder(value.Length);

        foreach (char character in value)
        {
            switch (character)
            {
                // Ampersand is escaped first in the switch per character, so already-produced
                // entities are never escaped twice.
                case '&':
                    builder.Append("&amp;");
                    break;

                case '<':
                    builder.Append("&lt;");
                    break;

                case '>':
                    builder.Append("&gt;");
                    break;

                case '\r':
                    // Dropped: a bare carriage return adds nothing to single-line field content.
                    break;

                case '\t':
                case '\n':
                    // Collapse tabs and line feeds to a single space so untrusted content cannot
                    // break out of its line.
                    builder.Append(' ');
                    break;

                // A value made only of control characters yields an empty string, not null.
                default:
                    // Drop every other control character: none are meaningful inside a single-line field.
                    if (!char.IsControl(character))
                    {
                        builder.Append(character);
                    }

                    break;
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Escapes the given value for use inside a <c>`code`</c> span.
    /// </summary>
    /// <param name="value">The value to escape; may be <c>null</c> or empty.</param>
    /// <returns>The escaped value, or <c>null</c> when the input contains no usable content.</returns>
    public static string EscapeCode(string value)
    {
        string escaped = Escape(value);

        // Backticks would terminate the surrounding code-span early, so they are removed outright.
        return escaped?.Replace("`", string.Empty, StringComparison.Ordinal);
    }
}
