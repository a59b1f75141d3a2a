using System.Text;

namespace Weltetor.Wildcat.Shared.Services.Slack;

/// <summary>
/// A structured Slack message that escapes untrusted content and enforces Slack's per-section
/// character limit, so that no caller has to remember to do either.
/// </summary>
public class SlackMessage
{
    /// <summary>
    /// The default ceiling for a single Slack message section, including formatting characters.
    /// </summary>
    public const int DefaultMaxLength = 3000;

    /// <summary>
    /// How the renderer marks content that did not fit within the allowed length.
    /// </summary>
    private const string TruncationSuffix = "\n_(truncated)_";

    /// <summary>
    /// The fields of the message, in the order they were added.
    /// </summary>
    private readonly List<SlackMessageField> _fields = new List<SlackMessageField>();

    private SlackMessage(string title)
    {
        Title = title;
    }

    /// <summary>
    /// Gets the title rendered in bold at the top of the message; may be <c>null</c>.
    /// </summary>
    public string Title { get; }

    /// <summary>
    /// Gets the fields of the message in the order they were added.
    /// </summary>
    public IReadOnlyList<SlackMessageField> Fields => _fields;

    /// <summary>
    /// Starts a message with the given title.
    /// </summary>
    /// <param name="title">The bold title; may be <c>null</c> or empty.</param>
    /// <returns>A new message.</returns>
    public static SlackMessage WithTitle(string title)
    {
        return new SlackMessage(title);
    }

    /// <summary>
    /// Adds a label/value field that renders as escaped text.
    /// </summary>
    /// <param name="label">The field label; may be <c>null</c> or empty.</param>
    /// <param name="value">The field value, which is escaped; empty values are skipped.</param>
    /// <returns>The same message for chaining.</returns>
    public SlackMessage AddField(string label, string value)
    {
        return AddField(label, value, isCode: false);
    }

    /// <summary>
    /// Adds a label/value field that renders as an escaped code-span.
    /// </summary>
    /// <param name="label">The field label; may be <c>null</c> or empty.</param>
    /// <param name="value">The field value, which is escaped; empty values are skipped.</param>
    /// <returns>The same message for chaining.</returns>
    public SlackMessage AddCodeField(string label, string value)
    {
        return AddField(label, value, isCode: true);
    }

    /// <summary>
    /// Renders the message into a single <c>mrkdwn</c> string, truncated to <paramref name="maxLength"/>.
    /// </summary>
    /// <param name="maxLength">The maximum permitted length, including any truncation marker.</param>
    /// <returns>The rendered message.</returns>
    public string Render(int maxLength = DefaultMaxLength)
    {
        if (maxLength <= 0)
        {
            // Zero or negative lengths fall back to the default rather than producing an empty or
            // failing render.
            maxLength = DefaultMaxLength;
        }

        StringBuilder builder = new StringBuilder();
        string title = SlackMarkdown.Escape(Title);

        if (title != null)
        {
            // The title is only written when it has printable content, so a message may start
            // directly with its first field.
            builder.Append('*').Append(title).Append('*');
        }

        foreach (SlackMessageField field in _fields)
        {
            // No newline precedes the first line, so untitled messages do not begin with a blank
            // line.
            if (builder.Length > 0)
            {
                // Each field is its own blockquote line.
                builder.Append('\n');
            }

            // Every field is rendered as a blockquote line (`>` applies per-line, which keeps
            // each field separate).
            builder.Append('>');

            string label = SlackMarkdown.Escape(field.Label);

            if (label != null)
            {
                builder.Append('*').Append(label).Append(":* ");
            }

            if (field.IsCode)
            {
                // EscapeCode cannot return null here because AddField only stores values with
                // non-whitespace content, though a control-only value renders as an empty code
                // span.
                builder.Append('`').Append(SlackMarkdown.EscapeCode(field.Value)).Append('`');
                continue;
            }

            // Appending null is a no-op in StringBuilder, so a control-only value leaves only the
            // label.
            builder.Append(SlackMarkdown.Escape(field.Value));
        }

        if (builder.Length <= maxLength)
        {
            return builder.ToString();
        }

        // The suffix counts toward the limit; with the default 3000 and a 14-character suffix,
        // 2986 characters of content are kept.
        int cutLength = maxLength - TruncationSuffix.Length;

        if (cutLength > 0)
        {
            // The cut is by UTF-16 units and may split an entity such as &amp; or a surrogate
            // pair, or leave a code span unclosed.
            return builder.ToString(0, cutLength) + TruncationSuffix;
        }

        // When the limit is no longer than the suffix, the content is cut hard with no marker so
        // the result still fits.
        return builder.ToString(0, maxLength);
    }

    /// <summary>
    /// Adds a field with the given presentation style, skipping empty values.
    /// </summary>
    /// <param name="label">The field label; may be <c>null</c> or empty.</param>
    /// <param name="value">The field value; empty values are skipped.</param>
    /// <param name="isCode">Whether the value is rendered as an escaped code-span.</param>
    /// <returns>The same message for chaining.</returns>
    private SlackMessage AddField(string label, string value, bool isCode)
    {
        // Whitespace-only values are dropped here, so a field is only ever stored with content to
        // render.
        if (!string.IsNullOrWhiteSpace(value))
        {
            _fields.Add(new SlackMessageField(label, value, isCode));
        }

        return this;
    }
}

/// <summary>
/// A single label/value entry within a <see cref="SlackMessage"/>.
/// </summary>
public class SlackMessageField
{
    public SlackMessageField(string label, string value, bool isCode)
    {
        Label = label;
        Value = value;
        IsCode = isCode;
    }

    /// <summary>
    /// Gets the field label; may be <c>null</c> or empty.
    /// </summary>
    public string Label { get; }

    /// <summary>
    /// Gets the field value.
    /// </summary>
    public string Value { get; }

    /// <summary>
    /// Gets a value indicating whether the value is rendered as an escaped code-span.
    /// </summary>
    public bool IsCode { get; }
}
