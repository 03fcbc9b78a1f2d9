/// <summary>
/// Item rarities; COUNT equals three, the number of real rarities.
/// </summary>
public enum Rarity { COMMON, UNCOMMON, RARE, COUNT }
