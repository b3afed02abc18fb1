using System;

namespace rds
{
    public class RDSObject : IRDSObject
    {
        public double rdsProbability { get; set; }
        public bool rdsUnique { get; set; }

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
