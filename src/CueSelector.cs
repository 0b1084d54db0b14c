/*
 * Picks which cue object the player and the opponent use, either one shared default instance or a
 * model loaded from Addressables by key and label. LoadCue reads the names and calls LoadCues per
 * side; the player side always, the opponent side only in online matches. LoadCues either falls
 * back to the default or starts an async load whose callback instantiates the first match and
 * stores its handle. Each path ends in LoadDefaultCue or LoadOppenentCue, which hide the chosen
 * object and ask GameManager to CheckCue. A coroutine started in Start rewrites the stored cue
 * titles into the full Addressables keys they match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.AddressableAssets;

using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

public class CueSelector : MonoBehaviour {
    /// <summary>
    /// DefaultCueLoaded is a single instance that either side may point at. Clear and
    /// RemovePreviousCue skip it and destroy only loaded cues.
    /// </summary>
    public GameObject DefaultCue, DefaultCueLoaded, CurrentPlayerCue, CurrentOppenentCue; 
    public string CurrentPlayerCueName, CurrentOppenentCueName;

    /// <summary>
    /// Handles of the last successful player load and opponent load. A handle is released when its
    /// side is replaced or cleared, after that side's instance is destroyed.
    /// </summary>
    public AsyncOperationHandle m_PrefabHandle;
    public AsyncOperationHandle m_PrefabHandle2;

    void Awake() {

        if (DefaultCueLoaded == null) {

            DefaultCueLoaded = Instantiate(DefaultCue);
        }
        if (DefaultCueLoaded != null) {
            DefaultCueLoaded.SetActive(false);
        }

        if (!ModeSelector.IsSpectating) {
            CurrentPlayerCueName = SpectatorPlayers.Instance.MatchPlayerCueName1;
            CurrentOppenentCueName = SpectatorPlayers.Instance.MatchPlayerCueName2;
        }
    }
    void Start() {

        // Both sides begin on the hidden default until a load replaces them.
        if (DefaultCueLoaded != null) {
            CurrentPlayerCue = DefaultCueLoaded;
            CurrentOppenentCue = DefaultCueLoaded;
            DefaultCueLoaded.SetActive(false);
        }
        if (!ModeSelector.IsSpectating) {

            // Resolves the stored titles to full Addressables keys while the scene starts.
            StartCoroutine(LoadAndAssociateResultWithKey());
        }
        if (ModeSelector.MatchType != MatchTypeSelected.online) {
            // Outside online matches, only the player cue loads here, 1.5 seconds after Start.
            // Online matches do not schedule LoadCue at this point.
            Invoke(nameof(LoadCue), 1.5f);
        }
    }

    /// <summary>
    /// set false falls back to the default and makes it active. set true hides the default and
    /// adopts c, which is also kept hidden.
    /// </summary>
    public void LoadDefaultCue(bool set, GameObject c) {

        if (!set) {
            if (DefaultCueLoaded == null) {
                DefaultCueLoaded = Instantiate(DefaultCue);
            } else {
                DefaultCueLoaded.SetActive(true);
            }
            CurrentPlayerCue = DefaultCueLoaded;
        } else {
            if (DefaultCueLoaded != null) {
                DefaultCueLoaded.SetActive(false);
            }
            CurrentPlayerCue = c;
            CurrentPlayerCue.SetActive(false);
        }

        // Re-reads the inventory title, so the name stays the equipped NFT title even when the
        // default was chosen as a fallback.
        if (!ModeSelector.IsSpectating)
            CurrentPlayerCueName = InventoryManager.Instance.CurrentNFTCue.title;

        // Outside online matches only. LoadOppenentCue asks for CheckCue in every case.
        if (ModeSelector.MatchType != MatchTypeSelected.online) {
            Debug.Log("check cue");
            if (GameUIController.Instance) {
                GameUIController.Instance.gameManager.CheckCue();
            }
            else {

                FindObjectOfType<GameManager>().CheckCue();
            }
        }
    }

    /// <summary>
    /// Opponent counterpart of LoadDefaultCue. The chosen name is also written to OpponentManager,
    /// and a fallback writes "Default Cue" there, which LoadCues later treats as a request for the
    /// default.
    /// </summary>
    public void LoadOppenentCue(bool set, GameObject c, string name) {
        if (!set) {
            if (DefaultCueLoaded == null) {
                DefaultCueLoaded = Instantiate(DefaultCue);
            }

            if (DefaultCueLoaded != null) {

                if (!ModeSelector.IsSpectating)
                    CurrentOppenentCueName = "Default Cue";
                OpponentManager.Instance.CurrentOpponentCue = "Default Cue";
                CurrentOppenentCue = DefaultCueLoaded;
                CurrentOppenentCue.SetActive(false);
            }

        } else {
            if (DefaultCueLoaded != null) {
                DefaultCueLoaded.SetActive(false);
            }
            if (c != null) {
                Debug.Log("succeed");

                // Records the instance name, which after a successful load is the instantiated
                // prefab's name.
                OpponentManager.Instance.CurrentOpponentCueObjectName = c.name;
                if (!ModeSelector.IsSpectating)
                    CurrentOppenentCueName = name;
                OpponentManager.Instance.CurrentOpponentCue = name;
                CurrentOppenentCue = c;
                CurrentOppenentCue.SetActive(false);
            }

        }

        Debug.Log("check cue");
        if (GameUIController.Instance) {
            GameUIController.Instance.gameManager.CheckCue();
        }
        else {

            FindObjectOfType<GameManager>().CheckCue();
        }
    }
    /// <summary>
    /// Destroys both loaded instances and releases both handles. The shared default stays alive,
    /// and a side that points at it is left as it is.
    /// </summary>
    public void Clear() {

        if (CurrentPlayerCue != null && CurrentPlayerCue != DefaultCueLoaded) {
            Destroy(CurrentPlayerCue);


            CurrentPlayerCue = null;
        }

        if (CurrentOppenentCue != null && CurrentOppenentCue != DefaultCueLoaded) {
            Destroy(CurrentOppenentCue);

            CurrentOppenentCue = null;
        }
        if (m_PrefabHandle.IsValid()) {
            Addressables.Release(m_PrefabHandle);
        }
        if (m_PrefabHandle2.IsValid()) {
            Addressables.Release(m_PrefabHandle2);
        }
    }
    /// <summary>
    /// Clears one side only, so reloading the player never touches the opponent's instance or
    /// handle.
    /// </summary>
    void RemovePreviousCue(bool isopponent) {

        if (isopponent) {

            if (CurrentOppenentCue != null && CurrentOppenentCue != DefaultCueLoaded) {
                Debug.Log("destroed cue");
                Destroy(CurrentOppenentCue);
                CurrentOppenentCue = null;
            }
            if (m_PrefabHandle2.IsValid()) {
                Addressables.Release(m_PrefabHandle2);
            }
        } else {

            if (CurrentPlayerCue != null && CurrentPlayerCue != DefaultCueLoaded) {
                Debug.Log("destroed cue");
                Destroy(CurrentPlayerCue);
                CurrentPlayerCue = null;
            }
            if (m_PrefabHandle.IsValid()) {
                Addressables.Release(m_PrefabHandle);
            }
        }
    }
    // load cue for when its saved on opponent device
    public void LoadCues(GameObject s, bool opponent, string key, string label = "cue") {

        //clear previously equipped cue
        if (opponent) {
            //check if player opponent has cue
            if ((OpponentManager.Instance.CurrentOpponentCue == null || key == "" || key == null || key == InventoryManager.Instance.DefaultCue.title || key == "Default Cue")) {
                // if not set opponent cue to derfault cue
                RemovePreviousCue(true);
                // Opponent fallback: no recorded opponent cue, an empty or null key, or either
                // spelling of the default title all end in the default without any Addressables
                // call.
                LoadOppenentCue(false, s, key);
                return;
            }
        }

        if (!opponent) {

            if (!ModeSelector.IsSpectating) //Spectators don't have nfts and add this here to prevent it crashing

                if (InventoryManager.Instance.AllCueNFTs.Count < 1 || key == "" || key == null || key == InventoryManager.Instance.DefaultCue.title || key == "Default Cue") {
                    // Player fallback for owners of no NFT cues or a default key. Spectators skip
                    // this check entirely.
                    RemovePreviousCue(false);
                    LoadDefaultCue(false, s);
                    return;
                }
        }


        // MergeMode.Intersection keeps only assets that carry both the key and the label. The
        // callback runs later, after this method has returned.
        if (key != "" && key != null) {
            //use the key provided to fetch cue from server
            Addressables.LoadAssetsAsync<GameObject>(new List<object>() { key, label }, null, Addressables.MergeMode.Intersection).Completed += handle => {
                // On status None the side falls back to the default without removing its previous
                // loaded cue.
                if (handle.Status == AsyncOperationStatus.None) {
                    if (opponent) {
                        LoadOppenentCue(false, s, key);
                    }
                    else {

                        LoadDefaultCue(false, s);
                    }
                }
                else if (handle.Status == AsyncOperationStatus.Succeeded) {
                    if (opponent) {
                        RemovePreviousCue(true);
                        // The old handle is released before this one is stored, so each side holds
                        // at most one handle from this method.
                        m_PrefabHandle2 = handle;

                        // Reassigns the captured parameter only; the caller's reference is
                        // unchanged. Result[0] is the first asset that matched both key and label.
                        s = Instantiate(handle.Result[0]);
                        CurrentOppenentCue = s;
                        LoadOppenentCue(true, s, key);
                        Debug.Log("succeed" + handle.Result[0].name);
                    }
                    else if (!opponent) {
                        RemovePreviousCue(false);

                        m_PrefabHandle = handle;
                        s = Instantiate(handle.Result[0]);
                        Debug.Log("succeed" + handle.Result[0].name);
                        LoadDefaultCue(true, s);
                    }
                }
                else if (handle.Status == AsyncOperationStatus.Failed) {
                    // On failure the previous cue is removed and the side falls back to the
                    // default.
                    Debug.Log("failed");
                    if (opponent) {
                        RemovePreviousCue(true);
                        LoadOppenentCue(false, s, "Default Cue");
                    }
                    else {
                        RemovePreviousCue(false);
                        LoadDefaultCue(false, s);
                    }
                }
            };

        }
        else {
            // Reached with an empty or null key when the checks above were skipped, which for the
            // player happens while spectating.
            if (opponent) {
                LoadOppenentCue(false, s, key);
            }
            else {
                LoadDefaultCue(false, s);
            }
        }


    }

    public void LoadCueOppent() {

        LoadCues(CurrentOppenentCue, true, OpponentManager.Instance.CurrentOpponentCue, "cue");
    }
    /// <summary>
    /// Creates the default first, so a fallback during the delayed LoadCue reuses it instead of
    /// instantiating another.
    /// </summary>
    public void LoadCuesDelayed(float delay) {
        if (DefaultCueLoaded == null) {
            DefaultCueLoaded = Instantiate(DefaultCue);
        }
        Invoke(nameof(LoadCue), delay);
    }
    public void LoadCue() {
        Debug.Log("load c");
        // Clears the sides about to be reloaded so earlier instances and handles are released first.
        RemovePreviousCue(false);
        // The opponent side is reloaded only in online matches, which mirrors the second LoadCues
        // call below.
        if (ModeSelector.MatchType == MatchTypeSelected.online)
            RemovePreviousCue(true);
        if (!ModeSelector.IsSpectating) {
            CurrentPlayerCueName = InventoryManager.Instance.CurrentNFTCue.title;
            CurrentOppenentCueName = OpponentManager.Instance.CurrentOpponentCue;
        }
        else {
            CurrentPlayerCueName = SpectatorPlayers.Instance.MatchPlayerCueName1;
            CurrentOppenentCueName = SpectatorPlayers.Instance.MatchPlayerCueName2;
        }
        // While spectating, the player path skips the NFT check, so any non-empty name goes
        // straight to Addressables.
        LoadCues(CurrentPlayerCue, false, CurrentPlayerCueName, "cue");
        if (ModeSelector.MatchType == MatchTypeSelected.online)
            LoadCues(CurrentOppenentCue, true, CurrentOppenentCueName, "cue");
    }
    IEnumerator LoadAndAssociateResultWithKey() {
        // Nothing to resolve when the player has no title or holds the default cue. The opponent
        // key is then left unresolved as well.
        if (InventoryManager.Instance.CurrentNFTCue.title == null 
            || InventoryManager.Instance.CurrentNFTCue.title == InventoryManager.Instance.DefaultCue.title)
        {
            yield break;
        }

        Debug.Log("Started to get cues locations");
        AsyncOperationHandle<IList<IResourceLocation>> locations;

        // Fetches the locations of every asset labelled "cue".
        locations = Addressables.LoadResourceLocationsAsync("cue", null);
        yield return locations;
        yield return new WaitUntil(() => locations.Status == AsyncOperationStatus.Succeeded);
        Debug.Log("Location getting succeeded. Starting to get cue location names");

        foreach (var item in locations.Result) {
            // Case-insensitive substring match. For example, a title of "oak" becomes the key
            // "Cues/Oak Cue". Because the title is re-read on every pass, a later location matches
            // only if its key contains the already rewritten key.
            if (item.PrimaryKey.ToLower().Contains(InventoryManager.Instance.CurrentNFTCue.title.ToLower())) {
                Debug.Log("Cue name(Location) for player:  " + item.PrimaryKey);
                InventoryManager.Instance.CurrentNFTCue.title = item.PrimaryKey;
            }
            if (!string.IsNullOrEmpty(OpponentManager.Instance.CurrentOpponentCue)
                && item.PrimaryKey.ToLower().Contains(OpponentManager.Instance.CurrentOpponentCue.ToLower())) {
                Debug.Log("Cue name(Location) for opponent: " + item.PrimaryKey);
                OpponentManager.Instance.CurrentOpponentCue = item.PrimaryKey;
            }
        }
    }
}
