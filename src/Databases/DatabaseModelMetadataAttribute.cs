/*
 * Declares an attribute with lower-case, prefix and field-alias settings, allowed once per class,
 * struct, interface or property, and inherited.
 */
using System;

namespace Weltetor.Wildcat.Shared.Databases;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Interface, Inherited = true, AllowMultiple = false)]
public class DatabaseModelMetadataAttribute : Attribute
{
    public bool LowerCase { get; set; } 
    
    public string Prefix { get; set; }
    
    public string FieldAlias  { get; set; } 
}
