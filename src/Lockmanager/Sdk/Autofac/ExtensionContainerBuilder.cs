/*
 * Wires the lock manager SDK into an Autofac container with one call: the extension method
 * registers a module whose Load adds the optional settings factory and the TCP-backed lock
 * services.
 */
using Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp;
using Weltetor.Wildcat.Shared.Services.Locking;
using Autofac;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Autofac;

public static class ExtensionContainerBuilder
{
    public static ContainerBuilder AddLockmanagerSdk(this ContainerBuilder builder,
                                                     Func<IComponentContext, ILockmanagerSettings>
                                                         settingsConstructor)
    {
        builder.RegisterModule(new LockmanagerModule(settingsConstructor));
        return builder;
    }
}

public class LockmanagerModule : Module
{
    private readonly Func<IComponentContext, ILockmanagerSettings> _settingsConstructor;

    public LockmanagerModule(Func<IComponentContext, ILockmanagerSettings> settingsConstructor)
    {
        _settingsConstructor = settingsConstructor;
    }

    protected override void Load(ContainerBuilder builder)
    {
        // With a null factory nothing is registered for the settings here; otherwise the factory's
        // result is built once and shared as a singleton.
        if(_settingsConstructor != null)
            builder.Register(c => _settingsConstructor(c)).SingleInstance();

        builder.RegisterType<TcpConnectionManager>().SingleInstance();
        // Each lifetime scope gets its own lock manager, while the connection manager and the
        // factory are shared across the container.
        builder.RegisterType<TcpLockManager>().As<ILockManager>().InstancePerLifetimeScope();
        builder.RegisterType<LockManagerFactory>().As<ILockManagerFactory>().SingleInstance();
    }
}
