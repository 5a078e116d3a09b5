/// <summary>
/// Burger parts in PutFixinsOn. Each value is the slot the part sits in (left to right), which is
/// what the player grabs and what the build order is compared with.
/// </summary>
public enum INGREDIENTS
{
	MEAT,
	MUSTARD,
	BUN,
	CHEESE,
	LETTUCE
}
