namespace GarreDor.Common
{
    /// <summary>
    /// One entry of a report link: the link itself under the key "Link", or a parameter value
    /// under its parameter name.
    /// </summary>
    public class KeyValues
    {
        public KeyValues(object value, string key)
        {
            this.Value = value;
            this.Key = key;
        }

        public object Value { get; set; }

        public string Key { get; set; }
    }
}
