/*
 * Metadata object that reports its own type name as a string.
 */
namespace Weltetor.Wildcat.Shared.Models;

public interface IMetadata
{
	string GetMetadataType();
}
