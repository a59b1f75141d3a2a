/*
 * Holds a vendor, a secret key with an integer revision and a beta-mapping switch. It can be built
 * from all four values or empty and filled through the setters.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings;

public class CaspecoSettings
{
    public CaspecoSettings(string vendor, string secretKey, int secretRev, bool useBetaMapping)
    {
        Vendor = vendor;
        SecretKey = secretKey;
        SecretRev = secretRev;
        UseBetaMapping = useBetaMapping;
    }

    public CaspecoSettings()
    {
    }

    public string Vendor { get; set; }
    public string SecretKey { get; set; }
    public int SecretRev { get; set; }
    public bool UseBetaMapping { get; set; }
}
