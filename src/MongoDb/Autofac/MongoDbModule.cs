/*
 * Autofac module that wires the MongoDB layer for the model set T. Load registers the models and
 * the manager as singletons, and a per-scope connection that opens and starts a transaction when
 * first resolved. It also registers open-generic views and collections built from that connection,
 * scanned service and archive provider types, and a singleton syncer. A build callback sets up
 * metrics counters. Because the connection is per lifetime scope, every view, collection and
 * service resolved in one scope shares a single connection and its transaction.
 */
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.MongoDb.Migrations;
using Weltetor.Wildcat.Shared.MongoDb.Services;
using Weltetor.Wildcat.Shared.Metrics;
using Autofac;
using MongoDB.Driver;
using Serilog;
using System.Collections.Concurrent;
using System.Reflection;

namespace Weltetor.Wildcat.Shared.MongoDb.Autofac;

public class MongoDbModule<T> : global::Autofac.Module where T : IMongoDbModels
{
    /// <summary>
    /// These caches hold the closed ResolveView and ResolveCollection methods per model type, keyed
    /// by the type's GUID, so MakeGenericMethod runs once per type instead of on every resolve.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, MethodInfo> _viewResolver = new ConcurrentDictionary<Guid, MethodInfo>();
    private readonly ConcurrentDictionary<Guid, MethodInfo> _collectionResolver = new ConcurrentDictionary<Guid, MethodInfo>();
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<T>().As<IMongoDbModels>().SingleInstance();
        // The settings ctor is chosen, since IOptions<MongoDbSettings> always resolves in a host too.
        builder.RegisterType<MongoDbManager>().As<IMongoDbManager>()
            .UsingConstructor(typeof(IMongoDbSettings), typeof(Weltetor.Wildcat.Shared.Services.IEnvironmentService), typeof(ILogger), typeof(IMongoDbModels), typeof(IServiceProvider), typeof(IMetricsManager))
            .SingleInstance();

        // handle IMongoDBView<>
        builder.Register(c =>
           {
               // Resolved at most once per lifetime scope; the transaction is started here, so
               // consumers receive a connection that is already inside a transaction.
               IMongoDbConnection connection = c.Resolve<IMongoDbManager>().OpenConnection();
               connection.StartTransaction();
               return connection;
           })
           .As<IMongoDbConnection>()
           .InstancePerLifetimeScope();

        builder.RegisterGeneric((ctx, types) =>
        {
            // types[0] is the model argument of the requested service, e.g. TModel for
            // IMongoDBView<TModel>.
            Type modelType = types[0];
            IMongoDbConnection connection = ctx.Resolve<IMongoDbConnection>();

            if (!_viewResolver.TryGetValue(modelType.GUID, out MethodInfo? method))
            {
                method = GetType()
                    .GetMethod(nameof(ResolveView), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!
                    .MakeGenericMethod(modelType);
                // If two threads miss at once, both build the method and TryAdd keeps the first;
                // the other thread still uses its own result for that call.
                _viewResolver.TryAdd(modelType.GUID, method);
            }
            // Invoked on this module instance because ResolveView is an instance method; the
            // null-forgiving operator relies on ResolveView throwing rather than returning null.
            return method.Invoke(this, new object[] { connection })!;
        })
        .As(typeof(IMongoDBView<>))
        .InstancePerLifetimeScope();

        builder.RegisterGeneric((ctx, types) =>
        {
            Type modelType = types[0];
            IMongoDbConnection connection = ctx.Resolve<IMongoDbConnection>();

            if (!_collectionResolver.TryGetValue(modelType.GUID, out MethodInfo? method))
            {
                method = GetType()
                    .GetMethod(nameof(ResolveCollection), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!
                    .MakeGenericMethod(modelType);
                _collectionResolver.TryAdd(modelType.GUID, method);
            }

            return method.Invoke(this, new object[] { connection })!;
        })
        .As(typeof(IMongoDbCollection<>))
        .InstancePerLifetimeScope();



        // handle base automatic
        foreach (var t in AppDomain.CurrentDomain.TryGetAllTypes().Where(t => typeof(IMongoDbService).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract))
        {
            // Scans types from the current AppDomain at Load time, so only assemblies already
            // loaded then are covered; each match is exposed under all its interfaces.
            builder.RegisterType(t).AsImplementedInterfaces().InstancePerLifetimeScope();
        }

        // handle IMongoDbAchiveModelProvider<>
        builder.RegisterAssemblyTypes(AppDomain.CurrentDomain.GetAssemblies())
                .AsClosedTypesOf(typeof(IMongoDbAchiveModelProvider<>))
                .AsImplementedInterfaces()
                 .InstancePerLifetimeScope();

        builder.RegisterType<MongoDbSyncer>()
            .UsingConstructor(typeof(IServiceProvider))
             .As<IMongoDbSyncer>()
             .SingleInstance();


        AddMetrics(builder);
    }

    private object ResolveView<TView>(IMongoDbConnection mongoDBConnection) where TView : Dtos.IDto
    {
        return mongoDBConnection.GetView<TView>() ?? throw new NullReferenceException($"Cannot resolve view for {typeof(TView).Name}");
    }

    private object ResolveCollection<TCollection>(IMongoDbConnection mongoDBConnection) where TCollection : IArchiveModel
    {
        return mongoDBConnection.GetCollection<TCollection>() ?? throw new NullReferenceException($"Cannot resolve collection for {typeof(TCollection).Name}");
    }

    private void AddMetrics(ContainerBuilder builder)
    {
        builder.RegisterBuildCallback(componentContext =>
        {
            // Runs once after the container is built. Without a metrics manager the counters are
            // skipped, and the error is logged only if a logger is registered as well.
            if (!componentContext.IsRegistered<IMetricsManager>())
            {
                if (componentContext.IsRegistered<ILogger>())
                {
                    componentContext.Resolve<ILogger>().Error($"MetricsManager is not registered. MongoDB metrics will not be initialized.");
                }
                return;
            }

            var metricsManager = componentContext.Resolve<IMetricsManager>();

            // All three counters are created with the single label Name.
            metricsManager.InitializeCounter("mongodbcollection_count", "Number of times the collection is queried", ["Name"]);
            metricsManager.InitializeCounter("mongodbcollection_time", "Time spent querying", ["Name"]);
            metricsManager.InitializeCounter("mongodbcollection_retries", "Number of times the collection had to rety a query", ["Name"]);
        });
    }
}
