namespace Lorneren.Bikes.View.Components.Configure
{
    /// <summary>
    /// Plain data carried between the model and the configure views; ID is what add/remove
    /// callbacks pass back.
    /// </summary>
    public class ConfigureItem
    {
        // Common properties
        public string ID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Price { get; set; }

        // Option item only properties
        public bool IsOption { get; set; }

        // Menu only properties
        public int ChildCount { get; set; }

        public ConfigureItem() { }
    }
}
