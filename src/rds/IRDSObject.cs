using System;

namespace rds
{
    /// <summary>
    /// An entry of an RDSTable.
    /// </summary>
    public interface IRDSObject
    {
        double rdsProbability { get; set; }
        bool rdsUnique { get; set; }

        void OnRDSPreResultEvaluation(EventArgs e);
        void OnRDSHit(EventArgs e);
    }
}
