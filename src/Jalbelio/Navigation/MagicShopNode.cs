/*
 * Navigation node that attaches one of the magic shop modal prefabs and declares the resources
 * they need. Its constructor picks up the IShopManager published on the sticky provider channel.
 * Attach takes the shop type from the navigation argument when one is given, or else asks the
 * manager for a valid type, and then loads the matching prefab by resource slug. GetResourcePaths
 * lists every shop prefab as required, plus pooled product and daily-free elements.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Jalbelio.Events;
using Jalbelio.MHResources;
using static Jalbelio.Navigation.Manager;
using DRADAFEN;
using AlraVex;
using UnityEngine;

namespace Jalbelio.Navigation
{
    public class MagicShopNode : Node
    {
        private IShopManager shopManager;

        public MagicShopNode()
        {
            EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<IShopManager>>(this, delegate (StickyChannel.ProviderRequestAsync<IShopManager> ev)
            {
                shopManager = ev.instance;
            });
        }

        public override bool IsValid(object args)
        {
            // Always true, so this node never refuses to open.
            return true;
        }

        public override void Attach(MHScreen screen, object args)
        {
            // defaultShop is the fallback both when no manager was received and when the argument
            // cannot be cast.
            ShopType shopType = ShopType.defaultShop;
            if (args == null) {
                if (shopManager == null) {
                    Logger.Error("MagicShopNode - ShopManager NOT received");
                } else {
                    shopType = shopManager.GetValidShopToOpen();
                }
            } else {
                try {
                    // The argument must unbox as a ShopType; another type throws
                    // InvalidCastException, caught below, and shopType stays defaultShop.
                    shopType = (ShopType)args;
                    Logger.Info("MagicShopNode : force open " + shopType);
                } catch (Exception e) {
                    Logger.Warn("Magic shop node args was not null but could not cast to ShopType! " + e.Message);
                }
            }
            // A type with no case here, such as convertDuringRound or a failed cast's default path
            // aside, attaches nothing at all.
            switch (shopType) {
                case ShopType.welcomeShop:
                    AttachModalWithCallback(GetResourceSlug("WelcomePackagePrefab"), screen);
                    break;
                case ShopType.zeroShop:
                    AttachModalWithCallback(GetResourceSlug("ZeroMagicShopPrefab"), screen);
                    break;
                case ShopType.defaultShop:
                    AttachModalWithCallback(GetResourceSlug("DefaultMagicShop"), screen);
                    break;
                case ShopType.narrowLoss:
                    AttachModalWithCallback(GetResourceSlug("NarrowLossShop"), screen);
                    break;
            }
        }

        public override void Deattach(MHScreen screen, object args)
        {

        }

        public override NodeResources GetResourcePaths()
        {
            List<ResourceOptions> prefabs = new List<ResourceOptions>();

            prefabs.Add(new ResourceOptions(GetResourceSlug("WelcomePackagePrefab"), ResourceType.Required, 1));
            prefabs.Add(new ResourceOptions(GetResourceSlug("ZeroMagicShopPrefab"), ResourceType.Required, 1));
            prefabs.Add(new ResourceOptions(GetResourceSlug("DefaultMagicShop"), ResourceType.Required, 1));
            prefabs.Add(new ResourceOptions(GetResourceSlug("NarrowLossShop"), ResourceType.Required, 1));
            prefabs.Add(new ResourceOptions(GetResourceSlug("MagicBalancePrefab"), ResourceType.Required, 1));
            prefabs.Add(new ResourceOptions(GetResourceSlug("ShopProductsListViewPrefab"), ResourceType.Required, 1));
            // Shop product entries are pooled with 6 and the daily-free element with 2; every
            // other entry is required with 1.
            prefabs.Add(new ResourceOptions(GetResourceSlug("ShopProductPrefab"), ResourceType.Pooled, 6));
            // The daily-free prefab is addressed by its own feature and element slug instead of
            // through this node's GetResourceSlug.
            prefabs.Add(new ResourceOptions(new FeatureSkinElementSlugs("DailyFreeInShop", "DailyFreePrefab", null), ResourceType.Pooled, 2));
            prefabs.Add(new ResourceOptions(GetResourceSlug("MagicIconAnimated"), ResourceType.Required, 1));

            return new NodeResources(prefabs);
        }

        public override string GetFeatureSlug()
        {
            return "ShopModals";
        }
    }
}
