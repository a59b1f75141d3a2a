/*
 * Protobuf-net contract describing one authentication entry of a tenant user. The public
 * constructor sets all five values, and afterwards they can only change through deserialization.
 */
using System;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Authentication.Enums;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers.V0
{
    [ProtoContract]
    public class TenantUserAuthenticationModel
    {
        public TenantUserAuthenticationModel(
            Guid id,
            AuthenticationTypes authenticationType,
            string authentication,
            DateTime created,
            DateTime modified
        )
        {
            Id = id;
            AuthenticationType = authenticationType;
            Authentication = authentication;
            Created = created;
            Modified = modified;
        }

        /// <summary>
        /// Parameterless constructor for protobuf-net, which creates the instance and then fills
        /// the private setters from the message.
        /// </summary>
        private TenantUserAuthenticationModel()
        {
        }

        /// <summary>
        /// Members are identified on the wire by these numbers, so renumbering breaks compatibility
        /// with peers that still use the current ones.
        /// </summary>
        [ProtoMember(1)]
        public Guid Id { get; private set; }

        [ProtoMember(2)]
        public AuthenticationTypes AuthenticationType { get; private set; }

        [ProtoMember(3)]
        public string Authentication { get; private set; }

        [ProtoMember(4)]
        public DateTime Created { get; private set; }

        [ProtoMember(5)]
        public DateTime Modified { get; private set; }
    }
}
