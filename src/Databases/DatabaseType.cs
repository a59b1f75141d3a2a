/*
 * A [Flags] enum whose bits combine; for example, Redis | MongoDB is 3, and None (0) means no
 * database.
 */
namespace Weltetor.Wildcat.Shared.Databases;

[Flags]
public enum DatabaseType
{
  None = 0,
  Redis = 1,
  MongoDB = 2
}
