namespace GarreDor.Common
{
    /// <summary>
    /// A procedure parameter (name, value), or an audit entry (name, new value, old value).
    /// </summary>
    public class KeyValuePair
    {
        public KeyValuePair(string name, object value)
            : this(name, value, null)
        {
        }

        public KeyValuePair(string name, object value, object basedOn)
        {
            this.Name = name;
            this.Value = value;
            this.BasedOn = basedOn;
        }

        public string Name { get; set; }

        public object Value { get; set; }

        public object BasedOn { get; set; }
    }
}
