/*
 * Client-side abstraction for voucher bases of an outlet: listing them within a published date
 * window, reading one, slim lists by id, the draft, sales start date, creating vouchers and
 * settlement report vouchers, and summing payments of one method over a period. Every call takes a
 * correlation provider and a cancellation token. Unlike the other clients here, its method names
 * have no Async suffix.
 */
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Commands.CreateVoucher;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Commands.CreateSettlementReportVoucher;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.ClientDetailList;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.Detail;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.DetailList;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.DetailSalesStartDate;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.Draft;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.DraftVoucherSales;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.Summation.PaymentMethod;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.SlimList;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Services;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases;

public interface IVoucherBasesClient
{
    /// <summary>
    /// publishedStartDate and publishedEndDate are both required, non-nullable DateTime bounds.
    /// </summary>
    Task<DetailListVoucherBasisQueryResponse> ListVoucherBasis(Guid outletId, DateTime publishedStartDate
        , DateTime publishedEndDate, IXCorrelationIdProvider correlationIdProvider
        , CancellationToken cancellationToken);

    /// <summary>
    /// Same window parameters as ListVoucherBasis but returns the client-specific detail list
    /// response.
    /// </summary>
    Task<ClientDetailListVoucherBasisQueryResponse> ListClientVoucherBasis(Guid outletId, DateTime publishedStartDate
        , DateTime publishedEndDate, IXCorrelationIdProvider correlationIdProvider
        , CancellationToken cancellationToken);

    /// <summary>
    /// Takes the voucher basis id together with its outlet id.
    /// </summary>
    Task<DetailVoucherBasisQueryResponse> GetVoucherBasis(Guid id, Guid outletId, IXCorrelationIdProvider correlationIdProvider
        , CancellationToken cancellationToken);

    /// <summary>
    /// Looks up several voucher bases by id at once, returning the slim response shape.
    /// </summary>
    Task<SlimListVoucherBasisQueryResponse> ListSlimVoucherBasis(Guid outletId, List<Guid> voucherBasisIds
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

    /// <summary>
    /// Takes only an outlet id and returns that outlet's draft voucher basis response.
    /// </summary>
    Task<DraftVoucherBasisQueryResponse> GetDraftVoucherBasis(Guid outletId, IXCorrelationIdProvider correlationIdProvider
        , CancellationToken cancellationToken);

    /// <summary>
    /// Answers whether any draft voucher sales exist for the tenant.
    /// </summary>
    Task<DraftVoucherSalesQueryResponse> AnyDraftVoucherSales(Guid tenantId, IXCorrelationIdProvider correlationIdProvider
        , CancellationToken cancellationToken);

    /// <summary>
    /// Creates a voucher from a voucher basis for an outlet.
    /// </summary>
    Task<CreateVoucherCommandResponse> CreateVoucher(Guid voucherBasisId, Guid outletId
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

    /// <summary>
    /// Keyed by a settlement report id instead of a voucher basis id.
    /// </summary>
    Task<CreateSettlementReportVoucherCommandResponse> CreateSettlementReportVoucher(Guid settlementReportId, Guid outletId
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);

    /// <summary>
    /// Same id and outletId pair as GetVoucherBasis.
    /// </summary>
    Task<DetailSalesStartDateResponse> GetVoucherBasisSalesStartDate(Guid id, Guid outletId, IXCorrelationIdProvider correlationIdProvider
        , CancellationToken cancellationToken);

    /// <summary>
    /// from and to bound the period and paymentMethodType picks the one method to sum.
    /// </summary>
    Task<PaymentMethodSummationQueryResponse> GetPaymentMethodSummation(Guid outletId, DateTime from, DateTime to, PaymentMethodTypes paymentMethodType, IXCorrelationIdProvider correlationIdProvider
        , CancellationToken cancellationToken);
}
