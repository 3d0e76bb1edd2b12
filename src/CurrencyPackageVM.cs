using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalbelio.Base;
using Jalbelio.Events;
using DRADAFEN;

/// <summary>
/// One pooled row of a shop's list: the package's quantity, price, image and tags. Its buy button
/// starts the purchase of the package.
/// </summary>
public class CurrencyPackageVM : MHBehaviour, IPoolRelease
{
	public Text quantityText;
	public Text priceText;
	public Image productImage;
	public GameObject separatorLine;
	public Button buyButton;
	/// <summary>One object per CurrencyPackage.TagType, in the enum's order; a package may have no tags.</summary>
	public GameObject[] tags = new GameObject[0];

	protected CurrencyPackage package;

	void Awake()
	{
		// Added once; a row taken from the pool again buys whatever package it shows by then.
		buyButton.onClick.AddListener(Buy);
	}

	public void AttachPackage(CurrencyPackage package)
	{
		this.package = package;
		quantityText.text = package.GetFirstProduct().GetQuantity().ToString();
		priceText.text = package.IsFree() ? Language.Get("FREE") : package.displayPrice;
	}

	public void SetProductImageSprite(Sprite sprite)
	{
		productImage.sprite = sprite;
	}

	public void HideSeparatorLine(bool hide)
	{
		separatorLine.SetActive(!hide);
	}

	public void EnableTagOnProduct(List<CurrencyPackage.TagType> packageTags)
	{
		for (int i = 0; i < tags.Length; i++)
		{
			tags[i].SetActive(packageTags != null && packageTags.Contains((CurrencyPackage.TagType)i));
		}
	}

	private void Buy()
	{
		EventBus.Instance.Publish(new IAPChannel.PurchaseStart(package));
	}

	public void ReleaseObject()
	{
		package = null;
		PoolManager.ReleaseObject(gameObject);
	}
}
