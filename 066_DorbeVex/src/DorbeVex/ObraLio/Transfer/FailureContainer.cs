/*
 * Maps packet size to failure count. Reading a size that is not yet stored inserts it and returns
 * 0, so callers can use ++ without first checking whether the key exists.
 */
using System.Collections.Generic;

namespace DorbeVex.ObraLio.Transfer
{
	internal sealed class FailureContainer
	{
		private readonly Dictionary<int, int>  _dictionary = new Dictionary<int, int>();

        public int this[int index]
        {
            get
            {
                int value;
                if (!_dictionary.TryGetValue(index, out value))
                {
                    _dictionary.Add(index, 0);
                    value = 0;
                }
                return value;
            }
            set 
            {
                _dictionary[index] = value;
            }
        }
	}
}
