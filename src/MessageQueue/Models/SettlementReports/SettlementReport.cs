/*
 * Queue message carrying one settlement report: its type, outlet, date range, voucher numbers, a
 * set of Money amounts, a report URL and a file name. The long constructor assigns every property,
 * and the empty constructor serves protobuf, which fills properties by their ProtoMember tags.
 * GetDtoVersion reports 1.2.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.SettlementReports;

[ProtoContract]
public class SettlementReport : IMessageQueueDto
{
  /// <summary>
  /// Parameters list the amounts as they read, Sum through Total, not in tag order. Several
  /// neighbouring parameters share the Money type, so swapped arguments still compile and land in
  /// the wrong property.
  /// </summary>
  public SettlementReport(Guid id, DateTime created, DateTime modified, SettlementReportTypes reportType, Guid outletId, Guid? integrationId, DateTime reportDate, string batchNo, DateRange dateRange, List<string> voucherNumbers, Money sum, Money sumIncludingFee, Money transactionFee, Money otherFees, Money invoiceDeductions, Money balancetransfers, Money total, string reportUrl, string fileName)
  {
      Id = id;
      Created = created;
      Modified = modified;
      ReportType = reportType;
      OutletId = outletId;
      IntegrationId = integrationId;
      ReportDate = reportDate;
      BatchNo = batchNo;
      DateRange = dateRange;
      VoucherNumbers = voucherNumbers;
      Sum = sum;
      SumIncludingFee = sumIncludingFee;
      TransactionFee = transactionFee;
      OtherFees = otherFees;
      InvoiceDeductions = invoiceDeductions;
      Balancetransfers = balancetransfers;
      Total = total;
      ReportUrl = reportUrl;
      FileName = fileName;
  }

  public SettlementReport()
  {
  }

  [ProtoMember(1)]
  public Guid Id { get; set; }

  [ProtoMember(2)]
  public DateTime Created { get; set; }
    
  [ProtoMember(3)]
  public DateTime Modified { get; set; }
  [ProtoMember(4)]
  public SettlementReportTypes ReportType { get; set; }
    
  [ProtoMember(5)]
  public Guid OutletId { get; set; }
    
  [ProtoMember(6)]
  public Guid? IntegrationId { get; set; }
    
  [ProtoMember(7)]
  public DateTime ReportDate { get; set; }
    
  /// <summary>
  /// Reference-typed members marked null! have no real starting value, so an instance from the
  /// empty constructor holds nulls until the serializer or a caller sets them. Among reference
  /// types only VoucherNumbers starts as an empty list.
  /// </summary>
  [ProtoMember(8)]
  public string BatchNo { get; set; } = null!;
    
    
  [ProtoMember(9)]
  public DateRange DateRange { get; set; } = null!;
    
  [ProtoMember(10)]
  public List<string> VoucherNumbers { get; set; } = new();
    
  [ProtoMember(11)]
  public Money Sum { get; set; } = null!;
    
  [ProtoMember(12)]
  public Money SumIncludingFee { get; set; } = null!;
    
  [ProtoMember(13)]
  public Money TransactionFee { get; set; } = null!;
  
  [ProtoMember(14)]
  public Money OtherFees { get; set; } = null!;
    
  [ProtoMember(15)]
  public Money Total { get; set; } = null!;
    
    
  [ProtoMember(16)]
  public string ReportUrl { get; set; } = null!;
    
  [ProtoMember(17)]
  public string FileName { get; set; } = null!;
  
  /// <summary>
  /// Tag numbers, not declaration or parameter order, fix the wire layout. These two amounts come
  /// before Total in the constructor but carry tags 18 and 19, so a new field needs a tag number
  /// not yet used here.
  /// </summary>
  [ProtoMember(18)]
  public Money InvoiceDeductions { get; set; } = null!;    
  
  [ProtoMember(19)]
  public Money Balancetransfers { get; set; } = null!;
  
  
  public Version GetDtoVersion() => new(1, 2);
}
