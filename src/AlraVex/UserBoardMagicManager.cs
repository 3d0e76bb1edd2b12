using DRADAFEN;
using Jalbelio.Base;
using Jalbelio.Events;
using Currencies = Jalbelio.Currencies;

namespace AlraVex
{
	/// <summary>
	/// Local-player version: routes magic presses through the convert shop or a coin check, and
	/// charges one coin per magic move that lands.
	/// </summary>
	public class UserBoardMagicManager: BoardMagicManager
	{


		public UserBoardMagicManager ()
		{

		}

		public override void AttachListeners()
		{
			base.AttachListeners();
			board.myBus.AddListener<BoardChannel.AfterCardsReachedDestination>(this, AtAfterCardReachedDestination);
		}

		private void AtAfterCardReachedDestination(BoardChannel.AfterCardsReachedDestination e)
		{
		    // Runs after every move, magic or not, so the button is disabled as soon as no blocked
		    // tableau card is left.
		    CheckMagicButtonState();
		    // lose magic coins if user has used magic
		    if (board.player != null && board.player.isLocalPlayer && e.moveCardSource == BoardChannel.MoveCardSource.MAGIC)
		    {
                // The coin is taken only once the card has reached its destination, and only for
                // the local player.
                EventBus.Instance.Publish(new Currencies.CurrenciesChannel.UpdateCurrencyQuantity<Currencies.Currency.Magic>(
					delta : -1,
					source: Currencies.CurrencyUpdateSource.InGame));
		    }
		}

		public override void AtMagicAction(BoardChannel.MagicActionEvent actionEv)
		{
			// might be a user press
			if (board.player != null && board.player.isLocalPlayer && CanUseMagic())
			{       
                IShopManager shopManager = null;

                // Reads the shop manager through an async provider request; if the reply does not
                // come back before the check below, shopManager stays null and the currency check
                // path runs. The listener is removed at once, so presses do not pile up listeners.
                System.Action<StickyChannel.ProviderRequestAsync<IShopManager>> atShopManager = (StickyChannel.ProviderRequestAsync<IShopManager> ev) =>
                {
                    shopManager = ev.instance;
                };
                EventBus.Instance.AddListener(this, atShopManager);
                EventBus.Instance.RemoveListener(this, atShopManager);

                // if convert button is enabled, open convert shop screen
                if (shopManager != null && shopManager.CanOpenConvertShopDuringRound())
                {
                    EventBus.Instance.Publish(new Jalbelio.Navigation.NavigationChannel.Open(new MHNavigationChannel.ConvertDuringRoundScreen(Jalbelio.Navigation.Manager.ScreenType.Modal), ShopType.convertDuringRound));
                }
                else
                {
                    // check magic quantity
                    Currencies.CurrenciesChannel.UserHasCurrency checkMagicCallback = (bool hasMagic) =>
                    {
                        if (hasMagic)
                        {
                            // use
                            if (board.moveWithAnimations)
                            {
                                // The button star animation is triggered only when the board
                                // animates moves.
                                EventBus.Instance.Publish(new BoardChannel.AnimateMagicButton());
                            }
                            UseMagic();
                        }
                        else
                        {
                            Logger.Warn("AtMagicAction did nothing. (2)");
                        }
                    };

                    EventBus.Instance.Publish(new Currencies.CurrenciesChannel.CheckAvailableCurrency<Currencies.Currency.Magic>(checkMagicCallback));
                }
			}
			else
			{
				Logger.Warn("AtMagicAction did nothing.");
			}
		}

		private void CheckMagicButtonState()
		{
		    if (GetNextCardForMagic() == null)
		    {
		        // This code only ever disables magic here; turning it back on is left to whoever
		        // publishes an Enabled state.
		        board.myBus.Publish(new BoardChannel.MagicStateEvent(state: MagicPowerUp.MagicState.Disabled));
		    }
		}
	}
}
