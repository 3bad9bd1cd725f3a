// Stand-in for Velrilix.Library.Analog.Events.Base.BaseEvent (the maker's Analog analytics library, not available
// here): an analytics event as a plain record: its category and name and the data added to it. Nothing is sent.
using System.Collections.Generic;

namespace Velrilix.Library.Analog.Events.Base
{
	public abstract class BaseEvent
	{
		public readonly string Category;
		public readonly string Name;
		public readonly Dictionary<string, object> Data = new Dictionary<string, object>();

		// Whether the event happened while the game had no server time (off-line).
		public bool offline;

		protected BaseEvent(string category, string name)
		{
			Category = category;
			Name = name;
		}

		public void AddEventData(string key, object value)
		{
			Data[key] = value;
		}

		public void SetSource(string source)
		{
			AddEventData("source", source);
		}
	}
}
