/*
 * Generic load and save contract; the id is a plain object, so its type is not checked at compile
 * time.
 */
namespace DorbeVex.Client.Library.Repositories.Infrastructure
{
	public interface IRepository<T>
	{
		T Load(object id);

		void Save(T obj);
	}
}
