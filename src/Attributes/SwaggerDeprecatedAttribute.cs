namespace Weltetor.Wildcat.Shared.Attributes;

/// <summary>
/// Marks an API endpoint as deprecated in Swagger/OpenAPI documentation.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class SwaggerDeprecatedAttribute : Attribute
{
    public string Description { get; }

    /// <summary>
    /// The description is stored as given, and null is not rejected.
    /// </summary>
    public SwaggerDeprecatedAttribute(string description)
    {
        Description = description;
    }
}
