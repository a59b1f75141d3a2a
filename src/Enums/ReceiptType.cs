/*
 * Values start at 1, so the default value 0 is none of these members.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
  public enum ReceiptType
  {
    Normal = 1, // <- Initial Value
    Copy = 2,
    PreviewPrint = 3
  }
}
