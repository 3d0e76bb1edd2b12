using UnityEngine;
using UnityEngine.EventSystems;
using Jalbelio.Base;
using Jalbelio.Events;

/// <summary>
/// The shop's info button: a tap shows or hides its help bubble, and opening it is announced for
/// the shop it belongs to.
/// </summary>
public class InfoBubbleClickHandler : MHBehaviour, IPointerClickHandler
{
	public GameObject bubble;

	private ShopModel shop;

	public void SetParentShop(ShopModel shop)
	{
		this.shop = shop;
	}

	public void OnPointerClick(PointerEventData e)
	{
		bubble.SetActive(!bubble.activeSelf);
		if (bubble.activeSelf)
		{
			EventBus.Instance.Publish(new ShopChannel.ShopHelpBubbleOpened(shop));
		}
	}
}
