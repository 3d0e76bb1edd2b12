namespace Jalbelio.Events
{
	/// <summary>
	/// Events on an object's own bus, such as a player's property changes.
	/// </summary>
	public class PrivateChannel : GameEvent
	{
		public class PropertyUpdate<T> : PrivateChannel
		{
			public string name;
			public T newValue;

			public PropertyUpdate(string name, T newValue)
			{
				this.name = name;
				this.newValue = newValue;
			}
		}
	}
}
