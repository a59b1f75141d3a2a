using System;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http.Json;
using System.Text.Json.Serialization;
using System.Net.Http.Headers;
using System.Text.Encodings.Web;
using Microsoft.Extensions.Options;


namespace Weltetor.Wildcat.Shared.Services.Slack.Webhook;

// Posts a JSON message to a Slack incoming webhook.
//
// The expected response is HTTP 200 with the body "ok".
// Slack returns HTTP 429 and a Retry-After header when the channel or bot
// is posting messages too quickly. A successful HTTP response still does
// not prove that a person saw or read the message.
// https://docs.slack.dev/messaging/sending-messages-using-incoming-webhooks/
public class SlackWebhookNotificationService : ISlackNotificationService
{
    // The timeout for one attempt to send a message.
    private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(5);

    // Enough detail to diagnose a bad webhook URL or payload without storing a long response.
    private const int MaxErrorLength = 256;

    /// <summary>
    /// The named HttpClient that CreateClient uses, so its handler can be registered under this
    /// name.
    /// </summary>
    public const string HttpClientName = "SlackWebhook";

    // Slack documents URLs, Markdown links, and channel references in message text.
    private static readonly JsonSerializerOptions PayloadSerializerOptions = new()
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IOptionsMonitor<SlackOptions> _options;
    private readonly global::Serilog.ILogger _logger;

    public SlackWebhookNotificationService(
        IHttpClientFactory httpClientFactory,
        IOptionsMonitor<SlackOptions> options,
        global::Serilog.ILogger logger)
    {
        _httpClientFactory = httpClientFactory;
        _options = options;
        _logger = logger;
    }

    // True when a webhook URL is configured for the given name or as the default.
    public bool IsConfigured(string webhook) => 
        !string.IsNullOrWhiteSpace(ResolveWebhookUrl(webhook, _options.CurrentValue));

    // Sends one message to Slack.
    //
    // An unconfigured service is a no-op. A failed send is returned to the caller;
    // it is not retried because the caller already decides whether the notification is critical.
    public async Task<SlackNotificationResult> SendAsync(
        string webhook,
        SlackMessage message,
        CancellationToken cancellationToken)
    {
        // A null message is reported as Failed, not NotConfigured, because the caller made the
        // mistake and not the deployment.
        if (message == null)
        {
            return SlackNotificationResult.Failed(null, "No message to send.");
        }

        var options = _options.CurrentValue;
        var webhookUrl = ResolveWebhookUrl(webhook, options);
        if (string.IsNullOrWhiteSpace(webhookUrl))
        {
            return SlackNotificationResult.NotConfigured();
        }

        // The text is rendered only after the URL is known, so an unconfigured service never
        // renders anything.
        var text = message.Render(options.MaxMessageLength);
        if (string.IsNullOrWhiteSpace(text))
        {
            return SlackNotificationResult.Failed(null, "Rendered message was empty.");
        }

        try
        {
            var httpClient = _httpClientFactory.CreateClient(HttpClientName);
            // The timeout is set on each client the factory returns. Zero or a negative value
            // falls back to five seconds.
            httpClient.Timeout = options.Timeout > TimeSpan.Zero ? options.Timeout : DefaultTimeout;

            var payload = JsonSerializer.Serialize(
                new SlackWebhookPayload(text),
                PayloadSerializerOptions);
            using var content = new StringContent(payload, Encoding.UTF8, "application/json");
            // Any 2xx status counts as delivered. The body is not checked for "ok".
            using var response = await httpClient.PostAsync(webhookUrl, content, cancellationToken);

            if (response.IsSuccessStatusCode)
            {
                return SlackNotificationResult.Success();
            }

            // The body is read before the 429 check, so both rate-limited and refused results
            // carry Slack's reason.
            var error = await ReadErrorAsync(response, cancellationToken);

            // Slack owns the channel rate limit.
            if (response.StatusCode == System.Net.HttpStatusCode.TooManyRequests)
            {
                // Only the delta form of Retry-After is used. A date value leaves RetryAfter null.
                var retryAfter = response.Headers.RetryAfter?.Delta;
                _logger.Warning(
                    "Slack is rate limiting the {SlackWebhookName} webhook, retry after {SlackRetryAfter}. Message not delivered.",
                    WebhookNameForLog(webhook),
                    retryAfter);

                return SlackNotificationResult.RateLimited(retryAfter, error);
            }

            _logger.Error(
                "Slack refused a message on the {SlackWebhookName} webhook. StatusCode={SlackStatusCode}, Error={SlackError}",
                WebhookNameForLog(webhook),
                (int)response.StatusCode,
                error);

            return SlackNotificationResult.Failed(response.StatusCode, error);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            _logger.Warning(
                "Sending a Slack message on the {SlackWebhookName} webhook was cancelled.",
                WebhookNameForLog(webhook));
            return SlackNotificationResult.Failed(null, "Cancelled.");
        }
        catch (OperationCanceledException)
        {
            _logger.Error(
                "Sending a Slack message on the {SlackWebhookName} webhook timed out.",
                WebhookNameForLog(webhook));
            return SlackNotificationResult.Failed(null, "Timed out.");
        }
        catch (Exception ex)
        {
            _logger.Error(
                ex,
                "Failed to send a Slack message on the {SlackWebhookName} webhook.",
                WebhookNameForLog(webhook));
            // Any other exception, such as a DNS or connection failure, becomes Failed with no
            // status code instead of being thrown to the caller.
            return SlackNotificationResult.Failed(null, ex.Message);
        }
    }

    /// <summary>
    /// A blank name, an empty map, an unknown name or a blank entry all resolve to WebhookUrl,
    /// which may itself be blank.
    /// </summary>
    private static string ResolveWebhookUrl(string webhook, SlackOptions options)
    {
        if (options == null)
        {
            return null;
        }

        // WebhookUrl is deliberately the default channel. It keeps existing
        // deployments working after Webhooks is added for channel-specific messages.
        if (string.IsNullOrWhiteSpace(webhook) ||
            options.Webhooks == null ||
            options.Webhooks.Count == 0)
        {
            return options.WebhookUrl;
        }

        if (options.Webhooks.TryGetValue(webhook, out var configuredWebhook) &&
            !string.IsNullOrWhiteSpace(configuredWebhook))
        {
            return configuredWebhook;
        }

        // Accept a lowercase or otherwise differently cased name.
        var caseInsensitiveWebhook = options.Webhooks
            .FirstOrDefault(entry => string.Equals(entry.Key, webhook, StringComparison.OrdinalIgnoreCase));
        if (!string.IsNullOrWhiteSpace(caseInsensitiveWebhook.Value))
        {
            return caseInsensitiveWebhook.Value;
        }

        return options.WebhookUrl;
    }

    private static string WebhookNameForLog(string webhook)
    {
        return string.IsNullOrWhiteSpace(webhook) ? "default" : webhook;
    }

    /// <summary>
    /// Never throws. It falls back to the reason phrase when the body is empty or cannot be read,
    /// and trims longer bodies to MaxErrorLength characters.
    /// </summary>
    private static async Task<string> ReadErrorAsync(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        try
        {
            var body = await response.Content.ReadAsStringAsync(cancellationToken);
            if (string.IsNullOrWhiteSpace(body))
            {
                return response.ReasonPhrase;
            }

            var trimmedBody = body.Trim();
            return trimmedBody.Length <= MaxErrorLength
                ? trimmedBody
                : trimmedBody.Substring(0, MaxErrorLength);
        }
        catch (Exception)
        {
            return response.ReasonPhrase;
        }
    }

    private sealed class SlackWebhookPayload
    {
        public SlackWebhookPayload(string text)
        {
            Text = text;
        }

        [JsonPropertyName("text")]
        public string Text { get; }
    }
}
