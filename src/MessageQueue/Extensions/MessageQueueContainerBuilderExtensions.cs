using Weltetor.Wildcat.Shared.MessageQueue.Failboxes;
using Weltetor.Wildcat.Shared.MessageQueue.Failboxes.BackgroundWorker;
using Weltetor.Wildcat.Shared.MessageQueue.Services;
using Autofac;
using Microsoft.Extensions.Hosting;

namespace Weltetor.Wildcat.Shared.MessageQueue.Extensions;

public static class MessageQueueContainerBuilderExtensions
{
    /// <summary>
    /// Registers all needed services for our MessageQueue by providing a specific IMessageQueueTopicsService, IMessageQueueConsumerService and IMessageBox
    /// </summary>
    public static ContainerBuilder RegisterMessageQueue<TMessageQueueTopicsService, TMessageQueueConsumerService, TMessageBox>(this ContainerBuilder builder)
        where TMessageQueueTopicsService : IMessageQueueTopicsService
        where TMessageQueueConsumerService : IMessageQueueConsumerService
        where TMessageBox : IMessageBox
    {
        // Topics service and factory are shared for the container's lifetime; the consumer, job
        // service, message box and failbox service get one instance per lifetime scope.
        builder.RegisterType<TMessageQueueTopicsService>().As<IMessageQueueTopicsService>().SingleInstance();
        builder.RegisterType<MessageQueueFactory>().As<IMessageQueueFactory>().SingleInstance();
        builder.RegisterType<TMessageQueueConsumerService>().As<IMessageQueueConsumerService>().InstancePerLifetimeScope();
        builder.RegisterType<MessageQueueBackgroundJobService>().InstancePerLifetimeScope();
        builder.RegisterType<TMessageBox>().As<IMessageBox>().InstancePerLifetimeScope();
        // This overload always wires the background-worker failbox; the database failbox is not
        // registered here.
        builder.RegisterType<FailboxBackgroundWorkerService>().As<IFailboxService>().InstancePerLifetimeScope();
        // The migrations run first: they set the ready flag Send waits for. FailboxHostedService
        // is not registered here: it polls a stored failbox, which the background-worker failbox
        // does not keep (its retry queries throw NotSupportedException); a service that registers
        // FailboxDatabaseWorkerService adds it, with the idle object registered here.
        builder.RegisterType<MessageQueueMigrationHostedService>().As<IHostedService>().SingleInstance();
        builder.RegisterType<MessageQueueConsumerHostedService>().As<IHostedService>().SingleInstance();
        builder.RegisterType<FailboxIdleObject>().AsSelf().As<IFailboxInteruptObject>().SingleInstance();

        return builder;
    }
    
    /// <summary>
    /// Registers all needed services for our MessageQueue by providing a specific IMessageQueueTopicsService and IMessageQueueConsumerService
    /// </summary>
    public static ContainerBuilder RegisterMessageQueue<TMessageQueueTopicsService, TMessageQueueConsumerService>(this ContainerBuilder builder)
        where TMessageQueueTopicsService : IMessageQueueTopicsService
        where TMessageQueueConsumerService : IMessageQueueConsumerService
    {
        // Uses the default MessageBox when no message box type is given.
        return RegisterMessageQueue<TMessageQueueTopicsService, TMessageQueueConsumerService, MessageBox>(builder);
    }
}
