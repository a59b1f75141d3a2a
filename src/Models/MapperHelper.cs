/*
 * Applies incoming values to existing entities. Deleted and disabled dates become state-changing
 * calls, and a child collection is brought in line with a DTO list by Id.
 */
namespace Weltetor.Wildcat.Shared.Models;

public class MapperHelper
{
    /// <summary>
    /// Only whether newDeleted is null decides the call. A different non-null date still leads to
    /// Delete, and the date itself is never passed on.
    /// </summary>
    public void UpdateDeleted(IDeletable deletable, DateTime? newDeleted)
    {
        var deleted = deletable.Deleted;
        if (deleted != newDeleted)
        {
            if (newDeleted == null)
            {
                deletable.UnDelete();
            }
            else
            {
                deletable.Delete();
            }
        }
    }
    
    public void UpdateDisabled(IDisableable disableable, DateTime? newDisabled)
    {
        var disabled = disableable.Disabled;
        if (disabled != newDisabled)
        {
            if (newDisabled == null)
            {
                disableable.Enable();
            }
            else
            {
                disableable.Disable();
            }
        }
    }

    public void UpdateList<TEntity>(ICollection<TEntity> entityList, IReadOnlyCollection<IEntityDto> dtoList, Func<IEntityDto, TEntity> creation)
        where TEntity : IUpdateable
    {
        // The ToList snapshot lets items be removed from entityList without touching the sequence
        // being enumerated. Entities whose Id matches no DTO are dropped first, then each DTO
        // either updates its match or is created.
        foreach (var item in entityList.Where(i => !dtoList.Any(j => j.Id == i.Id)).ToList())
        {
            entityList.Remove(item);
        }

        foreach (var dto in dtoList)
        {
            var entity = entityList.FirstOrDefault(i => i.Id == dto.Id);
            if (entity == null)
            {
                entityList.Add(creation(dto));
            }
            else
            {
                entity.Update(dto);
            }
        }
    }
}
