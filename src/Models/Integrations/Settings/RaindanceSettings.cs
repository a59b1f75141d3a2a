/*
 * Holds a key, row and mark values, SFTP connection details and a file format version. ValidateNew
 * checks the row and mark fields against the rules of the declared version. UpdateSettings merges
 * an incoming copy but keeps the stored password when none is sent. Equality rests on RaindanceKey
 * alone, and an accounting category is always required.
 */
using System;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;

namespace Weltetor.Wildcat.Shared.Models.Integrations.Settings;

public class RaindanceSettings : ISettings
{
    public RaindanceSettings(string? raindanceKey,
        string? entryRow, string? fileMark, string? bookkeepingRow,
        string? sftpUsername, string? sftpPassword, string? sftpHost, int sftpPort, string? sftpFilePath,
        Version fileVersion, string? verificationType, string? koddel9)
    {
        RaindanceKey = raindanceKey;

        EntryRow = entryRow;
        FileMark = fileMark;
        BookkeepingRow = bookkeepingRow;

        SftpUsername = sftpUsername;
        SftpPassword = sftpPassword;
        SftpHost = sftpHost;
        SftpFilePath = sftpFilePath;
        SftpPort = sftpPort;

        FileVersion = fileVersion;

        VerificationType = verificationType;
        Koddel9 = koddel9;
    }

    public RaindanceSettings()
    {
    }

    public string? RaindanceKey { get; set; }
    public string? EntryRow { get; set; }
    public string? FileMark { get; set; }
    public string? BookkeepingRow { get; set; }
    public string? SftpUsername { get; set; }
    public string? SftpPassword { get; set; }
    public string? SftpHost { get; set; }
    public int SftpPort { get; set; }
    public string? SftpFilePath { get; set; }
    /// <summary>
    /// Initialized to null despite being non-nullable; ValidateNew reads it without a null check,
    /// so it must be set first.
    /// </summary>
    public Version FileVersion { get; set; } = null!;
    public string? VerificationType { get; set; }
    public string? Koddel9 { get; set; }

    public bool CheckIsConsideredEqual(ISettings? settings)
    {
        if (settings is not RaindanceSettings other) return false;
        // Plain string equality, so two instances with null keys count as equal.
        return RaindanceKey == other.RaindanceKey;
    }

    public bool CheckIsOutletLevelIntegration()
    {
        return true;
    }

    public IntegrationTypes GetIntegrationType()
    {
        return IntegrationTypes.Raindance;
    }

    public Guid GetPermissionRequiredForUpdate()
    {
        return Constants.Permissions.ManageIntegrationId;
    }

    public bool RequiresAccountingCategory()
    {
        return true;
    }

    public bool RequiresLabourImportCategory()
    {
        return false;
    }

    public bool RequiresSalesExportCategory()
    {
        return false;
    }

    public bool RequiresPMSCategory()
    {
        return false;
    }

    public ISettings UpdateSettings(ISettings? settings)
    {
        if (settings is not RaindanceSettings raindance) return this;
        // Throws only when neither side has a password with text.
        if (SftpPassword.IsNullEmptyOrWhiteSpace() && raindance.SftpPassword.IsNullEmptyOrWhiteSpace())
            throw new BadRequestException(IntegrationErrorCodes.IntegrationSettingInvalid, "Invalid SftpPassword");

        // Only a null password keeps the stored one, and every field below is overwritten, nulls
        // included. Example: stored "p1" with incoming null stays "p1", while incoming " "
        // replaces it.
        SftpPassword = raindance.SftpPassword ?? SftpPassword;

        RaindanceKey = raindance.RaindanceKey;

        EntryRow = raindance.EntryRow;
        BookkeepingRow = raindance.BookkeepingRow;
        FileMark = raindance.FileMark;

        SftpUsername = raindance.SftpUsername;
        SftpHost = raindance.SftpHost;
        SftpPort = raindance.SftpPort;
        SftpFilePath = raindance.SftpFilePath;

        FileVersion = raindance.FileVersion;

        VerificationType = raindance.VerificationType;
        Koddel9 = raindance.Koddel9;
        return this;
    }

    public bool ValidateNew()
    {
        // Only versions 1.0 and 2.0 can pass; for example, 1.1 or 3.0 return false before any
        // field is checked.
        return FileVersion.Major switch
        {
            1 => FileVersion.Minor == 0 && ValidateV1_0(),
            2 => FileVersion.Minor == 0 && ValidateV2_0(),
            _ => false
        };
    }

    public bool ValidateSettings()
    {
        return true;
    }

    private bool ValidateV1_0()
    {
        // Version 1.0 needs EntryRow and BookkeepingRow of exactly one character and a FileMark of
        // 1 to 30 characters, with Koddel9 and VerificationType left empty.
        if (string.IsNullOrEmpty(EntryRow) || EntryRow.Length != 1) return false;
        if (string.IsNullOrEmpty(FileMark) || FileMark.Length > 30) return false;
        if (string.IsNullOrEmpty(BookkeepingRow) || BookkeepingRow.Length != 1) return false;
        if (!string.IsNullOrEmpty(Koddel9)) return false;
        if (!string.IsNullOrEmpty(VerificationType)) return false;
        return true;
    }

    private bool ValidateV2_0()
    {
        // Version 2.0 allows one or two characters for both rows and keeps the FileMark limit.
        // VerificationType may be up to six characters, and Koddel9 is not checked. Example:
        // EntryRow "AB" fails 1.0 but passes 2.0.
        if (string.IsNullOrEmpty(EntryRow) || EntryRow.Length > 2) return false;
        if (string.IsNullOrEmpty(FileMark) || FileMark.Length > 30) return false;
        if (string.IsNullOrEmpty(BookkeepingRow) || BookkeepingRow.Length > 2) return false;
        if (!string.IsNullOrEmpty(VerificationType) && VerificationType.Length > 6) return false;
        return true;
    }
}
