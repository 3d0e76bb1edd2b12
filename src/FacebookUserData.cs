/// <summary>
/// What Facebook tells about the logged-in player.
/// </summary>
public class FacebookUserData
{
	// The player's id across the maker's apps; the player document is found by it.
	public string TokenForBusiness;
}
