/// <summary>
/// Each constructor sets only one of ItemAssetId or UnitAssetId. The other stays null.
/// </summary>
public class RDSItem : rds.RDSObject
{
    public UnitAsset UnitAssetId;
    public ItemAsset ItemAssetId;
    public int Index;
    public string Name = string.Empty;

    public RDSItem(string name)
    {
        Name = name;
    }

    public RDSItem(int index, ItemAsset itemAssetId)
    {
        Index = index;
        ItemAssetId = itemAssetId;
    }

    public RDSItem(int index, UnitAsset unitAssetId)
    {
        Index = index;
        UnitAssetId = unitAssetId;
    }

    /// <summary>
    /// Empty for items built by index.
    /// </summary>
    public override string ToString()
    {
        return Name;
    }
}
