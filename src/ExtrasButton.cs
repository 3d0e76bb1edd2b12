/*
 * A menu button that opens the magic shop meta screen when clicked and shows a daily-free badge
 * while the current shop offers free packages. Start registers for the shop and user providers,
 * then refreshes the badge at once and on a timer. Clicks go through a single throttled callback,
 * and OnDestroy removes the bus listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Jalbelio.Base;
using Jalbelio.Events;
using AlraVex;

public class ExtrasButton : MHBehaviour, IPointerClickHandler {

    GameObject freeIcon;
    ThrottleCallback callback;
    bool pointerDownCalled;

    IShopManager shopManager;
    UserManager userManager;
    
    
    /** 
     * Start.
     **/
    public void Start () {
        base.Start();
        AddListeners();

        freeIcon = transform.Find("DailyFreeIcon").gameObject;

        UpdateIcon();

        // The first repeat runs 1 second after Start, then every 5 seconds.
        InvokeRepeating("UpdateIcon", 1f, 5f);
    }

    private void AddListeners() {
        EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<IShopManager>>(this, ev => {
            shopManager = ev.instance;
        });
        EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<UserManager>>(this, ev => {
            userManager = ev.instance;
        });
    }

    /// <summary>
    /// Needs shopManager and userManager to have arrived through the listeners in AddListeners. It
    /// builds a short-lived ShopModel for the valid shop and removes that model's listeners before
    /// discarding it.
    /// </summary>
    private void UpdateIcon() {
        var shopType = shopManager.GetValidShopToOpen();
        ShopModel shopModel = new ShopModel(shopType, DRADAFEN.OfferType.none, userManager.UserPayingStatus);
        if (shopModel.GetFreePackages().Count > 0)
        {
            freeIcon.SetActive(true);
            AnimationHelper.StartAllAnimationsInChildren(gameObject, "DAILY_FREE_ANIMATION"); 
        }
        else {
            freeIcon.SetActive(false);
        }
        shopModel.RemoveListeners(); 
        shopModel = null;
    }
    
    /**
     * OnPointerClick.
     **/
    public void OnPointerClick(PointerEventData e) {
        pointerDownCalled = true;
        if (!gameObject.GetComponent<Button>().interactable) return ;
        if (pointerDownCalled) {
            // Created on the first click and then kept, so every later click triggers the same
            // instance with its 1.0 throttle time.
            if (callback == null) {
                callback = new ThrottleCallback(() => {
                    EventBus.Instance.Publish(new Jalbelio.Navigation.NavigationChannel.Open(new MHNavigationChannel.MagicShopMetaScreen()));
                }, "ExtrasButtonClick");
                callback.throttleTime = 1.0f;
            }
            callback.Trigger();
            pointerDownCalled = false;
        }
    }
    
    void OnDestroy() {
        EventBus.Instance.RemoveAllListeners(this);
    }
}
