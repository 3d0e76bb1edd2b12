/*
 * Two states for the magic power-up: it is enabled or disabled.
 */
namespace MagicPowerUp
{
	public enum MagicState { Enabled, Disabled }
}
