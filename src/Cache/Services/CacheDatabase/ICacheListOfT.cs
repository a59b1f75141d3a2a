using Weltetor.Wildcat.Shared.Dtos;
using StackExchange.Redis;

namespace Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;

/// <summary>
/// A typed list of data objects kept in one Redis list. Enqueue and Push both add items, and
/// Dequeue and Pop take from the matching end, so one list can be used as a queue or as a stack.
/// The long results of the adding methods are counts the caller can check. Enumeration is
/// asynchronous, so walking a long list does not block a thread on each network call. Dequeue, Pop,
/// Get and Delete return null when nothing is found at that place, so callers have to check for
/// null rather than expect an exception.
/// </summary>
public interface ICacheList<T> : IAsyncEnumerable<T> where T : IDto
{
    /// <summary>
    /// Asynchronously adds the specified item to the end of the database's queue.
    /// </summary>
    /// <param name="item">The item to enqueue for asynchronous processing.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the enqueue operation.</param>
    Task<long> EnqueueAsync(T item, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Asynchronously removes and returns the item at the front of the Redis-backed queue.
    /// </summary>
    /// <remarks>If the queue is empty, the task result will be null.</remarks>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    Task<T?> DequeueAsync(CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Asynchronously pushes a simple item onto the database stack.
    /// </summary>
    /// <param name="item">The simple item to be pushed onto the stack.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    Task<long> PushAsync(T item, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Asynchronously retrieves and removes an item from the Redis-backed data store.
    /// </summary>
    /// <remarks>If the specified cancellation token is triggered before the operation completes, the returned
    /// task is canceled and no item is removed.</remarks>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    Task<T?> PopAsync(CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Asynchronously adds multiple entries to the underlying storage.
    /// </summary>
    /// <remarks>If the collection is empty, no entries are added, and the method returns without performing
    /// any operation.</remarks>
    /// <param name="item">An enumerable collection of entries to add. The collection must not be null and should contain at least one
    /// entry.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    Task<long> AddAsync(IEnumerable<T> item, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Asynchronously sets the value at the specified index to the provided DTO.
    /// </summary>
    /// <param name="dto">The data transfer object containing the value to set. Cannot be null.</param>
    /// <param name="index">The zero-based index of the value to set.</param>
    /// <param name="cancellationToken">
    /// A cancellation token that can be used to cancel the asynchronous operation.
    /// </param>
    Task<bool> SetAsync(T dto, int index, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Asynchronously retrieves the item of type T at the specified index from the underlying data source.
    /// </summary>
    /// <param name="index">The zero-based index of the item to retrieve. Must be within the bounds of the data source.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    Task<T?> GetAsync(int index, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Asynchronously deletes the element at the specified index and returns the deleted element.
    /// </summary>
    /// <param name="index">The zero-based index of the element to delete.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>A task that represents the asynchronous delete operation. The task result contains the deleted element, or <see langword="null"/> if the underlying operation does not return the removed value.</returns>
    Task<T?> DeleteAsync(int index, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Asynchronously clears all items from the underlying storage.
    /// </summary>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>A task that represents the asynchronous clear operation.</returns>
    Task ClearAsync(CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Asynchronously retrieves the total number of elements contained in the underlying storage.
    /// </summary>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the total number of
    /// elements currently stored.</returns>
    Task<long> GetLengthAsync(CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Asynchronously retrieves all items of type <typeparamref name="T"/> as a read-only list.
    /// </summary>
    /// <remarks>The returned list is a snapshot of the items at the time of invocation. Subsequent changes to
    /// the underlying data source are not reflected in the returned collection.</remarks>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>A read-only list containing all items of type <typeparamref name="T"/>. The list is empty if no items are
    /// available.</returns>
    Task<IReadOnlyList<T>> GetAllAsync(CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Asynchronously trims the specified number of elements from the end of the sequence or collection.
    /// </summary>
    /// <param name="length">The number of elements to remove from the end.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    Task TrimEndAsync(long length, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Asynchronously trims the specified number of elements from the start of the list.
    /// </summary>
    /// <param name="length">The number of elements to remove from the beginning of the list. Must be non-negative.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    Task TrimStartAsync(long length, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Asynchronously retrieves a range of items from the collection, starting at the specified index and ending before
    /// the specified index.
    /// </summary>
    /// <param name="start">The zero-based index at which to begin retrieving items. Must be non-negative.</param>
    /// <param name="end">The zero-based index at which to stop retrieving items (exclusive). Must be greater than or equal to
    /// <paramref name="start"/>.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    Task<IReadOnlyList<T>> GetSpanAsync(long start, long end, CancellationToken cancellationToken = default);
}
