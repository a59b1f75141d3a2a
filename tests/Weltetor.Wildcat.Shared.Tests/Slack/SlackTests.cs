using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.Options;
using Weltetor.Wildcat.Shared.Services.Slack;
using Weltetor.Wildcat.Shared.Services.Slack.Webhook;
using Weltetor.Wildcat.Shared.Tests.StandIns;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Slack;

[Collection(HttpStandInCollection.Name)]
public class SlackTests(HttpStandInFixture fixture)
{
    [Fact]
    public async Task Sample_service_posts_an_escaped_message_to_the_named_webhook()
    {
        var response = await fixture.Client.PostAsJsonAsync("/sample/slack", new
        {
            webhook = "alerts", title = "Till <!channel> down", fields = new Dictionary<string, string> { ["Outlet"] = "Main & co" }
        });

        Assert.True((await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("wasSent").GetBoolean());
        // The fixture is shared with other test classes, so the recorded list can hold earlier
        // posts; the last one sent to the alerts hook is the one just made.
        var received = (await fixture.ReceivedAsync<List<JsonElement>>("slack")).Last(m => m.GetProperty("hook").GetString()!.EndsWith("/alerts"));
        // Expected text shows the title bolded, the field as a quote line, and <, > and & escaped
        // in both.
        Assert.Equal("*Till &lt;!channel&gt; down*\n>*Outlet:* Main &amp; co", received.GetProperty("text").GetString());
    }

    [Fact]
    public void Markdown_is_escaped_and_messages_are_cut_to_the_limit()
    {
        // Expected: the tab and the CRLF each become one space, the trailing control character is
        // dropped, and an existing entity is escaped again.
        Assert.Equal("a &lt;b&gt; &amp;amp; c d", SlackMarkdown.Escape("a <b> &amp;\tc\r\nd\u0007"));
        Assert.Null(SlackMarkdown.Escape(" \t"));
        Assert.Equal("rm -rf", SlackMarkdown.EscapeCode("`rm -rf`"));

        // The whitespace-only field is dropped and the backtick inside the code value is removed,
        // leaving two fields; the unnamed field renders as its value alone.
        var message = SlackMessage.WithTitle(null).AddField("Skipped", "  ").AddCodeField("Id", "x`1").AddField(null, new string('a', 100));
        Assert.Equal(2, message.Fields.Count);
        Assert.StartsWith(">*Id:* `x1`\n>aaa", message.Render());
        // The limit includes the 14-character truncation marker, so a 50-character cut keeps 36
        // characters of content.
        var cut = message.Render(50);
        Assert.Equal(50, cut.Length);
        Assert.EndsWith("\n_(truncated)_", cut);
        // A limit of 7 is shorter than the marker, so the text is cut with no marker; a limit of 0
        // renders in full.
        Assert.Equal(">*Id:* ", message.Render(7));
        Assert.Equal(message.Render(), message.Render(0));
    }

    [Fact]
    public async Task Webhook_answers_map_to_results()
    {
        var options = new SlackOptions { WebhookUrl = "http://127.0.0.1:9/default", Webhooks = new() { ["Ops"] = "http://127.0.0.1:9/ops" } };
        Task<SlackNotificationResult> Send(string? webhook, HttpResponseMessage answer, SlackOptions? with = null) =>
            new SlackWebhookNotificationService(new Factory(answer), new Monitor(with ?? options), Serilog.Core.Logger.None)
                .SendAsync(webhook!, SlackMessage.WithTitle("t"), default);

        var limited = new HttpResponseMessage(HttpStatusCode.TooManyRequests) { Content = new StringContent("rate_limited") };
        limited.Headers.RetryAfter = new System.Net.Http.Headers.RetryConditionHeaderValue(TimeSpan.FromSeconds(30));
        // "ops" finds the "Ops" entry, as LastUri shows, so the name lookup ignores case.
        var rateLimited = await Send("ops", limited);
        Assert.Equal((SlackNotificationStatus.RateLimited, TimeSpan.FromSeconds(30), "rate_limited"), (rateLimited.Status, rateLimited.RetryAfter, rateLimited.Error));
        Assert.Equal("http://127.0.0.1:9/ops", Factory.LastUri);

        // An unknown name falls back to WebhookUrl, and the error is the trimmed response body.
        var refused = await Send("unknown", new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = new StringContent(" invalid_payload ") });
        Assert.Equal((SlackNotificationStatus.Failed, HttpStatusCode.BadRequest, "invalid_payload"), (refused.Status, refused.StatusCode, refused.Error));
        Assert.Equal("http://127.0.0.1:9/default", Factory.LastUri);

        var unconfigured = await Send(null, new HttpResponseMessage(HttpStatusCode.OK), new SlackOptions());
        Assert.Equal(SlackNotificationStatus.NotConfigured, unconfigured.Status);
    }

    private sealed class Factory(HttpResponseMessage answer) : IHttpClientFactory
    {
        /// <summary>
        /// Static, so the value written by the handler can be read after the call; the tests in
        /// this assembly run one at a time.
        /// </summary>
        public static string? LastUri;

        public HttpClient CreateClient(string name) => new(new Handler(answer));

        private sealed class Handler(HttpResponseMessage answer) : HttpMessageHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                LastUri = request.RequestUri!.ToString();
                return Task.FromResult(answer);
            }
        }
    }

    private sealed class Monitor(SlackOptions value) : IOptionsMonitor<SlackOptions>
    {
        public SlackOptions CurrentValue => value;

        public SlackOptions Get(string? name) => value;

        public IDisposable? OnChange(Action<SlackOptions, string?> listener) => null;
    }
}
