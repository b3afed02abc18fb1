/*
 * An RDSValue that holds null and takes only a probability.
 */
namespace rds
{
    public class RDSNullValue : RDSValue<object>
    {
        public RDSNullValue(double probability)
            : base(null, probability, false, false, true)
        {
        }


    }
}
