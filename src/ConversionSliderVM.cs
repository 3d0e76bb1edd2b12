using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.Currencies;
using Jalbelio.Framework.Modules;

/// <summary>
/// Converts diamonds into magic at the converter module's rate: the slider picks the diamonds,
/// from the module's minimum up to the balance, and the convert button spends them; the magic
/// flies in from the button as a conversion.
/// </summary>
public class ConversionSliderVM : MHBehaviour
{
	public Slider slider;
	public Text diamondsText;
	public Text magicText;
	public Button convertButton;

	private float rate;

	private void Start()
	{
		base.Start();
		CurrencyConverterMHModule module = GetMHModule<CurrencyConverterMHModule>();
		rate = module.conversion_rate.AsFloat;
		int diamonds = 0;
		EventBus.Instance.Publish(new CurrenciesChannel.GetAvailableCurrency<Currency.Diamonds>(q => diamonds = q));

		slider.wholeNumbers = true;
		slider.minValue = module.conversion_min_value.AsInt;
		slider.maxValue = Mathf.Max(diamonds, slider.minValue);
		slider.value = slider.minValue;
		slider.onValueChanged.AddListener(v => ShowAmounts());
		ShowAmounts();

		convertButton.interactable = diamonds >= slider.minValue;
		convertButton.onClick.AddListener(Convert);
		// The button pulses until the conversion or StopAnimations.
		convertButton.transform.DOScale(1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetTarget(this);
	}

	private int MagicForDiamonds()
	{
		return Mathf.FloorToInt(slider.value * rate);
	}

	private void ShowAmounts()
	{
		diamondsText.text = slider.value.ToString();
		magicText.text = MagicForDiamonds().ToString();
	}

	private void Convert()
	{
		if (!convertButton.interactable)
			return;
		convertButton.interactable = false;
		StopAnimations();
		EventBus.Instance.Publish(new ShopChannel.CurrencyPackReceived<Currency.Magic>(convertButton.transform.position, false, true));
		EventBus.Instance.Publish(new CurrenciesChannel.UpdateCurrencyQuantity<Currency.Diamonds>(-(int)slider.value, CurrencyUpdateSource.Shop));
		EventBus.Instance.Publish(new CurrenciesChannel.UpdateCurrencyQuantity<Currency.Magic>(MagicForDiamonds(), CurrencyUpdateSource.Shop));
	}

	public void StopAnimations()
	{
		DOTween.Kill(this);
	}

	void OnDestroy()
	{
		StopAnimations();
	}
}
