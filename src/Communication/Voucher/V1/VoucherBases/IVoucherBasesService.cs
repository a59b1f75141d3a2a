/*
 * Declares the voucher-basis operations shared by a gRPC client and server, in the code-first
 * style of protobuf-net.Grpc. The interface is the contract, and the request and response messages
 * come from the V0 Queries and Commands namespaces aliased above. Every operation takes one
 * message plus an optional CallContext and returns a ValueTask of its own response type. Reads use
 * query messages, and the two creation operations use command messages.
 */
using ProtoBuf.Grpc;
using System.ServiceModel;
using Queries = Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries;
using Commands = Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Commands;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases;

/// <summary>
/// Marks the interface as a service contract, which the code-first gRPC binding reads to expose
/// these methods as operations.
/// </summary>
[ServiceContract]
public interface IVoucherBasesService
{
  /// <summary>
  /// CallContext has a default value, so a caller may pass only the query; the same holds for every
  /// method here.
  /// </summary>
  ValueTask<Queries.DetailList.DetailListVoucherBasisQueryResponse> GetVoucherBases(Queries.DetailList.DetailListVoucherBasisQuery query, CallContext context = default);
  ValueTask<Queries.ClientDetailList.ClientDetailListVoucherBasisQueryResponse> GetClientVoucherBases(Queries.ClientDetailList.ClientDetailListVoucherBasisQuery query, CallContext context = default);
  ValueTask<Queries.Detail.DetailVoucherBasisQueryResponse> GetVoucherBasis(Queries.Detail.DetailVoucherBasisQuery query, CallContext context = default);
  ValueTask<Queries.SlimList.SlimListVoucherBasisQueryResponse> GetSlimVoucherBases(Queries.SlimList.SlimListVoucherBasisQuery query, CallContext context = default);
  ValueTask<Queries.Draft.DraftVoucherBasisQueryResponse> GetDraftVoucherBasis(Queries.Draft.DraftVoucherBasisQuery query, CallContext context = default);
  ValueTask<Queries.DraftVoucherSales.DraftVoucherSalesQueryResponse> AnyDraftVoucherSales(Queries.DraftVoucherSales.DraftVoucherSalesQuery query, CallContext context = default);

  /// <summary>
  /// Both creation calls take command messages rather than queries, and each returns its own
  /// response type.
  /// </summary>
  ValueTask<Commands.CreateVoucher.CreateVoucherCommandResponse> CreateVoucher(Commands.CreateVoucher.CreateVoucherCommand command, CallContext context = default);
  ValueTask<Commands.CreateSettlementReportVoucher.CreateSettlementReportVoucherCommandResponse> CreateSettlementReportVoucher(Commands.CreateSettlementReportVoucher.CreateSettlementReportVoucherCommand command, CallContext context = default);

  ValueTask<Queries.DetailSalesStartDate.DetailSalesStartDateResponse> GetVoucherBasisSalesStartDate(Queries.DetailSalesStartDate.DetailSalesStartDateQuery query, CallContext context = default);

  ValueTask<Queries.Summation.PaymentMethod.PaymentMethodSummationQueryResponse> GetPaymentMethodSummation(Queries.Summation.PaymentMethod.PaymentMethodSummationQuery query, CallContext context = default);

}
