/*
 * Navigation node for the narrow loss shop, which opens at most once until the next tournament
 * round starts. IsValid refuses once opened, accepts a boolean true argument outright, and
 * otherwise needs a zero magic balance and a lost game whose point difference is at most
 * maxPointDifference. The game result comes from the tournament manager received on the sticky
 * channel. Attach marks the node opened and listens for round start, which clears the mark.
 */
using Jalbelio.Navigation;
using UnityEngine;
using Jalbelio.MHResources;
using Jalbelio.Events;
using static Jalbelio.Navigation.Manager;
using DG.Tweening;
using Jalbelio.Currencies;
using AlraVex;

namespace Jalbelio.Navigation
{
    public class NarrowLossShopNode : Node
    {
        /// <summary>
        /// Public and static, so the limit is shared by every instance and can be changed from
        /// other code.
        /// </summary>
        public static int maxPointDifference = 3;

        private bool alreadyOpened = false;
        private BaseTournamentManager tm;

        public NarrowLossShopNode()
        {
            EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<BaseTournamentManager>>(this, delegate (StickyChannel.ProviderRequestAsync<BaseTournamentManager> ev) {
                tm = ev.instance;
            });
        }

        public override bool IsValid(object args)
        {
            if (alreadyOpened)
                return false;

            // We use it for debug
            if (args is bool && (bool)args == true)
            {
                return true;
            }

            int currentMagic = 0;
            EventBus.Instance.Publish<CurrenciesChannel.GetAvailableCurrency<Currency.Magic>>(new CurrenciesChannel.GetAvailableCurrency<Currency.Magic>(delegate (int magic) {
                currentMagic = magic;
            }));
            // Any balance above zero rules the shop out; with no currency answer the balance reads
            // as 0.
            if (currentMagic > 0)
                return false;

            bool result = false;
            if (tm == null)
            {
                Debug.LogError("NarrowLossShopNode does not have TournamentManager");
            }
            else
            {
                EndGameResult endGameResult = (EndGameResult)tm.GetGameResult();

                if (endGameResult == null)
                {
                    Logger.Warn("Trying to shop narrow loss shop from outside a tournament!");
                    result = false;
                }
                else if (endGameResult.GetResult() == ResultType.Lost && endGameResult.GetLossPointDifference() <= maxPointDifference)
                {
                    result = true;
                }
            }
            Logger.Info("NLS : Should open narrow loss shop " + result);
            return result;
        }

        public override void Attach(MHScreen screen, object args)
        {
            ignoreEnterTransition = true;
            ignoreExitTransition = true;

            AddListeneres();

            // Set before attaching so any later IsValid call refuses until a TournamentRoundStart
            // event clears it.
            alreadyOpened = true;
            AttachModalWithCallback(GetResourceSlug("NarrowLossShop"), screen);
        }

        public override void Deattach(MHScreen screen, object args)
        {

        }

        public override NodeResources GetResourcePaths()
        {
            // Returns null; the NarrowLossShop prefab this node attaches is among the resources
            // MagicShopNode declares.
            return null;
        }

        public override string GetFeatureSlug()
        {
            return "ShopModals";
        }

        private void AddListeneres()
        {
            EventBus.Instance.AddListener<NavigationChannelTournament.TournamentRoundStart>(this, delegate (NavigationChannelTournament.TournamentRoundStart ev) {
                alreadyOpened = false;
            });
        }
    }
}
