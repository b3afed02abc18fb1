/// <summary>
/// Multiplies rdsProbability by increment on each pre-result evaluation, first storing the starting
/// value, and restores that value on a hit; e.g. 0.1 with increment 2 becomes 0.2, then 0.4.
/// </summary>
public class DRDSItem : RDSItem
{
    double originalProbability;
	double increment = 1.0;

    public DRDSItem(string name, double increment = 1) : base(name)
    {
		this.increment = increment;
	}

    public override void OnRDSPreResultEvaluation(System.EventArgs e)
    {
        if (originalProbability <= 0)
            originalProbability = rdsProbability;

        rdsProbability *= increment;
    }

    public override void OnRDSHit(System.EventArgs e)
    {
        this.rdsProbability = originalProbability;
    }
}
