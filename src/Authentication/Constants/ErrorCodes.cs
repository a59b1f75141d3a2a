/*
 * Fixed GUID error codes that the Firebase authentication service attaches to a
 * BadRequestException when Firebase rejects an email address or a password.
 */
using System;
using Weltetor.Wildcat.Shared.Attributes;

namespace Weltetor.Wildcat.Shared.Authentication.Constants;

[ErrorCode]
public class ErrorCodes
{
#region FIREBASE

    public static readonly Guid FirebaseUserInvalidEmail = new Guid("0811066e-723d-47cf-a598-4333f0344ca6");
    public static readonly Guid FirebaseUserPasswordDoesNotMeetRequirements = new Guid("09676c69-d22f-472b-9512-89bfe0fd8b25");

#endregion
}
