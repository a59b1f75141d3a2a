/*
 * Options type for the user-service gRPC clients; TenantUserClient reads its TimeOut value, which
 * comes through BaseClientOptions, as a number of seconds.
 */
using Grpc.Core;
using Grpc.Net.Client;
using Serilog;
using Weltetor.Wildcat.Shared.Services;
using Microsoft.Extensions.Options;
using OpenTelemetry.Trace;
using ProtoBuf.Grpc;
using ProtoBuf.Grpc.Client;
using ProtoBuf.Meta;

namespace Weltetor.Wildcat.Shared.Communication.User
{
    public class ClientOptions : BaseClientOptions
    {
        public ClientOptions()
        {
        }
    }
}
