/*
 * Adds the MongoDB module for the model set T to an Autofac container builder and returns the
 * builder so that calls can be chained.
 */
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.MongoDb.Autofac;
using Autofac;

namespace Weltetor.Wildcat.Shared.MongoDb.Extensions;

public static class ExtensionContainerBuilder
{
    public static ContainerBuilder AddMongoDb<T>(this ContainerBuilder builder) where T : IMongoDbModels
    {
        builder.RegisterModule(new MongoDbModule<T>());
        return builder;
    }
}
