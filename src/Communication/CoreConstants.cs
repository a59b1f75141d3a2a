/*
 * Names the gRPC services by area, with one string constant per service version, so callers and
 * servers resolve a contract by the same name. The outer classes only group the names as
 * Grpc.Services.<Area>.<Name>_v1.
 */
namespace Weltetor.Wildcat.Shared.Communication
{
    /// <summary>
    /// gRPC service names the contracts are published under. The values follow the pattern the Card and
    /// Archive contracts name theirs in: Weltetor.Wildcat.Communication.&lt;Area&gt;.V1.&lt;Folder&gt;.I&lt;Name&gt;Service.
    /// </summary>
    public static class CoreConstants
    {
        public static class Grpc
        {
            public static class Services
            {
                /// <summary>
                /// These are const, so each caller gets the value copied in at compile time; after
                /// changing one, rebuild every assembly that uses it.
                /// </summary>
                public static class Accounts { public const string Account_v1 = "Weltetor.Wildcat.Communication.Core.V1.Accounts.IAccountService"; }
                public static class AdyenIntegrations { public const string AdyenIntegration_v1 = "Weltetor.Wildcat.Communication.Core.V1.AdyenIntegrations.IAdyenIntegrationService"; }
                /// <summary>
                /// Clients resolves to the outlet client service under the Outlets folder, not to a
                /// Clients folder.
                /// </summary>
                public static class Clients { public const string Client_v1 = "Weltetor.Wildcat.Communication.Core.V1.Outlets.Clients.IOutletClientService"; }
                /// <summary>
                /// Companies, Customers and Users live in the User area, not in Core.
                /// </summary>
                public static class Companies { public const string Company_v1 = "Weltetor.Wildcat.Communication.User.V1.Companies.ICompanyService"; }
                public static class Customers { public const string Customer_v1 = "Weltetor.Wildcat.Communication.User.V1.Customers.ICustomerService"; }
                public static class Images { public const string Image_v1 = "Weltetor.Wildcat.Communication.Core.V1.Images.IImageService"; }
                /// <summary>
                /// Integrations, Licenses, Notification and the print service each use an area of
                /// their own.
                /// </summary>
                public static class Integrations { public const string Integration_v1 = "Weltetor.Wildcat.Communication.Integration.V1.Integrations.IIntegrationService"; }
                public static class Licenses { public const string License_v1 = "Weltetor.Wildcat.Communication.License.V1.Licenses.ILicenseService"; }
                /// <summary>
                /// The Notification constant names the SMS service.
                /// </summary>
                public static class Notification { public const string Notification_v1 = "Weltetor.Wildcat.Communication.Notification.V1.Sms.ISmsService"; }
                public static class Orders { public const string Order_v1 = "Weltetor.Wildcat.Communication.Core.V1.Sales.Orders.IOrderService"; }
                /// <summary>
                /// Unlike its neighbours, this constant's name is plural: Outlets_v1.
                /// </summary>
                public static class Outlets { public const string Outlets_v1 = "Weltetor.Wildcat.Communication.Core.V1.Outlets.IOutletService"; }
                public static class Starcloud { public const string Starcloud_v1 = "Weltetor.Wildcat.Communication.StarCloud.V1.StarCloudPrints.IStarCloudPrintService"; }
                public static class Tenants { public const string Tenant_v1 = "Weltetor.Wildcat.Communication.Core.V1.Tenants.ITenantService"; }
                public static class Users { public const string User_v1 = "Weltetor.Wildcat.Communication.User.V1.TenantUsers.ITenantUserService"; }
            }
        }
    }
}
