/*
 * Holds fixed GUIDs that identify integration errors, as static readonly fields of a class marked
 * with the ErrorCode attribute.
 */
using Weltetor.Wildcat.Shared.Attributes;

namespace Weltetor.Wildcat.Shared.Models.Integrations;

[ErrorCode]
public static class IntegrationErrorCodes
{
    public static readonly Guid IntegrationSettingInvalid = new("a87b3aba-2030-4f96-b904-7f5110d003ff");
    public static readonly Guid IntegrationFromDateNotAllowed = new("764efde0-7313-429e-9e00-f50626be4d42");
}
