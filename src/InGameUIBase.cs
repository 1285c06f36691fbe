/*
 * Builds and removes the per-player in-game HUDs and ready-up menus inside three layout
 * containers, and cycles hat and team-color choices for the ready-up screens. The arrangement is
 * chosen from the registered player count and the cooperative flag read from
 * MultiplayerController. Initialize and CreateReadyUpMenus are coroutines: each destroys the
 * previous set, waits a frame, then adds one instance per frame, storing each under a slot key
 * from 0 to 3. Initialize fills the hat and color lists, so it has to run before any hat or
 * team-color lookup. The team-color lookups also read every entry of activeReadyMenus, so
 * CreateReadyUpMenus must have filled it first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InGameUIBase : MonoBehaviour
{
    
    /// <summary>
    /// Instantiated once per HUD slot by Initialize; the code reads an InGameUI from its root.
    /// </summary>
    public GameObject mainGameUIPrefab;
    public GameObject readyUpPrefab;
    /// <summary>
    /// Filler for the fourth cell when three players share the screen; CreateReadyUpMenus allows it
    /// to lack an InGameReadyUp.
    /// </summary>
    public GameObject threePeePrefab;
    /// <summary>
    /// Holds the single full-size HUD or ready menu: the HUD for one player or cooperative mode,
    /// and the ready menu for one player.
    /// </summary>
    public RectTransform horizontalLayout;
    /// <summary>
    /// Slots 0 and 2 go here and slots 1 and 3 into verticalLayout2, so with four players each
    /// vertical layout stacks two entries in slot order.
    /// </summary>
    public RectTransform verticalLayout1;
    public RectTransform verticalLayout2;

    /// <summary>
    /// Keyed by player slot 0 to 3; null until the first Initialize, then cleared and reused on
    /// each later call.
    /// </summary>
    public Dictionary<int, InGameUI> activeUIs;
    public Dictionary<int, InGameReadyUp> activeReadyMenus;

    /// <summary>
    /// Every HatID value in enum declaration order; the hat cycling methods step through this order
    /// with wrap-around.
    /// </summary>
    private List<HatID> hats;
    private List<TeamColor> colors;
    /// <summary>
    /// Scale for ready-up menus when three or four players share the screen.
    /// </summary>
    private float smallScale = 0.35f;

    /// <summary>
    /// Requires Initialize to have run, since activeUIs is null before that.
    /// </summary>
    public void ToggleInGameUIs(bool toggle)
    {
        foreach(KeyValuePair<int, InGameUI> entry in activeUIs)
        {
            entry.Value.gameObject.SetActive(toggle);
        }
    }

    public void ToggleReadyUIs(bool toggle)
    {
        foreach (KeyValuePair<int, InGameReadyUp> entry in activeReadyMenus)
        {
            // An entry is null when its instantiated prefab has no InGameReadyUp component.
            // GetComponent returns null in that case.
            if (entry.Value != null)
            {
                entry.Value.gameObject.SetActive(toggle);
            }
        }
        // CreateReadyUpMenus turns both vertical layouts on in cooperative mode, while the
        // cooperative HUD sits in horizontalLayout, so hiding the ready menus there also hides
        // those layouts.
        if(!toggle && Singleton<MultiplayerController>.instance.isCooperativeMode)
        {
            verticalLayout1.gameObject.SetActive(false);
            verticalLayout2.gameObject.SetActive(false);
        }
        
    }


    /// <summary>
    /// Rebuilds the HUDs for the current players; run it as a coroutine, since the new HUDs appear
    /// over several frames and activeUIs is only complete once it finishes.
    /// </summary>
    public IEnumerator Initialize(LevelDefinition levelDefinition)
    {
        hats = new List<HatID>((HatID[])System.Enum.GetValues(typeof(HatID)));
        colors = new List<TeamColor>((TeamColor[])System.Enum.GetValues(typeof(TeamColor)));

        if (activeUIs != null)
        {
            foreach (KeyValuePair<int, InGameUI> entry in activeUIs)
            {
                Destroy(entry.Value.gameObject);
            }
            activeUIs.Clear();
        }
        else
        {
            activeUIs = new Dictionary<int, InGameUI>();
        }
        
        // Both vertical layouts start hidden and are shown only by the multi-player branches
        // below.
        verticalLayout1.gameObject.SetActive(false);
        verticalLayout2.gameObject.SetActive(false);

        // Destroy takes effect at the end of the frame, so waiting one frame lets the old HUDs
        // leave the layouts before the new ones are added.
        yield return null;
        int playerCount = Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount();
        // Cooperative mode uses one shared full-size HUD at slot 0 whatever the player count.
        if (playerCount == 1 || Singleton<MultiplayerController>.instance.isCooperativeMode)
        {
            GameObject newUIGO = Instantiate(mainGameUIPrefab);
            newUIGO.transform.SetParent(horizontalLayout, false);
			InGameUI newUI = newUIGO.GetComponent<InGameUI>();
            newUI.InitializeGods(levelDefinition.godAnimationPrefabs);
            activeUIs[0] = newUI;
        }
        else if (playerCount == 2)
        {
            verticalLayout1.gameObject.SetActive(true);
            verticalLayout2.gameObject.SetActive(true);

            GameObject newUIGO = Instantiate(mainGameUIPrefab);
            newUIGO.transform.SetParent(verticalLayout1, false);
            InGameUI newUI = newUIGO.GetComponent<InGameUI>();
            newUI.InitializeGods(levelDefinition.godAnimationPrefabs);
            activeUIs[0] = newUI;
            // Two players get a 0.65 scale; three or four get 0.5.
            newUI.SetScale(0.65f);

            // Each further HUD is created one frame after the previous one.
            yield return null;
            newUIGO = Instantiate(mainGameUIPrefab);
            newUIGO.transform.SetParent(verticalLayout2, false);
            newUI = newUIGO.GetComponent<InGameUI>();
            newUI.InitializeGods(levelDefinition.godAnimationPrefabs);
            activeUIs[1] = newUI;
            newUI.SetScale(0.65f);
        }
        else if (playerCount == 3)
        {
            verticalLayout1.gameObject.SetActive(true);
            verticalLayout2.gameObject.SetActive(true);

            GameObject newUIGO = Instantiate(mainGameUIPrefab);
            newUIGO.transform.SetParent(verticalLayout1, false);
            InGameUI newUI = newUIGO.GetComponent<InGameUI>();
            newUI.InitializeGods(levelDefinition.godAnimationPrefabs);
            activeUIs[0] = newUI;
            newUI.SetScale(0.5f);

            yield return null;
            newUIGO = Instantiate(mainGameUIPrefab);
            newUIGO.transform.SetParent(verticalLayout2, false);
            newUI = newUIGO.GetComponent<InGameUI>();
            newUI.InitializeGods(levelDefinition.godAnimationPrefabs);
            activeUIs[1] = newUI;
            newUI.SetScale(0.5f);

            yield return null;
            newUIGO = Instantiate(mainGameUIPrefab);
            newUIGO.transform.SetParent(verticalLayout1, false);
            newUI = newUIGO.GetComponent<InGameUI>();
            newUI.InitializeGods(levelDefinition.godAnimationPrefabs);
            activeUIs[2] = newUI;
            newUI.SetScale(0.5f);

            yield return null;
            // The fourth cell gets the filler prefab, which receives no gods and no scale; storing
            // it at slot 3 lets the next Initialize destroy it with the rest.
            newUIGO = Instantiate(threePeePrefab);
            newUI = newUIGO.GetComponent<InGameUI>();
            newUIGO.transform.SetParent(verticalLayout2, false);
            activeUIs[3] = newUI;
        }
        else
        {
            // Any other count, including 0 or more than 4, builds four HUDs.
            verticalLayout1.gameObject.SetActive(true);
            verticalLayout2.gameObject.SetActive(true);

            GameObject newUIGO = Instantiate(mainGameUIPrefab);
            newUIGO.transform.SetParent(verticalLayout1, false);
            InGameUI newUI = newUIGO.GetComponent<InGameUI>();
            newUI.InitializeGods(levelDefinition.godAnimationPrefabs);
            activeUIs[0] = newUI;
            newUI.SetScale(0.5f);

            yield return null;
            newUIGO = Instantiate(mainGameUIPrefab);
            newUIGO.transform.SetParent(verticalLayout2, false);
            newUI = newUIGO.GetComponent<InGameUI>();
            newUI.InitializeGods(levelDefinition.godAnimationPrefabs);
            activeUIs[1] = newUI;
            newUI.SetScale(0.5f);

            yield return null;
            newUIGO = Instantiate(mainGameUIPrefab);
            newUIGO.transform.SetParent(verticalLayout1, false);
            newUI = newUIGO.GetComponent<InGameUI>();
            newUI.InitializeGods(levelDefinition.godAnimationPrefabs);
            activeUIs[2] = newUI;
            newUI.SetScale(0.5f);

            yield return null;
            newUIGO = Instantiate(mainGameUIPrefab);
            newUIGO.transform.SetParent(verticalLayout2, false);
            newUI = newUIGO.GetComponent<InGameUI>();
            newUI.InitializeGods(levelDefinition.godAnimationPrefabs);
            activeUIs[3] = newUI;
            newUI.SetScale(0.5f);
        }
    }

    /// <summary>
    /// Rebuilds the ready-up menus, one per registered player, with the same slot-to-layout
    /// placement as Initialize; unlike the HUD, cooperative mode does not collapse them into one
    /// menu. Run it as a coroutine.
    /// </summary>
    public IEnumerator CreateReadyUpMenus()
    {
        if (activeReadyMenus != null)
        {
            foreach (KeyValuePair<int, InGameReadyUp> entry in activeReadyMenus)
            {
                Destroy(entry.Value.gameObject);
            }
            activeReadyMenus.Clear();
        }
        else
        {
            activeReadyMenus = new Dictionary<int, InGameReadyUp>();
        }

        yield return null;
        int playerCount = Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount();

        // Cooperative ready menus for two or more players are placed in the vertical layouts,
        // which Initialize left hidden in that mode.
        if(Singleton<MultiplayerController>.instance.isCooperativeMode)
        {
            verticalLayout1.gameObject.SetActive(true);
            verticalLayout2.gameObject.SetActive(true);
        }

        // One or two players keep the prefab's own scale; three or more use smallScale.
        if (playerCount == 1)
        {
            GameObject newUIGO = Instantiate(readyUpPrefab);
            newUIGO.transform.SetParent(horizontalLayout, false);
            InGameReadyUp newUI = newUIGO.GetComponent<InGameReadyUp>();
            activeReadyMenus[0] = newUI;
        }
        else if (playerCount == 2)
        {
            GameObject newUIGO = Instantiate(readyUpPrefab);
            newUIGO.transform.SetParent(verticalLayout1, false);
            InGameReadyUp newUI = newUIGO.GetComponent<InGameReadyUp>();
            activeReadyMenus[0] = newUI;

            yield return null;
            newUIGO = Instantiate(readyUpPrefab);
            newUIGO.transform.SetParent(verticalLayout2, false);
            newUI = newUIGO.GetComponent<InGameReadyUp>();
            activeReadyMenus[1] = newUI;
        }
        else if (playerCount == 3)
        {
            GameObject newUIGO = Instantiate(readyUpPrefab);
            newUIGO.transform.SetParent(verticalLayout1, false);
            InGameReadyUp newUI = newUIGO.GetComponent<InGameReadyUp>();
            activeReadyMenus[0] = newUI;
            newUI.SetScale(smallScale);

            yield return null;
            newUIGO = Instantiate(readyUpPrefab);
            newUIGO.transform.SetParent(verticalLayout2, false);
            newUI = newUIGO.GetComponent<InGameReadyUp>();
            activeReadyMenus[1] = newUI;
            newUI.SetScale(smallScale);

            yield return null;
            newUIGO = Instantiate(readyUpPrefab);
            newUIGO.transform.SetParent(verticalLayout1, false);
            newUI = newUIGO.GetComponent<InGameReadyUp>();
            activeReadyMenus[2] = newUI;
            newUI.SetScale(smallScale);

            yield return null;
            // A threePeePrefab that carries no InGameReadyUp gets a DummyReady, so slot 3 is never
            // null and the spare cell is destroyed with the other menus.
            newUIGO = Instantiate(threePeePrefab);
            newUIGO.transform.SetParent(verticalLayout2, false);
            newUI = newUIGO.GetComponent<InGameReadyUp>();
            if (newUI == null)
            {
                newUI = newUIGO.AddComponent<DummyReady>();
            }
            activeReadyMenus[3] = newUI;
        }
        else
        {
            // Any other count, including 0 or more than 4, builds four menus.
            GameObject newUIGO = Instantiate(readyUpPrefab);
            newUIGO.transform.SetParent(verticalLayout1, false);
            InGameReadyUp newUI = newUIGO.GetComponent<InGameReadyUp>();
            activeReadyMenus[0] = newUI;
            newUI.SetScale(smallScale);

            yield return null;
            newUIGO = Instantiate(readyUpPrefab);
            newUIGO.transform.SetParent(verticalLayout2, false);
            newUI = newUIGO.GetComponent<InGameReadyUp>();
            activeReadyMenus[1] = newUI;
            newUI.SetScale(smallScale);

            yield return null;
            newUIGO = Instantiate(readyUpPrefab);
            newUIGO.transform.SetParent(verticalLayout1, false);
            newUI = newUIGO.GetComponent<InGameReadyUp>();
            activeReadyMenus[2] = newUI;
            newUI.SetScale(smallScale);

            yield return null;
            newUIGO = Instantiate(readyUpPrefab);
            newUIGO.transform.SetParent(verticalLayout2, false);
            newUI = newUIGO.GetComponent<InGameReadyUp>();
            activeReadyMenus[3] = newUI;
            newUI.SetScale(smallScale);
        }
    }

    /// <summary>
    /// Returns the hat after current, wrapping from the last enum value to the first. A locked hat
    /// is skipped by recursing from it. The crown is offered only outside cooperative mode, and
    /// only to the player whose controller matches lastWinner. Example: with five hats and current
    /// at index 4, nextIndex 5 wraps to 0. If current is not in the list, IndexOf gives -1 and the
    /// search starts at index 0.
    /// </summary>
    public HatID GetNextHatID(HatID current, ControllerID requestingPlayer)
    {
        int currentindex = hats.IndexOf(current);
        int nextIndex = currentindex + 1;
        if(nextIndex >= hats.Count)
        {
            nextIndex = 0;
        }

        if (!Singleton<HatModel>.instance.allHatInfo[hats[nextIndex]].IsUnlocked())
        {
            return GetNextHatID(hats[nextIndex], requestingPlayer);
        }
        if(hats[nextIndex] == HatID.crown)
        {
            if(!Singleton<MultiplayerController>.instance.isCooperativeMode && Singleton<MultiplayerController>.instance.lastWinner != null && Singleton<MultiplayerController>.instance.lastWinner.playerControllerID == requestingPlayer)
            {
                return hats[nextIndex];
            }
            return GetNextHatID(hats[nextIndex], requestingPlayer);
        }
        return hats[nextIndex];
    }

    /// <summary>
    /// Backward counterpart of GetNextHatID with the same lock and crown rules. Index 0 wraps to
    /// hats.Count - 1, and an unknown current (IndexOf -1) gives -2, which also wraps to the last
    /// hat.
    /// </summary>
    public HatID GetPrevHatID(HatID current, ControllerID requestingPlayer)
    {
        int currentindex = hats.IndexOf(current);
        int prevIndex = currentindex - 1;
        if (prevIndex < 0)
        {
            prevIndex = hats.Count - 1;
        }
        if (!Singleton<HatModel>.instance.allHatInfo[hats[prevIndex]].IsUnlocked())
        {
            return GetPrevHatID(hats[prevIndex], requestingPlayer);
        }
        if (hats[prevIndex] == HatID.crown)
        {
            if (!Singleton<MultiplayerController>.instance.isCooperativeMode && Singleton<MultiplayerController>.instance.lastWinner != null && Singleton<MultiplayerController>.instance.lastWinner.playerControllerID == requestingPlayer)
            {
                return hats[prevIndex];
            }
            return GetPrevHatID(hats[prevIndex], requestingPlayer);
        }
        return hats[prevIndex];
    }

    /// <summary>
    /// Returns the next team color that no ready-up menu currently holds, wrapping like
    /// GetNextHatID. A taken color is skipped by recursing from it. Example: with colors A, B and
    /// C, current A and B held by another menu, B is skipped and C is returned.
    /// </summary>
    public TeamColor GetNextTeamColor(TeamColor current)
    {
        int currentindex = colors.IndexOf(current);
        int nextindex = currentindex + 1;
        if (nextindex >= colors.Count)
        {
            nextindex = 0;
        }

        foreach (KeyValuePair<int, InGameReadyUp> entry in activeReadyMenus)
        {
            if (entry.Value.currentTeamColor == colors[nextindex])
            {
                return GetNextTeamColor(colors[nextindex]);
            }
        }

        return colors[nextindex];
    }

    /// <summary>
    /// Backward counterpart of GetNextTeamColor; index 0 wraps to the last color.
    /// </summary>
    public TeamColor GetPrevTeamColor(TeamColor current)
    {
        int currentindex = colors.IndexOf(current);
        int prevIndex = currentindex - 1;
        if (prevIndex < 0)
        {
            prevIndex = colors.Count - 1;
        }

        foreach (KeyValuePair<int, InGameReadyUp> entry in activeReadyMenus)
        {
            if (entry.Value.currentTeamColor == colors[prevIndex])
            {
                return GetPrevTeamColor(colors[prevIndex]);
            }
        }

        return colors[prevIndex];
    }


}
