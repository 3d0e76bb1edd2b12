/*
 * Shows a currency balance in the amount text and animates increases by counting the number up
 * over one second while launching pooled icons that fly toward the parent of parentForIcon. Start
 * asks the subclass for the starting balance through AttachListenersAndGetAmount, fills the text,
 * builds the icon pool and subscribes to purchase start and end. While a purchase is in progress,
 * purchaseInprogress is set; the end of a purchase calls the subclass's UpdateTheCurrencyUI to
 * re-sync the display. When the count-up finishes, AnimationForIconsFinished is called by name
 * after a 1.5 second delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Jalbelio.Events;
using DRADAFEN;
using CrossPromo;

namespace AlraVex
{
	public class BaseCurrencyBalanceVM : Jalbelio.Base.MHBehaviour
	{
		/// <summary>
		/// Number of hidden icon copies made at Start; when every one is active, a launch request
		/// in that moment starts no icon.
		/// </summary>
		public int iconPoolSize = 10;
		public int animationIconStep = 5;
		/// <summary>
		/// Left and right bounds of the random local x at which each flying icon starts in
		/// ResetAnimationsForGO.
		/// </summary>
		public float maxLeftOffsetFromCenter = -150f;
		public float maxRightOffsetFromCenter = 90f;
		/// <summary>
		/// Half-width of the square around startPosition inside which parentForIcon is placed
		/// before each count-up.
		/// </summary>
		public float maxRandomIconsOffset = 50f;

		public GameObject iconAnimated;
		public GameObject parentForIcon;
		public GameObject icon;
		public GameObject descriptionText;

		protected int currentAmount;
		protected List<GameObject> iconsGO;
		protected bool isFromDailyFree;
		protected bool isFromConversion;
		protected Vector3 startPosition;

		public Text amount;
		public bool fakePurchaseTest;
		protected bool purchaseInprogress;

		/// <summary>
		/// start is called before the first frame update
		/// </summary>
		private void Start()
		{
			base.Start();
			// Subclasses set currentAmount here, so this must run before the text is filled from
			// it below.
			AttachListenersAndGetAmount();

			// set initial amount
			amount.text = currentAmount.ToString();

			// create animated icon objects
			CreateAnimatedIcons();

			// Add listeners
			EventBus.Instance.AddListener<IAPChannel.PurchaseStart>(this, AtPurchaseStart);
			EventBus.Instance.AddListener<IAPChannel.PurchaseEnd>(this, AtPurchaseEnd);
		}

		protected virtual void AttachListenersAndGetAmount()
		{
		}

		protected virtual void AnimationForIconsFinished()
		{
		}

		protected void CreateAnimatedIcons()
		{
			if (iconAnimated == null)
			{
				Logger.Error("iconAnimated is null!");
				return;
			}

			iconsGO = new List<GameObject>();
			while (iconsGO.Count < iconPoolSize)
			{
				iconsGO.Add(InitiateAnimatedIcon());
			}
		}

		protected void StartNextAvailableIconAnimation()
		{
			if (iconsGO == null)
			{
				return;
			}

			// iterate over all icons
			foreach (GameObject icon in iconsGO)
			{
				// An inactive icon is free, because each icon deactivates itself when its flight
				// completes.
				if (icon != null && icon.activeInHierarchy == false)
				{
					// found one, no need to do more work here
					ResetAnimationsForGO(icon);
					break;
				}
			}
		}

		protected GameObject InitiateAnimatedIcon()
		{
			if (iconAnimated == null)
			{
				Logger.Error("iconAnimated is null!");
				return null;
			}

			if (parentForIcon == null)
			{
				Logger.Error("parentForIcon is null!");
				return null;
			}

			GameObject go = Instantiate(iconAnimated);
			GameObjectHelper.ResetLocalPositionScaleRotation(go, false);
			go.gameObject.transform.SetParent(parentForIcon.transform);
			// Local scale is set again after SetParent, which keeps the world transform and can
			// leave a different local scale.
			go.transform.localScale = Vector3.one;
			go.SetActive(false);

			return go;
		}

		protected void ResetAnimationsForGO(GameObject icon)
		{
			// make sure it's active
			icon.SetActive(true);

			// put it in a random position
			icon.transform.localPosition = new Vector3(UnityEngine.Random.Range(maxLeftOffsetFromCenter, maxRightOffsetFromCenter), 0f, 0f);

			// tweenPosition to init
			TweenPositionAnimator animIntro = icon.GetComponent<TweenPositionAnimator>();
			// The icon flies to 10 units right of the world position of parentForIcon's parent,
			// taking 0.5 seconds at constant speed.
			TweenPositionAnimatorStep anim = new TweenPositionAnimatorStep(parentForIcon.transform.parent.transform.position + new Vector3(10f, 0f, 0f), 0.5f, Ease.Linear);

			BoardChannel.AtFinish at = (bool success) =>
			{
				// deactivate when done
				icon.SetActive(false);
			};

			animIntro.AnimateAtPosition(anim, at);

			// animate fade
			DOTween.Restart(icon, "FadeAnimationID", true);
		}

		protected IEnumerator AddToQuantityText(int currencyToAdd, int allCurrency)
		{
			if (icon != null)
			{
				AnimationHelper.StartAllAnimationsInChildren(icon, "StartAnimation");
			}

			yield return new WaitForSeconds(0.1f);

			// get a random starting position
			Vector3 randPosition = new Vector3(UnityEngine.Random.Range(startPosition.x - maxRandomIconsOffset, startPosition.x + maxRandomIconsOffset), UnityEngine.Random.Range(startPosition.y - maxRandomIconsOffset, startPosition.y + maxRandomIconsOffset), 0f);
			if (parentForIcon != null)
				parentForIcon.transform.position = randPosition;

			// how many icons should we be using with this animation?
			int animationIconCount = Mathf.RoundToInt((float)currencyToAdd / animationIconStep);
			int currentAnimationCount = 1;
			int lastAnimationMarker = currentAmount;

			// we hack this here by forcing a first icon animate
			StartNextAvailableIconAnimation();

			// animate number
			DOTween.To(() => currentAmount, x =>
			{
				// check if it's time for icon animation
				if (x != currentAmount)
				{
					int difference = currentAmount - lastAnimationMarker;
					// The gap is measured from currentAmount before it takes the new value x, and
					// it must exceed the step, not just reach it, before another icon launches.
					if (difference > animationIconStep)
					{
						// it's time!
						if (currentAnimationCount < animationIconCount)
						{
							StartNextAvailableIconAnimation();
							currentAnimationCount++;
							lastAnimationMarker = currentAmount;
						}
					}
				}

				currentAmount = x;
				amount.text = currentAmount.ToString();
			}, allCurrency, 1f).SetEase(Ease.Linear).OnComplete(() =>
			{
				// Invoke looks the method up by its name string, so renaming
				// AnimationForIconsFinished silently stops this call.
				base.Invoke("AnimationForIconsFinished", 1.5f);
			});

			yield return null;
		}

		protected void RemoveListeners()
		{
			if (parentForIcon != null)
			{
				// Destroys the pooled icons parented under parentForIcon before the bus
				// subscriptions are dropped.
				GameObjectHelper.ClearChildren(parentForIcon.transform, false);
			}

			EventBus.Instance.RemoveAllListeners(this);
		}

		public void SetDescriptionTextVisibility(bool visible = true)
		{
			if (descriptionText != null)
			{
				descriptionText.SetActive(visible);
			}
		}

		protected virtual void UpdateTheCurrencyUI()
		{
		}

		protected void AtPurchaseStart(IAPChannel.PurchaseStart e)
		{
			purchaseInprogress = true;
		}

		protected void AtPurchaseEnd(IAPChannel.PurchaseEnd e)
		{
			purchaseInprogress = false;
			// After a purchase, the display is compared with the model again, catching any balance
			// updates that arrived while the purchase was running.
			UpdateTheCurrencyUI();
		}
	}
}
