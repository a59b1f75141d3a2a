/*
 * Sale metadata of type "Company" that wraps one CompanyInfo value, set through its constructor
 * and read-only afterwards.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.Company;

public class CompanyMetadata : IMetadata
{
    [JsonConstructor]
    public CompanyMetadata(CompanyInfo companyInfo) => CompanyInfo = companyInfo;

    public CompanyInfo CompanyInfo { get; }
    
    public string GetMetadataType() => "Company";
}
