/*
 * List with Pop, which removes and returns the last element.
 */
using System.Collections.Generic;

	public class WMList<T> :  List<T>
	{
		
		public WMList() {}
		
		public T Pop()
		{
			T op = this[Count-1];
			RemoveAt(Count-1);
			return op;
		}
	}
