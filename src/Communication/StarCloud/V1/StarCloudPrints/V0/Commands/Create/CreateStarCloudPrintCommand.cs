/*
 * Protobuf-net contract for creating a print job. It has a public parameterless constructor and
 * settable properties. The three-argument constructor forwards to the four-argument one with a
 * null polling window.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints.V0.Commands.Create
{
    [ProtoContract]
    public class CreateStarCloudPrintCommand
    {
        public CreateStarCloudPrintCommand()
        {
        }

        /// <summary>
        /// Leaves RequirePolledWithinSeconds null, so the request carries no polling requirement.
        /// </summary>
        public CreateStarCloudPrintCommand(Guid outletId, Guid printerId, List<PrintModel> prints)
            : this(outletId, printerId, prints, null)
        {
        }

        /// <summary>
        /// No argument is checked; a null or empty prints list is stored as given.
        /// </summary>
        public CreateStarCloudPrintCommand(Guid outletId, Guid printerId, List<PrintModel> prints, int? requirePolledWithinSeconds)
        {
            OutletId = outletId;
            PrinterId = printerId;
            Prints = prints;
            RequirePolledWithinSeconds = requirePolledWithinSeconds;
        }

        [ProtoMember(1)]
        public Guid OutletId { get; set; }

        [ProtoMember(2)]
        public Guid PrinterId { get; set; }

        /// <summary>
        /// Each PrintModel carries its own output elements and device flags.
        /// </summary>
        [ProtoMember(3)]
        public List<PrintModel> Prints { get; set; }

        /// <summary>
        /// If set, Heartbeats will throw an exception when the printer hasn't polled / sent a heartbeat the specified seconds ago
        /// </summary>
        [ProtoMember(4)]
        public int? RequirePolledWithinSeconds { get; set; }
    }
}
