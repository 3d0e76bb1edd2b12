/*
 * Shop modal for the standard shop list. InitShopModel builds the ShopModel from the shop type and
 * the user's paying status, and once the show animation is done the model is handed to the
 * IShopListVM found among the children.
 */
using AlraVex;
using UnityEngine;
using UnityEngine.UI;
using DRADAFEN;
using Jalbelio.Currencies;
using DG.Tweening;
using Jalbelio.Base;
using Jalbelio.Events;

public class DefaultShop : ShopModal
{
	IShopListVM viewModel;

	void InitShop()
	{
		UserManager userManager = null;
		// model is set only if the user manager arrives here and is non-null; otherwise
		// AfterModalShowIsDone throws.
		EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<UserManager>>(this, delegate(StickyChannel.ProviderRequestAsync<UserManager> ev) {
			userManager = ev.instance;
			if (userManager != null)
				model = new ShopModel(shopType, OfferType.none, userManager.UserPayingStatus);
		});
	}

	public override void AtModalAttach(ModalChannel.AtModalAttach e)
	{
		base.AtModalAttach(e);
	}

	protected override void InitShopModel()
	{
		base.InitShopModel();
		InitShop();
	}

	protected override void AfterModalShowIsDone()
	{
		base.AfterModalShowIsDone();

		viewModel = gameObject.GetComponentInChildren<IShopListVM>();
		if (viewModel == null)
			throw new UnityException("Cannot find IShopListVM in " + gameObject.name);

		if (model == null)
			throw new UnityException("Default shop shown without shop model! Did you forget to override InitShopModel ?");

		viewModel.AttachModel(model);
	}
}
