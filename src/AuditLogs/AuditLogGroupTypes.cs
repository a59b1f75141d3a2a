namespace Weltetor.Wildcat.Shared.AuditLogs;

/// <summary>
/// Bit flags for audit log groups; All is zero, so it sets no bit.
/// </summary>
[Flags]
public enum AuditLogGroupTypes
{
    All = 0,

    ManagementHistory = 1 << 0,
    Check = 1 << 1,
    Voucher = 1 << 2,

    OutletClient = 1 << 3,
}
