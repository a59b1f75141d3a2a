/*
 * Helpers that add permission support. One registers the three permission view models on a model
 * register and returns it for chaining. The other registers T as the user id provider, together
 * with the permission service and a permission user provider, all per lifetime scope.
 */
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.MongoDb.Services.Permissions;
using Weltetor.Wildcat.Shared.Services.Permissions;
using Autofac;

namespace Weltetor.Wildcat.Shared.MongoDb.Extensions;

public static class PermissionExtensions
{
    public static async Task<IMongoDbModelRegister> RegisterPermissionModels(this IMongoDbModelRegister mongoDbModelRegister, CancellationToken cancellationToken)
    {
        // Awaited one at a time, so each registration finishes before the next starts.
        await mongoDbModelRegister.RegisterViewModelAsync<MongoDbPermissionUser>(cancellationToken);
        await mongoDbModelRegister.RegisterViewModelAsync<MongoDbPermissionApiToken>(cancellationToken);
        await mongoDbModelRegister.RegisterViewModelAsync<MongoDbPermissionPinUser>(cancellationToken);

        return mongoDbModelRegister;
    }

    public static ContainerBuilder AddPermissions<T>(this ContainerBuilder builder) where T : IUserIdProvider
    {
        builder.RegisterType<T>().As<IUserIdProvider>().InstancePerLifetimeScope();

        builder.RegisterType<PermissionService>().As<IPermissionService>().InstancePerLifetimeScope();
        builder.RegisterType<MongoDbPermissionUserProvider>().As<IPermissionUserProvider>().InstancePerLifetimeScope();
        return builder;
    }
}
