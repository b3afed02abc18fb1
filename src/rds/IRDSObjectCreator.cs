namespace rds
{
    /// <summary>
    /// A table entry that hands out a new instance of itself when it is drawn.
    /// </summary>
    public interface IRDSObjectCreator : IRDSObject
    {
        IRDSObject rdsCreateInstance();
    }
}
