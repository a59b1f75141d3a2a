using Autofac;
using Microsoft.AspNetCore.Mvc;
using Weltetor.Wildcat.Shared.Lockmanager.Sdk;
using Weltetor.Wildcat.Shared.Lockmanager.Sdk.Autofac;
using Weltetor.Wildcat.Shared.Lockmanager.Sdk.Memory;
using Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp;
using Weltetor.Wildcat.Shared.Services.Locking;

/// <summary>
/// Distributed locks through the lock manager (section "Lockmanager" of appsettings.json, the stand-in in
/// stubs/LockManagerServer), or in-process locks when "Lockmanager:InMemory" is true.
/// </summary>
public static class SampleLocking
{
    public static void AddSampleLocking(this ContainerBuilder container, IConfiguration configuration)
    {
        if (configuration.GetValue<bool>("Lockmanager:InMemory"))
        {
            container.RegisterType<MemoryLockManagerFactory>().As<ILockManagerFactory>().SingleInstance();
            container.Register(c => c.Resolve<ILockManagerFactory>().BuildLockManager()).As<ILockManager>().InstancePerLifetimeScope();
            return;
        }

        container.AddLockmanagerSdk(c =>
        {
            var section = c.Resolve<IConfiguration>().GetSection("Lockmanager");
            return new LockmanagerSettings(section["Address"], section["UserName"], section["Password"], section.GetValue<int>("Port"),
                section.GetValue<int>("Connections"), section.GetValue<int>("MaxOverConnections"));
        });
        // Connects at start rather than on the first lock, so that the first try-lock finds a connection.
        container.RegisterBuildCallback(scope => scope.Resolve<TcpConnectionManager>());
    }

    public static void MapSampleLocking(this WebApplication app)
    {
        // Takes the lock (waiting up to waitMs), holds it for holdMs and releases it; a call meanwhile is refused.
        app.MapPost("/locks/{id:guid}", async (Guid id, int? holdMs, int? waitMs, string? reason, [FromServices] ILockManager lockManager, CancellationToken cancellationToken) =>
        {
            await using var taken = await lockManager.TryLockAsync(
                new LockRequest(id, "sample", reason ?? "POST /locks", waitMs > 0 ? TimeSpan.FromMilliseconds(waitMs.Value) : null), cancellationToken);
            if (taken.Successful && holdMs > 0)
                await Task.Delay(holdMs.Value, cancellationToken);
            return new { taken = taken.Successful, taken.TimesTaken };
        });
        // Who holds the lock, through a manager of its own from the factory.
        app.MapGet("/locks/{id:guid}", async (Guid id, [FromServices] ILockManagerFactory lockManagerFactory, CancellationToken cancellationToken) =>
        {
            await using var lockManager = lockManagerFactory.BuildLockManager();
            return await lockManager.CheckIsLockedAsync(id, cancellationToken);
        });
    }
}
