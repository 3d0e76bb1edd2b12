// Stand-in for the PlayerPrefsPlus plug-in: the game derives PPP from it and calls none of its members.
public class PlayerPrefsPlus
{
}
