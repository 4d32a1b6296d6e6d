using System.Collections.Generic;
using System.ComponentModel;

namespace CyveDex
{
	public delegate object ObjectSearchEventHandler(string name);

	public interface IConnectable
	{
		event PropertyChangedEventHandler PropertyChanged;
		event ObjectSearchEventHandler ObjectSearch;
		void Connect();
		void Disconnect();
	}

	public class ObjectCollection : Dictionary<string, object>
	{
		public object GetObject(string name)
		{
			object obj;
			// TryGetValue leaves obj null for an unknown name, so lookups never throw for a
			// missing entry.
			TryGetValue(name, out obj);
			return obj;
		}
	}

	public class Configuration
	{
		private ObjectCollection children = new ObjectCollection();

		public ObjectCollection Children
		{
			get
			{
				return children;
			}
		}

		public void Connect()
		{
			foreach(object child in children.Values)
			{
				IConnectable c = child as IConnectable;
				if(c != null)
				{
					// The handler is added on each call, so calling Connect twice subscribes it
					// twice.
					c.ObjectSearch += new ObjectSearchEventHandler(children.GetObject);
					c.Connect();
				}
			}
		}
	}
}
