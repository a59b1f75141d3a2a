/*
 * Outlet-level settings holding a base64 PKCS#12 client certificate, its password and a flag for
 * selling gift cards. Its validators return true, so UpdateSettings does the checking. It merges
 * incoming values and proves the certificate opens with the password before it accepts the sale
 * flag.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;

namespace Weltetor.Wildcat.Shared.Models.Integrations.Settings;

public class Retain24Settings : ISettings
{
    public Retain24Settings(string? clientCertificate, string? clientCertificatePassword, bool sellRetain24GiftCards)
    {
        ClientCertificate = clientCertificate;
        ClientCertificatePassword = clientCertificatePassword;
        SellRetain24GiftCards = sellRetain24GiftCards;
    }

    public Retain24Settings()
    {
    }

    public string? ClientCertificate { get; set; }
    public string? ClientCertificatePassword { get; set; }
    public bool SellRetain24GiftCards { get; set; }

    public bool CheckIsOutletLevelIntegration()
    {
        return true;
    }

    public IntegrationTypes GetIntegrationType()
    {
        return IntegrationTypes.Retain24;
    }

    public Guid GetPermissionRequiredForUpdate()
    {
        return Constants.Permissions.ManageIntegrationId;
    }

    public bool RequiresAccountingCategory()
    {
        return false;
    }

    public bool RequiresLabourImportCategory()
    {
        return false;
    }

    public bool RequiresSalesExportCategory()
    {
        return false;
    }

    public bool ValidateNew()
    {
        return true;
    }

    public bool ValidateSettings()
    {
        return true;
    }

    public ISettings UpdateSettings(ISettings? settings)
    {
        if (settings is not Retain24Settings retain24Settings) return this;
        // Each of the two checks throws only when both the stored and the incoming value lack
        // text.
        if (ClientCertificate.IsNullEmptyOrWhiteSpace() && retain24Settings.ClientCertificate.IsNullEmptyOrWhiteSpace())
            throw new BadRequestException(IntegrationErrorCodes.IntegrationSettingInvalid, "Invalid ClientCertificate");
        if (ClientCertificatePassword.IsNullEmptyOrWhiteSpace() &&
            retain24Settings.ClientCertificatePassword.IsNullEmptyOrWhiteSpace())
            throw new BadRequestException(IntegrationErrorCodes.IntegrationSettingInvalid,
                "Invalid ClientCertificatePassword");

        // Null incoming values keep the stored ones. The merged pair is stored before the load
        // below, so a failed load leaves them replaced while SellRetain24GiftCards keeps its old
        // value.
        ClientCertificate = retain24Settings.ClientCertificate ?? ClientCertificate;
        ClientCertificatePassword = retain24Settings.ClientCertificatePassword ?? ClientCertificatePassword;

        try
        {
            // Loads the certificate only to test it and disposes it at once; EphemeralKeySet keeps
            // the private key from being persisted. Bad base64 throws FormatException, which the
            // general handler below catches.
            using var _ = X509CertificateLoader.LoadPkcs12(
                Convert.FromBase64String(ClientCertificate!),
                ClientCertificatePassword,
                X509KeyStorageFlags.EphemeralKeySet);
        }
        catch (System.Security.Cryptography.CryptographicException ex) when ((ex.HResult & 0xFFFF) == 86)
        {
            throw new BadRequestException(IntegrationErrorCodes.IntegrationSettingInvalid,
                "The certificate password is not correct.");
        }
        catch (Exception ex)
        {
            throw new BadRequestException(IntegrationErrorCodes.IntegrationSettingInvalid, ex.Message);
        }

        SellRetain24GiftCards = retain24Settings.SellRetain24GiftCards;
        return this;
    }

    public bool CheckIsConsideredEqual(ISettings? settings)
    {
        if (settings is not Retain24Settings) return false;
        return true;
    }
}
