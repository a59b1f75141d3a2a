/*
 * Holds a course's identifier, code, name, position and course group identifier.
 */
namespace Weltetor.Wildcat.Shared.MongoDb.Models.PurchaseProducts;

public record PurchaseProductCourse(Guid Id, string Code, string Name, int Position, Guid CourseGroupId);
