/*
 * Turns Escape key releases, which Unity also reports for the Android back button, into a close
 * request for the modal most recently reported as current. Presses go through a ThrottleCallback
 * with a throttleTime of 0.5. ExecuteBack ignores them until the splash loader finishes or
 * EnableBackButton arrives, and DisableBackButton turns them off again. Without an enabled
 * BackButtonMHModule, the object deactivates itself and registers no listeners.
 */
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.Modals;
using AlraVex;
using UnityEngine;
using EventBus = Jalbelio.Events.EventBus;

namespace Jalbelio.Navigation
{
    public class BackButtonManager : MHBehaviour
    {
        private bool canUse = false;

        private ModalInsertable currentModal;

        private ThrottleCallback throttleCallback;


        // Use this for initialization
        void Start()
        {
            base.Start();

            throttleCallback = new ThrottleCallback(ExecuteBack, "BackButtonThrottle");
            throttleCallback.throttleTime = 0.5f;

            var mhModule = GetMHModule<BackButtonMHModule>();
            // Deactivating the object also stops Update, so no key presses are polled afterwards.
            if (mhModule == null || !mhModule.enabled.AsBool)
            {
                gameObject.SetActive(false);
                return;
            }
            
            AddListeners();
        }
        
        // Update is called once per frame
        void Update ()
        {
            if (BackButtonPressed())
            {
                // Repeated presses inside the throttle window are passed to ThrottleCallback
                // rather than straight to ExecuteBack.
                throttleCallback.Trigger();
            }
        }

        private void OnDestroy()
        {
            if (eventBus != null)
            {
                // Removes every listener this object registered, so none of them run after it is
                // destroyed.
                eventBus.RemoveAllListeners(this);    
            }
        }
        
        private void AddListeners()
        {
            eventBus.AddListener<SlotChannel.CurrentModalChanged>(
                this, e =>
                {
                    if (e.modalVM != null)
                    {
                        // The ModalInsertable is read from the first child of the modal's content
                        // object; an event with a null modalVM leaves the previous modal in place.
                        currentModal = e.modalVM.myContentGO.transform.GetChild(0)
                            .gameObject.GetComponent<ModalInsertable>();
                    }
                });
            
            eventBus.AddListener<QuitScreenChannel.EnableBackButton>(this, AtEnableBackButton);
            eventBus.AddListener<QuitScreenChannel.DisableBackButton>(this, AtDisableBackButton);
            
            eventBus.AddListener<SplashScreenLoaderChannel.SplashScreenLoaderFinished>(this,
                e =>
                {
                    canUse = true;
                });
        }
        
        private bool BackButtonPressed()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                return true;
            }
            
            return false;
        }
        
        private void ExecuteBack()
        {
            if (!canUse)
            {
                return;
            }
            
            // Nothing is closed when no modal has been reported yet.
            if (currentModal == null)
            {
                Log("Back button pressed but no current modal");
                return;
            }
            
            Log("Back button pressed. Sending close event to " + currentModal.modalView.gameObject.name);

            // The close request goes through the modal's own bus as a touch-close event.
            currentModal.modalView.GetModel().myBus.Publish(new ModalChannel.AtModalTouchClose(true));
        }
        
        
        private void AtEnableBackButton(QuitScreenChannel.EnableBackButton e)
        {
            canUse = true;
        }
        
        private void AtDisableBackButton(QuitScreenChannel.DisableBackButton e)
        {
            canUse = false;
        }
    }
}
