/*
 * Decides which magic shop variant should open and remembers the shop model shown last. On
 * construction it subscribes to shop-opened, shop-finished and cross-promo sale events, then
 * publishes itself on the sticky provider channel so other code can obtain it as IShopManager.
 * GetValidShopToOpen reads the current magic balance through a currency request callback and picks
 * welcomeShop, zeroShop or defaultShop. Opening a welcome shop sets the flag that rules it out
 * afterwards.
 */
using DG.Tweening;
using Jalbelio.Base;
using DRADAFEN;
using Jalbelio.Events;
using Jalbelio.Currencies;
using UnityEngine;
using Random = System.Random;

namespace AlraVex
{
    public class MagicShopManager : MHModel, IShopManager
    {
        private ShopModel lastOpenedShop = null;

        public MagicShopManager()
        {
            AttachListeners();
            // Announces this instance as the IShopManager provider; MagicShopNode stores whichever
            // instance arrives on this channel and asks it which shop to open.
            EventBus.Instance.Publish<StickyChannel.ProviderRequestAsync<IShopManager>>(new StickyChannel.ProviderRequestAsync<IShopManager>(this));
        }

        public bool CanOpenConvertShopDuringRound()
        {
            // Always false, so this manager never allows the convert shop during a round.
            return false;
        }

        public ShopModel GetLastOpenedShop()
        {
            // Null until a ShopModalOpened or XPromoSaleOpened event has arrived; each later event
            // of either kind overwrites it.
            return lastOpenedShop;
        }

        public ShopType GetValidShopToOpen()
        {
            UserManager userManager = null;
            // Relies on the user manager being delivered synchronously here; if it is not,
            // userManager stays null and the welcome shop check throws when currency is zero.
            // The listener is removed at once, so calls do not pile up listeners.
            System.Action<StickyChannel.ProviderRequestAsync<UserManager>> atUserManager = delegate(StickyChannel.ProviderRequestAsync<UserManager> ev) {
                userManager = ev.instance;
            };
            EventBus.Instance.AddListener(this, atUserManager);
            EventBus.Instance.RemoveListener(this, atUserManager);

            // Stays 0 if no currency provider answers the request synchronously, which sends the
            // choice into the welcome or zero branch.
            int currentMagic = 0;
            EventBus.Instance.Publish<CurrenciesChannel.GetAvailableCurrency<Currency.Magic>>(new CurrenciesChannel.GetAvailableCurrency<Currency.Magic>(delegate(int magic) {
                currentMagic = magic;
            }));

            ShopType result;
            // For example, a balance of 0 for a non-payer who has not seen the welcome shop gives
            // welcomeShop, a paying user with 0 gets zeroShop, and any non-zero balance gives
            // defaultShop; userManager is read only when CanShowWelcomeShop is true.
            if (currentMagic == 0) {
                if (WelcomePackageShop.CanShowWelcomeShop() && userManager.UserPayingStatus == DRADAFEN.PayingStatus.nonPayer) {
                    result = ShopType.welcomeShop;
                } else {
                    result = ShopType.zeroShop;
                }
            } else {
                result = ShopType.defaultShop;
            }
            return result;
        }

        private void AttachListeners()
        {
            EventBus.Instance.AddListener<ShopChannel.ShopModalOpened>(this, AtShopOpened);
            EventBus.Instance.AddListener<ShopChannel.ShopModalFinished>(this, AtShopFinished);
            EventBus.Instance.AddListener<XPromoChannel.XPromoSaleOpened>(this, AtXpromoLogEvent);
        }

        private void AtShopOpened(ShopChannel.ShopModalOpened e)
        {
            lastOpenedShop = e.shopModel;
            // The welcome shop is offered once: from now on an empty balance opens the zero shop.
            if (e.shopModel.GetShopType() == ShopType.welcomeShop) {
                WelcomePackageShop.SetWelcomeShopModalShown(true);
            }
        }

        private void AtShopFinished(ShopChannel.ShopModalFinished e)
        {

        }

        private void AtXpromoLogEvent(XPromoChannel.XPromoSaleOpened e)
        {
            // A cross-promo sale also counts as the last opened shop, so GetLastOpenedShop can
            // return its model.
            lastOpenedShop = e.shopModel;
        }
    }
}
