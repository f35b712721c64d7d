/*
 * Provides a typed, keyed collection of configuration elements whose keys come from each element's
 * Key property. Adding or replacing and removing both lock the security section's shared latch and
 * save that section after each change, while lookups read without the lock.
 */
#region

using System.Configuration;
using System.Linq;
using Jalderia.Base.Tracing;
using Jalderia.Common.Security;

#endregion

namespace Jalderia.Common.Security
{
	public class JalderiaConfigCollection<T> : ConfigurationElementCollection where T : JalderiaConfigurationElement, new()
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new T();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((JalderiaConfigurationElement) element).Key;
		}

		public T this[int idx]
		{
			get { return BaseGet(idx) as T; }
		}

		/// <summary>
		/// Compares against every current key with object equality, one by one.
		/// </summary>
		public bool ContainsKey(object key)
		{
			return BaseGetAllKeys().Contains(key);
		}

		public T Get(object key)
		{
			return BaseGet(key) as T;
		}

		public void AddOrUpdate(T element)
		{
			var config = JalderiaSecurityConfigSection.Instance;
			lock (config.GlobalLatch)
			{
				var key = GetElementKey(element);
				// Removing the existing entry first turns a duplicate key into a replacement
				// rather than a failed add.
				if (ContainsKey(key))
				{
					BaseRemove(key);
				}
				BaseAdd(element);
				config.Save();
			}
		}

		public bool Remove(T element)
		{
			return Remove(GetElementKey(element));
		}

		public bool Remove(object key)
		{
			// Checks once without the lock to skip locking on a miss, then again under the lock
			// before removing. Returns true whenever the first check found the key, even if
			// another caller removed it in between.
			if (ContainsKey(key))
			{
				var config = JalderiaSecurityConfigSection.Instance;
				lock (config.GlobalLatch)
				{
					if (ContainsKey(key))
					{
						BaseRemove(key);
						config.Save();
					}
				}

				return true;
			}
			return false;
		}
	}
}
