using Weltetor.Wildcat.Shared.Telemetry.Behaviors;
using Autofac;
using MediatR;

namespace Weltetor.Wildcat.Shared.Telemetry.Extensions;

/// <summary>
/// Autofac registrations that wire the telemetry mediator behaviour into the MediatR pipeline.
/// </summary>
public static class TelemetryContainerBuilderExtensions
{
    /// <summary>
    /// Registers the <see cref="TelemetryBehavior{TRequest, TResponse}"/> as an open-generic
    /// pipeline behaviour so that every MediatR request gets a dedicated span.
    /// </summary>
    /// <param name="builder">The container builder to register the behaviour with.</param>
    /// <returns>The same <paramref name="builder"/> instance, allowing fluent chaining.</returns>
    public static ContainerBuilder AddWildcatTelemetryBehavior(this ContainerBuilder builder)
    {
        if (builder == null)
        {
            throw new ArgumentNullException(nameof(builder));
        }

        // When MediatR instrumentation is off the behaviour is never registered, so requests pay
        // no pipeline cost at all.
        if (!WildcatTelemetry.MediatRInstrumentationEnabled)
        {
            return builder;
        }

        // Open-generic registration closes the behaviour over every request/response pair;
        // lifetime-scope instances match how handlers are resolved per scope.
        builder.RegisterGeneric(typeof(TelemetryBehavior<,>))
            .As(typeof(IPipelineBehavior<,>))
            .InstancePerLifetimeScope();

        return builder;
    }
}
