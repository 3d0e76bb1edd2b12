/*
 * Names the offer types; none is the only one defined here.
 */
namespace DRADAFEN
{
	public enum OfferType
	{
		none
	}
}
