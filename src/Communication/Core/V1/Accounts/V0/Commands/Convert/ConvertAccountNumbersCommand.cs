/*
 * Protobuf request for account-number conversion, carrying a tenant id and a list of account
 * numbers to resolve.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Accounts.V0.Commands.Convert
{
    [ProtoContract]
    public class ConvertAccountNumbersCommand
    {
        public ConvertAccountNumbersCommand(
            Guid tenantId,
            List<string> accountNumbers)
        {
            TenantId = tenantId;
            // Null becomes an empty list, so a command built here never holds a null list.
            AccountNumbers = accountNumbers ?? new List<string>();
        }

        /// <summary>
        /// Used by protobuf-net when it deserializes a command.
        /// </summary>
        private ConvertAccountNumbersCommand() { }

        [ProtoMember(1)]
        public Guid TenantId { get; set; }

        [ProtoMember(2)]
        public List<string> AccountNumbers { get; set; }
    }
}
