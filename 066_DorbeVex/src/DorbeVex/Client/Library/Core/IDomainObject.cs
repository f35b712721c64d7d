/*
 * Exposes a read-only integer Id on implementing objects.
 */
namespace DorbeVex.Client.Library.Core
{
    public interface IDomainObject
    {
        int Id { get; }
    }
}
