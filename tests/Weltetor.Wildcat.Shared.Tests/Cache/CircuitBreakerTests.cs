/*
 * Exercises CircuitBreaker directly, with no host, through its record, attempt and state members.
 * Breaker gives every instance a minimum throughput of four, a failure ratio of one half, a 40 ms
 * open period and a one-minute sampling window, so each Thread.Sleep(60) outlasts the open period
 * while every recorded outcome stays inside the window. One test walks Enforce mode from Closed
 * through Open and HalfOpen and back, one feeds Observe and Disabled the same failures, one uses
 * the threshold-and-duration constructor, and the theory checks option validation.
 */
using Weltetor.Wildcat.Shared.Cache.Resilience;
using Xunit;
using Options = Weltetor.Wildcat.Shared.Cache.ConfigurationOptions.CacheRedisConnectionOptions.CircuitBreakerOptions;

namespace Weltetor.Wildcat.Shared.Tests.Cache;

public class CircuitBreakerTests
{
    private static CircuitBreaker Breaker(CircuitBreakerMode mode) => new(new Options
    {
        Mode = mode, MinimumThroughput = 4, FailureRatio = 0.5, OpenDurationMilliseconds = 40, SamplingDurationMilliseconds = 60000,
    });

    [Fact]
    public void Enforce_OpensOnlyPastThroughputAndRatio_ThenLetsOneProbeDecide()
    {
        var breaker = Breaker(CircuitBreakerMode.Enforce);
        breaker.RecordFailure();
        breaker.RecordFailure();
        breaker.RecordFailure();
        Assert.Equal(CircuitState.Closed, breaker.State); // three of three failed, but under the throughput of four

        breaker.RecordSuccess();
        Assert.Equal(CircuitState.Closed, breaker.State); // successes never open
        breaker.RecordFailure();
        Assert.Equal(CircuitState.Open, breaker.State); // four of five failed
        Assert.False(breaker.ShouldAttempt());

        // 60 ms is past the 40 ms open period, so the next call may probe.
        Thread.Sleep(60);
        Assert.True(breaker.ShouldAttempt()); // the one probe
        Assert.Equal(CircuitState.HalfOpen, breaker.State);
        Assert.False(breaker.ShouldAttempt()); // no second probe while the first is out

        breaker.RecordFailure();
        Assert.Equal(CircuitState.Open, breaker.State); // a failed probe reopens at once
        Assert.False(breaker.ShouldAttempt());

        Thread.Sleep(60);
        Assert.True(breaker.ShouldAttempt());
        breaker.RecordSuccess();
        Assert.Equal(CircuitState.Closed, breaker.State);
        Assert.Equal(0, breaker.FailureCount); // closing clears the window
    }

    [Fact]
    public void Observe_TracksTheStateButNeverRefuses_AndDisabledIgnoresOutcomes()
    {
        var observe = Breaker(CircuitBreakerMode.Observe);
        var disabled = Breaker(CircuitBreakerMode.Disabled);
        // Four failures out of four meet the throughput of four at a ratio of 1, above one half.
        for (var i = 0; i < 4; i++)
        {
            observe.RecordFailure();
            disabled.RecordFailure();
        }

        Assert.Equal(CircuitState.Open, observe.State);
        Assert.True(observe.ShouldAttempt());
        Assert.Equal(CircuitState.Closed, disabled.State);
        Assert.Equal(0, disabled.FailureCount);
        Assert.True(disabled.ShouldAttempt());
    }

    [Fact]
    public void LegacyThreshold_OpensAfterThatManyConsecutiveFailures_InObserveMode()
    {
        // Threshold 3 and a 30-second open period; the checks below show it opening only when
        // three outcomes are all failures.
        var breaker = new CircuitBreaker(3, TimeSpan.FromSeconds(30));
        breaker.RecordFailure();
        breaker.RecordSuccess();
        breaker.RecordFailure();
        breaker.RecordFailure();
        Assert.Equal(CircuitState.Closed, breaker.State); // one success among them keeps the ratio under one

        // Reset empties the window, so the next three failures are counted alone, three of three.
        breaker.Reset();
        breaker.RecordFailure();
        breaker.RecordFailure();
        breaker.RecordFailure();
        Assert.Equal(CircuitState.Open, breaker.State);
        Assert.Equal(CircuitBreakerMode.Observe, breaker.Mode);
    }

    [Theory]
    [InlineData(0d, 5, 1000L)]
    [InlineData(1.5d, 5, 1000L)]
    [InlineData(0.5d, 0, 1000L)]
    [InlineData(0.5d, 5, 0L)]
    public void InvalidOptions_AreRejected(double ratio, int throughput, long openMilliseconds)
    {
        // Each row breaks one limit: a ratio of 0 or 1.5, a throughput of 0, or an open duration
        // of 0, with the others valid.
        Assert.Throws<ArgumentOutOfRangeException>(() => new CircuitBreaker(new Options
        {
            FailureRatio = ratio, MinimumThroughput = throughput, OpenDurationMilliseconds = openMilliseconds,
        }));
    }
}
