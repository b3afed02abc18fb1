using System;

namespace rds
{
    public class RDSObject : IRDSObject
    {
        public RDSObject()
            : this(0, false, false, true)
        {
        }

        public RDSObject(double probability, bool unique, bool always, bool enabled)
        {
            rdsProbability = probability;
            rdsUnique = unique;
            rdsAlways = always;
            rdsEnabled = enabled;
        }

        public double rdsProbability { get; set; }
        public bool rdsUnique { get; set; }
        public bool rdsAlways { get; set; }
        public bool rdsEnabled { get; set; }

        /// <summary>
        /// Called on every entry of the table before each draw.
        /// </summary>
        public virtual void OnRDSPreResultEvaluation(EventArgs e)
        {
        }

        /// <summary>
        /// Called on the entry a draw picked.
        /// </summary>
        public virtual void OnRDSHit(EventArgs e)
        {
        }
    }
}
