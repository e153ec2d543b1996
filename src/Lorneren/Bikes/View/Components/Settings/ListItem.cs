namespace Lorneren.Bikes.View.Components.Settings
{
	/// <summary>
	/// A row of a ScrollList: the text it shows.
	/// </summary>
	public class ListItem
	{
		public string Label { get; set; }
	}

	/// <summary>
	/// A row that carries a value, e.g. a market locale.
	/// </summary>
	public class ListItem<T> : ListItem
	{
		public T Data { get; set; }
	}
}
