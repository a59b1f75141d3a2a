namespace Weltetor.Wildcat.Shared.Mediator;

/// <summary>
/// Service-supplied strategy for turning a handler exception into a pipeline
/// response <em>without rethrowing</em>. Instances are registered as singletons;
/// the pipeline resolves a <see cref="System.Collections.Generic.IEnumerable{T}"/>
/// of them from a root scope so mappers can capture singleton state (engines,
/// cache wrappers) at construction. Per-request state, when needed, flows
/// through <c>IHttpContextAccessor</c>.
///
/// Mappers return a boolean instead of the response directly because the
/// response type of a mediator handler is generic (<c>TResponse</c> per-handler)
/// and erased to <c>object</c> at runtime. The pipeline is the only caller that
/// knows the at-hand <c>MediatedResponse&lt;T&gt;</c> runtime type; it validates
/// the mapper's object-typed return value against that type, sets
/// <c>response.Success = false</c>, and logs precise diagnostics if a mapper
/// misbehaves. Mappers do <em>not</em> construct <c>MediatedResponse&lt;T&gt;</c>
/// themselves because doing so statically requires knowing <c>T</c> and the
/// mapper has no compile-time link to the handler's response type.
/// </summary>
public interface IHandledExceptionMapper
{
    /// <summary>
    /// Inspect <paramref name="ex"/>. When the mapper recognises the exception
    /// shape, build a view-safe <c>MediatedResponse&lt;T&gt;</c> for
    /// <paramref name="mediatedResponseType"/>, write it into
    /// <paramref name="response"/>, and return <c>true</c>. When the mapper does
    /// not recognise the exception, leave <paramref name="response"/> untouched
    /// and return <c>false</c> so the pipeline either consults the next mapper
    /// or rethrows the original exception unchanged.
    /// </summary>
    /// <param name="ex">Exception thrown by an inner pipeline handler.</param>
    /// <param name="mediatedResponseType">Runtime type of the pipeline's
    ///     <c>MediatedResponse&lt;T&gt;</c>; mappers must construct an instance of
    ///     exactly this type or return <c>false</c>.</param>
    /// <param name="response">On success, holds the built response. The
    ///     pipeline reads it only when the mapper returns <c>true</c>; on
    ///     <c>false</c>, leave it untouched so it's discarded by the caller.</param>
    /// <returns>
    /// <c>true</c> to indicate the mapper handled the exception and
    /// <paramref name="response"/> is ready to return; <c>false</c> to signal
    /// the pipeline should fall through to the next mapper or, if all mappers
    /// decline, rethrow the original exception unchanged.
    /// </returns>
    bool TryMap(Exception ex, Type mediatedResponseType, out object response);
}
