/*
 * Generic contract for saving a reference-type item together with a login.
 */
namespace DorbeVex.Library.Repositories
{
    public interface IRepository<T> where T : class
    {
        void Save(T item, string login);
    }
}
