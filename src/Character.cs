/// <summary>
/// The hero of a player slot.
/// </summary>
public class Character
{
    // Index into the character screen's races.
    public int race;
    public string nickname;
}
