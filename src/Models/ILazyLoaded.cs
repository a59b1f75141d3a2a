/*
 * Value fetched on demand through a caller-supplied service scope; the result may be null.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;

namespace Weltetor.Wildcat.Shared.Models;

public interface ILazyLoaded<T>
{
    Task<T?> GetAsync(IServiceScope serviceScope, CancellationToken cancellationToken);
}
