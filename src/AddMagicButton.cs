using UnityEngine.EventSystems;
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.Navigation;
using AlraVex;

/// <summary>
/// The "+" beside the magic button: a tap opens the magic shop over the game.
/// </summary>
public class AddMagicButton : MHBehaviour, IPointerClickHandler
{
	public SolitaireBoardModel boardModel;

	public void OnPointerClick(PointerEventData e)
	{
		if (boardModel != null)
		{
			EventBus.Instance.Publish(new NavigationChannel.Open(new MHNavigationChannel.MagicShopMetaScreen()));
		}
	}
}
