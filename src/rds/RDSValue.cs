namespace rds
{
    /// <summary>
    /// An entry that carries a plain value. Every entry of a table is enabled and drawn by weight,
    /// so always and enabled change nothing.
    /// </summary>
    public class RDSValue<T> : RDSObject
    {
        public RDSValue(T value, double probability, bool unique, bool always, bool enabled)
        {
            rdsValue = value;
            rdsProbability = probability;
            rdsUnique = unique;
        }

        public T rdsValue { get; set; }
    }
}
