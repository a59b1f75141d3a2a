/*
 * Holds the integration settings for one workplace: API credentials, two feature switches and a
 * list of cost groups. Each cost group is a URL paired with a name.
 */
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.Personalkollen
{
    public class PersonalkollenCostGroups
    {
        /// <summary>
        /// A parameterless constructor with public setters lets serializers build the object and
        /// fill it property by property.
        /// </summary>
        public PersonalkollenCostGroups() { }

        public PersonalkollenCostGroups(string url, string name)
        {
            Url = url;
            Name = name;
        }

        public string Url { get; set; }
        public string Name { get; set; }
    }

    public class PersonalkollenSettings
    {
        public PersonalkollenSettings(string companyApiSecret, string workplaceApiSecret, string workplaceId, bool importPersonalCost, bool exportSalesData, List<PersonalkollenCostGroups> costGroups)
        {
            CompanyApiSecret = companyApiSecret;
            WorkplaceApiSecret = workplaceApiSecret;
            WorkplaceId = workplaceId;
            ImportPersonalCost = importPersonalCost;
            ExportSalesData = exportSalesData;
            // The list is stored as passed. The parameterless constructor leaves CostGroups null,
            // so readers must handle a missing list.
            CostGroups = costGroups;
        }

        public PersonalkollenSettings() { }

        public string CompanyApiSecret { get; set; }
        public string WorkplaceApiSecret { get; set; }
        public string WorkplaceId { get; set; }
        public bool ImportPersonalCost { get; set; }
        public bool ExportSalesData { get; set; }
        public List<PersonalkollenCostGroups> CostGroups { get; set; }
    }
}
