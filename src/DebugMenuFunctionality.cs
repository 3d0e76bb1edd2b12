/*
 * Builds and keeps up to date the in-game debug menu. The menu has a text panel of key/value info
 * fields and a panel of pooled buttons for registered debug functions. Awake subscribes to the
 * game and player event buses, and each handler only writes into infoFields or the DebugMenuTree
 * and then sets the dirty flag. LateUpdate rebuilds both panels at most once per frame while the
 * object is active. Clicking a button either runs the node's action or opens that submenu, and
 * back buttons climb the tree; each of these also sets dirty. In non-debug builds the object is
 * deactivated in Awake and nothing is subscribed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using AlraVex;
using Jalbelio.Events;
using Jalbelio.CIL;
using Jalbelio.DebugMenu;

/// <summary>
/// Debug menu Functionality
/// </summary>
public class DebugMenuFunctionality : MonoBehaviour
{
    // MODEL
    private Transform contentPanel;
    private Transform debugFunctionsPanel;
    private Transform infoPanel;
    private Text infoPanelText;
    private Text currentModalText;
    private UserManager userManager;
    /// <summary>
    /// Holds the registered functions and which submenu is shown. Its current level drives both the
    /// buttons that are drawn and the answer to GetAllFunctions.
    /// </summary>
    private DebugMenuTree _debugFunctions = new DebugMenuTree();  // all debug function to be shown in the debug menu
    /// <summary>
    /// Starts true so the first active LateUpdate builds the panels; every handler that changes
    /// data sets it again.
    /// </summary>
    private bool dirty = true;

    // VIEW
    public GameObject InfoPanelLine;        // bit of text for the info panel
    public GameObject DebugButton;          // button with function name
    public GameObject DebugButtonWithParam; // button with function name + parameter

    /// <summary>
    /// This Dictionary is for information we want to show on the debug menu, but it's purely for information.
    /// It does not relate to any DebugChannel event, but if it did, you should pubish said event in Start.
    /// </summary>
    public Dictionary<string, string> infoFields = new Dictionary<string, string>() {
        { typeof(Jalbelio.Events.DebugChannel.ShuffleID).Name, null },
        { "DeviceLevel",         null },
        { "LevelModifier",       null },
        { "Paying(local)",       null },
        { "Paying(CIL local)",   null },
        { "Paying(CIL global)",  null },
        { typeof(Jalbelio.Events.DebugChannel.MagicBalance).Name,    null },
        { typeof(Jalbelio.Events.DebugChannel.DailyCooldown).Name,   null },
        { typeof(Jalbelio.Events.DebugChannel.Lifetime).Name,        null },
        { typeof(Jalbelio.Events.DebugChannel.NumPlayedGames).Name,  null },
        { typeof(Jalbelio.Events.DebugChannel.FTUEStep).Name,        null },
        { typeof(Jalbelio.Events.DebugChannel.TournamentWins).Name,  null },
        { typeof(Jalbelio.Events.DebugChannel.TournamentsPlayed).Name, null }
    };

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        // do nothing if not in debug mode
        if (!Debug.isDebugBuild)
        {
            // Returning here also skips pool warming and every subscription, so a non-debug build
            // registers no listeners.
            gameObject.SetActive(false);
            return;
        }

        //WarmPool for debug menu's buttons
        PoolManager.WarmPool(DebugButton, 20);
        // Both button prefabs are prewarmed with 20 instances, since refreshDebugFunctions
        // releases and respawns every button on each rebuild.
        PoolManager.WarmPool(DebugButtonWithParam, 20);

        // This is the game-wide bus; playerBus stays null until the UserManager provider answers.
        IEventBus gameBus = EventBus.Instance;
        IEventBus playerBus = null;
        // Runs once the UserManager is provided, because only then can the player's bus be
        // reached. That is why the level listeners and the DeviceLevel, LevelModifier and
        // Paying(local) rows are set up here.
        EventBus.Instance.AddListener<Jalbelio.Events.StickyChannel.ProviderRequestAsync<UserManager>>(this, (ev) => {
            userManager = ev.instance;
            playerBus = userManager.userPlayer.myBus;
            // Two separate listeners on the same int property-update event each filter by property
            // name. This one reacts to "level" by re-reading the level from the player rather than
            // using the event's value.
            playerBus.AddListener<Jalbelio.Events.PrivateChannel.PropertyUpdate<int>>(this, (Jalbelio.Events.PrivateChannel.PropertyUpdate<int> evUpdate) =>
            {
                if (evUpdate.name == "level")
                {
                    updateInfoPanelFields("DeviceLevel", userManager.userPlayer.GetLevel().ToString());
                }
                return;
            });
            // Seeds the row right away, since the listener above only reacts to later changes.
            updateInfoPanelFields("DeviceLevel", userManager.userPlayer.GetLevel().ToString());
            playerBus.AddListener<Jalbelio.Events.PrivateChannel.PropertyUpdate<int>>(this, (Jalbelio.Events.PrivateChannel.PropertyUpdate<int> evUpdate) =>
            {
                if (evUpdate.name == "level_modifier")
                {
                    updateInfoPanelFields("LevelModifier", evUpdate.newValue.ToString());
                }
                return;
            });

            // LevelModifier shows "0" until a "level_modifier" update arrives.
            updateInfoPanelFields("LevelModifier", "0");
            updateInfoPanelFields("Paying(local)", userManager.GetLocalDataPayingStatus().ToString());
        });
        // CIL paying status is read twice: the argument true gives the local value and false the
        // global one.
        EventBus.Instance.AddListener<Jalbelio.Events.StickyChannel.ProviderRequestAsync<CILManager>>(this, (ev) => {
            updateInfoPanelFields("Paying(CIL local)", ev.instance.GetPayingStatus(true).ToString());
            updateInfoPanelFields("Paying(CIL global)", ev.instance.GetPayingStatus(false).ToString());
        });

        // Ask game for its info (during this listener subscription it will come back)
        gameBus.AddListener<DebugChannel.EnabledMenu>(this, (DebugChannel.EnabledMenu ev) => {
            dirty = true;
        });

        // Answers with the name-to-action map of the submenu currently shown, or null when that
        // level has no children. Parameter functions appear with a null action, because they keep
        // their function elsewhere.
        gameBus.AddListener<DebugChannel.GetAllFunctions>(this, (DebugChannel.GetAllFunctions ev) => {
            ev.callback.Invoke(_debugFunctions.GetActionList());
        });

        gameBus.AddListener<DebugChannel.ShuffleID>(this, (DebugChannel.ShuffleID ev) => {
            // The event's type name is the dictionary key, e.g. "ShuffleID", matching the
            // typeof(...).Name entries in infoFields; the handlers below follow the same pattern.
            updateInfoPanelFields(ev.GetType().Name, ev.value.ToString());
        });
        gameBus.AddListener<PlayerPropertiesChannel.PayingStatusPropertyUpdate>(this, (PlayerPropertiesChannel.PayingStatusPropertyUpdate ev) => {
            updateInfoPanelFields("Paying(local)", ev.newValue.ToString());
        });
        gameBus.AddListener<DebugChannel.MagicBalance>(this, (DebugChannel.MagicBalance ev) => {
            updateInfoPanelFields(ev.GetType().Name, ev.value.ToString());
        });
        gameBus.AddListener<DebugChannel.DailyCooldown>(this, (DebugChannel.DailyCooldown ev) => {
            updateInfoPanelFields(ev.GetType().Name, ev.value.ToString());
        });
        gameBus.AddListener<DebugChannel.Lifetime>(this, (DebugChannel.Lifetime ev) => {
            updateInfoPanelFields(ev.GetType().Name, ev.value.ToString());
        });
        gameBus.AddListener<DebugChannel.NumPlayedGames>(this, (DebugChannel.NumPlayedGames ev) => {
            updateInfoPanelFields(ev.GetType().Name, ev.value.ToString());
        });
        gameBus.AddListener<DebugChannel.FTUEStep>(this, (DebugChannel.FTUEStep ev) => {
            updateInfoPanelFields(ev.GetType().Name, ev.value.ToString());
        });
        gameBus.AddListener<DebugChannel.TournamentWins>(this, (DebugChannel.TournamentWins ev) => {
            updateInfoPanelFields(ev.GetType().Name, ev.value.ToString());
        });
        gameBus.AddListener<DebugChannel.TournamentsPlayed>(this, (DebugChannel.TournamentsPlayed ev) => {
            updateInfoPanelFields(ev.GetType().Name, ev.value.ToString());
        });

        // Ignored until Init finds a seventh child. A non-null toggle flips the label's
        // visibility, and a non-empty modalName replaces its text; one event can do both.
        gameBus.AddListener<DebugChannel.CurrentModal>(this, (DebugChannel.CurrentModal ev) => {
            if (currentModalText != null)
            {
                if (ev.toggle != null)
                {
                    currentModalText.gameObject.SetActive(!currentModalText.gameObject.activeSelf);
                }
                if (!string.IsNullOrEmpty(ev.modalName))
                {
                    currentModalText.text = ev.modalName;
                }
            }
        });

        // Debug Function controller
        gameBus.AddListener<DebugChannel.AddDebugFunction>(this, (DebugChannel.AddDebugFunction ev) => {
            // The name is a slash-separated path, so "Cheats/AddGold" creates a Cheats submenu
            // holding an AddGold button.
            _debugFunctions.Add(ev.name, ev.function);
            dirty = true;
        });
        gameBus.AddListener<DebugChannel.AddDebugFunctionWithParam>(this, (DebugChannel.AddDebugFunctionWithParam ev) => {
            // Same path rules as above; the default value pre-fills the button's input field.
            _debugFunctions.Add(ev.name, ev.functionWithParam, ev.defaultParamvalue);
            dirty = true;
        });
        gameBus.AddListener<DebugChannel.RemoveDebugFunction>(this, (DebugChannel.RemoveDebugFunction ev) => {
            // Removing also sends the view back to the root level.
            _debugFunctions.Remove(ev.name);
            dirty = true;
        });
        gameBus.AddListener<DebugChannel.ClearAllDebugFunctions>(this, (DebugChannel.ClearAllDebugFunctions ev) => {
            _debugFunctions.Clear();
            dirty = true;
        });
        gameBus.AddListener<Jalbelio.Events.DebugChannel.CrossPromoParams>(this, (Jalbelio.Events.DebugChannel.CrossPromoParams e) => {

            // Flattens the cross-promo parameters into one line. Its row key is the type name
            // CrossPromoParams, which is not in the initial dictionary, so the row is added on
            // first use.
            string s = "{hasFb = " + e.hasFacebook.ToString() + " magicQty = " + e.magicQty.ToString() +
            " diamondsQty = " + e.diamondsQty.ToString() + " pStatus = " + e.payingStatus.ToString() + " aiLvl = " + e.aiLevel.ToString() +
            " deviceType = " + e.deviceType.ToString() + " lifetime = " + e.lifetime.ToString() + "}";
            updateInfoPanelFields(e.GetType().Name, s);
        });
        // Refreshes both CIL paying rows and re-reads DeviceLevel through userManager, which the
        // UserManager provider handler assigns.
        gameBus.AddListener<Jalbelio.CIL.CilEventChannel.DocumentUpdate>(this, (Jalbelio.CIL.CilEventChannel.DocumentUpdate e) => {
            updateInfoPanelFields("Paying(CIL local)", e.cilManager.GetPayingStatus(true).ToString());
            updateInfoPanelFields("Paying(CIL global)", e.cilManager.GetPayingStatus(false).ToString());
            updateInfoPanelFields("DeviceLevel", userManager.userPlayer.GetLevel().ToString());
        });
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        if (!Debug.isDebugBuild) { return; }

        Init();
    }

    void LateUpdate()
    {
        // Returning before dirty is cleared keeps changes made while hidden pending until the next
        // active frame.
        if (!Debug.isDebugBuild || !gameObject.activeSelf) { return; }

        if (dirty)
        {
            // Both panels are rebuilt together after any change, and at most once per frame
            // however many events arrived.
            refreshInfoPanel();
            refreshDebugFunctions();
            dirty = false;
        }
    }

    // ========================
    // private methods
    // ========================

    private void Init()
    {
        // Relies on fixed hierarchy positions. The first child of child 2 is the content panel;
        // within it, child 0 is the info panel and child 1 the functions panel.
        contentPanel = gameObject.transform.GetChild(2).GetChild(0);
        debugFunctionsPanel = contentPanel.GetChild(1);
        infoPanel = contentPanel.GetChild(0);

        infoPanelText = infoPanel.GetChild(0).GetComponent<Text>();

        // The current-modal label is optional. It is child 6 and is looked up only when at least
        // seven children exist; otherwise currentModalText stays null and CurrentModal events are
        // ignored.
        if (transform.childCount >= 7)
        {
            currentModalText = transform.GetChild(6).GetComponent<Text>();
        }
    }

    // find the text object on the info panel and set it to the info field value
    private void updateInfoPanelFields(string key, string value)
    {
        // The indexer adds a missing key or overwrites an existing value; drawing is deferred to
        // LateUpdate through dirty.
        infoFields[key] = value;
        dirty = true;
    }

    private void refreshInfoPanel()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        if(infoPanelText == null)
        {
            Init(); // sometimes this is needed because something is attempting to write to this text before it's initialized.
        }
        // The whole text is rebuilt with one "key = value" line per field, e.g. "MagicBalance =
        // 250". A null value prints as nothing after the equals sign.
        infoPanelText.text = string.Empty;
        foreach (KeyValuePair<string, string> pair in infoFields)
        {
            infoPanelText.text += pair.Key + " = " + pair.Value + "\n";
        }
    }

    private void refreshDebugFunctions()
    {
        // debugFunctionsPanel stays null until Init has run.
        if (!gameObject.activeSelf || debugFunctionsPanel == null) { return; }

        // clear existing debug function buttons
        List<GameObject> existingButtons = new List<GameObject>();
        foreach (Transform child in debugFunctionsPanel)
        {
            existingButtons.Add(child.gameObject);
        }
        foreach (var child in existingButtons)
        {
            // recycle
            PoolManager.ReleaseObject(child.gameObject);
            child.name = "DebugButton recycled";
            // Listeners are removed so that a respawned button does not also run the action from
            // its previous use.
            child.GetComponentInChildren<Button>(true).onClick.RemoveAllListeners();
        }

        // create back button (to go back to parent menu)
        if (!_debugFunctions.IsAtRoot())
        {
            // Back buttons appear at both the top and the bottom of the list, and only below the
            // root level.
            GameObject go = PoolManager.SpawnObject(DebugButton);
            go.name = "Top Back Button";
            // The label is the spawned object's last child.
            go.transform.GetChild(go.transform.childCount - 1).GetComponent<Text>().text = "← Back";
            go.transform.SetParent(debugFunctionsPanel);
            go.transform.localScale = new Vector3(1,1,1);
            go.GetComponentInChildren<Button>().onClick.AddListener( GoBack );
        }

        // create new debug function buttons
        List<DebugMenuTreeNode> actionNodes = _debugFunctions.GetActionNodes();
        // Null when the current level has no children, e.g. after ClearAllDebugFunctions; any top
        // back button already added remains.
        if(actionNodes == null) { return; }
        foreach (DebugMenuTreeNode node in actionNodes)
        {
            DebugMenuTreeNode tempNode = node; // for compiler not to complain later on to use the variable in lambda

            GameObject newButton;
            Button newButtonComp;
            // is it a button with parameter?
            if (tempNode.HasParameter())
            {
                // Parameter nodes use the prefab with an input field, pre-filled with the node's
                // default value.
                newButton = PoolManager.SpawnObject(DebugButtonWithParam);
                newButtonComp = newButton.GetComponentInChildren<Button>(); // obtain button - a direct child, NOT the text beneath

                InputField inputComponent = newButton.GetComponentInChildren<InputField>();
                inputComponent.text = tempNode.GetDefaultParameter();

                // The input's text is read at click time, so whatever the user typed is what gets
                // passed to the function.
                newButtonComp.onClick.AddListener(() => executeDebugFunction(tempNode, inputComponent.text));
            }
            else
            {
                newButton = PoolManager.SpawnObject(DebugButton);
                newButtonComp = newButton.GetComponentInChildren<Button>(); // obtain button - a direct child, NOT the text beneath

                // Plain nodes pass null. Nodes without an action navigate into their submenu
                // instead of running anything (see executeDebugFunction).
                newButtonComp.onClick.AddListener(() => executeDebugFunction(tempNode, null));
            }
            
            // set its text
            string debugFunctionName = node.name;
            newButton.name = " Button";
            // Here the label is the last child of the Button object rather than of the spawned
            // root.
            newButtonComp.transform.GetChild(newButtonComp.transform.childCount - 1).GetComponent<Text>().text = debugFunctionName;

            // parent it
            newButton.transform.SetParent(debugFunctionsPanel);
            // SetParent keeps world scale by default, which alters localScale under a scaled
            // panel; resetting it to 1 keeps the buttons a consistent size.
            newButton.transform.localScale = new Vector3(1,1,1);
        }

        // create back button (to go back to parent menu)
        if (!_debugFunctions.IsAtRoot())
        {
            GameObject go = PoolManager.SpawnObject(DebugButton);
            go.name = "Bottom Back Button";
            go.transform.GetChild(go.transform.childCount - 1).GetComponent<Text>().text = "← Back";
            go.transform.SetParent(debugFunctionsPanel);
            go.transform.localScale = new Vector3(1,1,1);
            go.GetComponentInChildren<Button>().onClick.AddListener( GoBack );
        }
    }

    private void executeDebugFunction(DebugMenuTreeNode node, string param)
    {
        // A node with an action is a function. A node without one is treated as a submenu and
        // becomes the current level, e.g. clicking "Cheats" then shows Cheats' children.
        if (node.HasAction())
        {
            node.InvokeAtion(param);
        }
        else
        {
            _debugFunctions.Select(node.name);
            dirty = true;
        }
    }

    private void GoBack()
    {
        // At the root, GoBack does nothing, but the panel is still marked for a rebuild.
        _debugFunctions.GoBack();
        dirty = true;
    }
}
