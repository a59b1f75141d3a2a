/*
 * Protobuf reply to the conversion request, pairing account-number strings with Guid ids in a
 * dictionary.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Accounts.V0.Commands.Convert
{
    [ProtoContract]
    public class ConvertAccountNumbersCommandResponse
    {
        public ConvertAccountNumbersCommandResponse(Dictionary<string, Guid> accountMappings)
        {
            // Null becomes an empty dictionary, so callers can read AccountMappings without a null
            // check.
            AccountMappings = accountMappings ?? new Dictionary<string, Guid>();
        }

        /// <summary>
        /// Used by protobuf-net when it deserializes a reply.
        /// </summary>
        private ConvertAccountNumbersCommandResponse() { }

        [ProtoMember(1)]
        public Dictionary<string, Guid> AccountMappings { get; set; }
    }
}
