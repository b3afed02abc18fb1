/// <summary>
/// Each constructor sets only one of ItemAsset or UnitAsset. The other stays null.
/// </summary>
public class RDSItem : rds.RDSObject
{
    public UnitAsset UnitAsset;
    public ItemAsset ItemAsset;
    public int Index;
    public string Name = string.Empty;

    public RDSItem(string name)
    {
        Name = name;
    }

    public RDSItem(int index, ItemAsset itemAsset)
    {
        Index = index;
        ItemAsset = itemAsset;
    }

    public RDSItem(int index, UnitAsset unitAsset)
    {
        Index = index;
        UnitAsset = unitAsset;
    }

    /// <summary>
    /// Empty for items built by index.
    /// </summary>
    public override string ToString()
    {
        return Name;
    }
}
