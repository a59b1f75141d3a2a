/*
 * Carries a voucher basis for one outlet over the message queue as a protobuf-net contract. The
 * root object holds open-check and receipt-copy counts with their sums, grand totals for checks
 * and checkouts, a status and an optional publish date. It also holds optional lists of per-client
 * and per-integration records. All state lives in public get/set properties: each class has a full
 * constructor that copies every argument into its property, and an empty one for serializers. The
 * root reports a fixed DTO version through GetDtoVersion.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.VoucherBases
{
    /// <summary>
    /// protobuf-net encodes each member by its ProtoMember number, not by its name or position, so
    /// a number must stay with its property once messages exist. A new property needs a number not
    /// yet used here, such as 22.
    /// </summary>
    [ProtoContract]
    public class VoucherBasis : IMessageQueueDto
    {
        /// <summary>
        /// Assigns each argument as given with no checks, so negative counts or null for sum,
        /// clients or integrations pass straight through. The list references are stored as passed,
        /// not copied.
        /// </summary>
        public VoucherBasis(Guid id, DateTime created, DateTime modified, Guid outletId, long voucherNumber, int numberOfOpenChecks, int numberOfOrderReceiptCopies, Money orderReceiptCopiesSum, int numberOfCheckReceiptCopies, Money checkReceiptCopiesSum, int numberOfCheckoutReceiptCopies, Money checkoutReceiptCopiesSum, VoucherBasisSummation? sum, VoucherBasisStatuses status, DateTime? publishedDate, Money grandTotalCheckGrossAmount, Money grandTotalCheckRefundAmount, Money grandTotalCheckoutGrossAmount, Money grandTotalCheckoutRefundAmount, List<VoucherBasisClient>? clients, List<VoucherBasisIntegration>? integrations)
        {
            Id = id;
            Created = created;
            Modified = modified;
            OutletId = outletId;
            VoucherNumber = voucherNumber;
            NumberOfOpenChecks = numberOfOpenChecks;
            NumberOfOrderReceiptCopies = numberOfOrderReceiptCopies;
            OrderReceiptCopiesSum = orderReceiptCopiesSum;
            NumberOfCheckReceiptCopies = numberOfCheckReceiptCopies;
            CheckReceiptCopiesSum = checkReceiptCopiesSum;
            NumberOfCheckoutReceiptCopies = numberOfCheckoutReceiptCopies;
            CheckoutReceiptCopiesSum = checkoutReceiptCopiesSum;
            Sum = sum;
            Status = status;
            PublishedDate = publishedDate;
            GrandTotalCheckGrossAmount = grandTotalCheckGrossAmount;
            GrandTotalCheckRefundAmount = grandTotalCheckRefundAmount;
            GrandTotalCheckoutGrossAmount = grandTotalCheckoutGrossAmount;
            GrandTotalCheckoutRefundAmount = grandTotalCheckoutRefundAmount;
            Clients = clients;
            Integrations = integrations;
        }

        /// <summary>
        /// Leaves every property at its default (Guid.Empty, DateTime.MinValue, 0, null), so a
        /// serializer can create the object first and fill it afterwards.
        /// </summary>
        public VoucherBasis() { }

        [ProtoMember(1)]
        public Guid Id { get; set; }
        [ProtoMember(2)]
        public DateTime Created { get; set; }
        [ProtoMember(3)]
        public DateTime Modified { get; set; }
        [ProtoMember(4)]
        public Guid OutletId { get; set; }
        [ProtoMember(5)]
        public long VoucherNumber { get; set; }
        [ProtoMember(6)]
        public int NumberOfOpenChecks { get; set; }
        [ProtoMember(7)]
        public int NumberOfOrderReceiptCopies { get; set; }
        [ProtoMember(8)]
        public Money OrderReceiptCopiesSum { get; set; }
        [ProtoMember(9)]
        public int NumberOfCheckReceiptCopies { get; set; }
        [ProtoMember(10)]
        public Money CheckReceiptCopiesSum { get; set; }
        [ProtoMember(11)]
        public int NumberOfCheckoutReceiptCopies { get; set; }
        [ProtoMember(12)]
        public Money CheckoutReceiptCopiesSum { get; set; }
        /// <summary>
        /// Sum may be null, both from the constructor and after deserialization, so readers must
        /// allow for a missing summation.
        /// </summary>
        [ProtoMember(13)]
        public VoucherBasisSummation? Sum { get; set; }
        [ProtoMember(14)]
        public VoucherBasisStatuses Status { get; set; }
        /// <summary>
        /// Nullable, so an absent publish date stays distinct from DateTime.MinValue.
        /// </summary>
        [ProtoMember(15)]
        public DateTime? PublishedDate { get; set; }
        [ProtoMember(16)]
        public Money GrandTotalCheckGrossAmount { get; set; }
        [ProtoMember(17)]
        public Money GrandTotalCheckRefundAmount { get; set; }
        [ProtoMember(18)]
        public Money GrandTotalCheckoutGrossAmount { get; set; }
        [ProtoMember(19)]
        public Money GrandTotalCheckoutRefundAmount { get; set; }
        [ProtoMember(20)]
        public List<VoucherBasisClient>? Clients { get; set; }
        [ProtoMember(21)]
        public List<VoucherBasisIntegration>? Integrations { get; set; }

        /// <summary>
        /// Returns the constant 1.4 on every call. Nothing in the class updates it when members are
        /// added or renumbered.
        /// </summary>
        public Version GetDtoVersion()
        {
            return new Version(1, 4);
        }
    }

    /// <summary>
    /// Per-client entry of the basis. Unlike the root, it carries no ProtoContract or ProtoMember
    /// attributes, so its properties have no explicit tag numbers here.
    /// </summary>
    public class VoucherBasisClient
    {
        public VoucherBasisClient(Guid id, DateTime created, DateTime modified, Guid clientId, string name, int cashBoxOpenCount, List<VoucherBasisClientChangeSum> voucherBasisClientChangeSums)
        {
            Id = id;
            Created = created;
            Modified = modified;
            ClientId = clientId;
            Name = name;
            CashBoxOpenCount = cashBoxOpenCount;
            // The parameter voucherBasisClientChangeSums feeds ChangeSums, and the caller's list
            // reference is kept rather than copied.
            ChangeSums = voucherBasisClientChangeSums;
        }

        public VoucherBasisClient() { }
        public Guid Id { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public Guid ClientId { get; set; }
        public string Name { get; set; }
        public int CashBoxOpenCount { get; set; }
        public List<VoucherBasisClientChangeSum> ChangeSums { get; set; }
    }

    /// <summary>
    /// Pairs a starting and a current Money amount for one client, each record with its own id and
    /// timestamps.
    /// </summary>
    public class VoucherBasisClientChangeSum
    {
        public VoucherBasisClientChangeSum(Guid id, DateTime created, DateTime modified, Money startingAmount, Money currentAmount)
        {
            Id = id;
            Created = created;
            Modified = modified;
            StartingAmount = startingAmount;
            CurrentAmount = currentAmount;
        }

        public VoucherBasisClientChangeSum() { }
        public Guid Id { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public Money StartingAmount { get; set; }
        public Money CurrentAmount { get; set; }
    }

    /// <summary>
    /// Per-integration entry linking an integration id to a TryResultTypes result.
    /// </summary>
    public class VoucherBasisIntegration
    {
        public VoucherBasisIntegration(Guid id, DateTime created, DateTime modified, Guid integrationId, TryResultTypes result)
        {
            Id = id;
            Created = created;
            Modified = modified;
            IntegrationId = integrationId;
            Result = result;
        }

        public VoucherBasisIntegration() { }
        public Guid Id { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public Guid IntegrationId { get; set; }
        public TryResultTypes Result { get; set; }
        /// <summary>
        /// IntegrationType is not a constructor parameter, so an instance built through the
        /// constructor keeps the enum's zero value until this property is set directly.
        /// </summary>
        public IntegrationTypes IntegrationType { get; set; }
    }
}
