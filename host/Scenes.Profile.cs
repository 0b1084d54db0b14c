/*
 * Builds Home's profile and inventory panels under the home menu at run time, along with the menu
 * buttons that open them. For the profile side, it reuses a PlayerProfileManager already in the
 * scene, even an inactive one. It fills only the references that are still null, so wiring already
 * present is kept, and it makes a hidden panel of its own only when none is found. The inventory
 * side is always made new: a category dropdown, a scroll view whose Content holds the tiles, and
 * one tile prefab per NFT type. AttributeRow and NftTile both build their bars through
 * AttributeBar, so profile rows and inventory tiles share one bar layout.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Home's profile panel (skill points, the attribute rows with their + and - buttons) and inventory panel
        /// (the NFT tiles of one category, the equipped one marked), each opened by a button of the home menu.</summary>
        static partial void HomeProfile(Transform ui, Transform menu, Transform canvas)
        {
            // The true argument includes inactive objects, so a profile panel that starts hidden
            // is found instead of being made a second time.
            var profile = Object.FindObjectOfType<PlayerProfileManager>(true);
            if (profile == null)
            {
                // Made only when the scene had none: it starts hidden and gets its own Close
                // button, while a found panel keeps whatever buttons it already has.
                var panel = Make("ProfilePanel", menu);
                panel.SetActive(false);
                profile = panel.AddComponent<PlayerProfileManager>();
                Button("CloseButton", panel.transform, () => panel.SetActive(false), "Close");
            }
            var root = profile.transform;
            // Opens the found or the made panel alike, since both are reached through root.
            Button("ProfileButton", menu, () => root.gameObject.SetActive(true), "Profile");
            if (profile.skillPointsValue == null) profile.skillPointsValue = Label("SkillPoints", root);
            Set(root.gameObject.GetComponent<SpPanel>() ?? root.gameObject.AddComponent<SpPanel>(), "SkillPointText", profile.skillPointsValue);
            // The numbers 0, 1 and 2 become the AttribNumber of both buttons of that row, so the +
            // and - of one row always carry the same number.
            if (profile.strength == null) profile.strength = AttributeRow("Strength", root, 0);
            if (profile.Accuracy == null) profile.Accuracy = AttributeRow("Accuracy", root, 1);
            if (profile.Control == null) profile.Control = AttributeRow("Control", root, 2);

            // Made on every call, unlike the profile panel, with no search for an existing one.
            var inventory = Make("InventoryPanel", menu);
            inventory.SetActive(false);
            var nfts = inventory.AddComponent<NFTManager>();
            var category = Make<TMP_Dropdown>("Category", inventory.transform);
            category.AddOptions(new List<string> { "Cues", "Clubs", "Cards" });
            // The chosen index is dropped; SetCategory is called with no argument on each change.
            category.onValueChanged.AddPersistentListener((UnityEngine.Events.UnityAction<int>)(_ => nfts.SetCategory()));
            Set(nfts, "nftDropdown", category);
            // Tiles go under Content, a child of the ScrollRect object, and that Content is handed
            // to NFTManager as InventoryParent.
            nfts.InventoryParent = Make("Content", Make<ScrollRect>("NFT Scroll View", inventory.transform).transform).transform;
            // One tile prefab per NFT type, each carrying the selector class and the NFTTypes
            // value of that type.
            nfts.NFTCueInventoryButton = NftTile<CueButton>("CueTile", NFTTypes.Cue);
            nfts.NFTClubInventoryButton = NftTile<ClubButton>("ClubTile", NFTTypes.Club);
            nfts.NFTCardInventoryButton = NftTile<CardButton>("CardTile", NFTTypes.Card);
            Button("CloseButton", inventory.transform, () => inventory.SetActive(false), "Close");
            Button("InventoryButton", menu, () => inventory.SetActive(true), "Inventory");
        }

        /// <summary>An attribute row: its bar with the value text, a + button spending a skill point and a - button refunding one.</summary>
        static AttributeUi AttributeRow(string name, Transform parent, int number)
        {
            var row = AttributeBar(name, parent);
            var add = Make<AttributeButton>("AddButton", row.transform);
            // Both buttons of a row get the same number, and each is given a Button added to its
            // own object.
            Set(add, "AttribNumber", number);
            Set(add, "AddButton", add.gameObject.AddComponent<Button>());
            var decrease = Make<DecreaseButton>("DecreaseButton", row.transform);
            Set(decrease, "AttribNumber", number);
            Set(decrease, "decreaseButton", decrease.gameObject.AddComponent<Button>());
            return row;
        }

        /// <summary>The bar AttributeUi finds by name: a slider holding the value text.</summary>
        static AttributeUi AttributeBar(string name, Transform parent)
        {
            var bar = Make(name, parent);
            var slider = Make<Slider>("Slider", bar.transform);
            // The bar's values run from the Slider's default minimum of 0 up to 100.
            slider.maxValue = 100;
            // The value text sits under the slider object, not directly under the bar.
            Label("CurrentValueText", slider.transform);
            var stat = bar.AddComponent<AttributeUi>();
            stat.AttributeSlider = slider;
            return stat;
        }

        /// <summary>An inventory tile prefab: the clickable "Button" (the NFTselector) with its name, stats and the
        /// "Selected" mark.</summary>
        static GameObject NftTile<T>(string name, NFTTypes type) where T : NFTselector => UnityEngine.SceneManagement.SceneManager.MakePrefab(name, tile =>
        {
            var button = Make("Button", tile.transform);
            var selector = button.AddComponent<T>();
            selector.b = button.AddComponent<Button>();
            selector.Category = type;
            // The Selected object is a child of the button and holds an "Equipped" label.
            selector.Selected = Make("Selected", button.transform);
            Label("Text", selector.Selected.transform, "Equipped");
            // Card tiles keep their name label in chipName, while cue and club tiles keep it in
            // CueName.
            var labelField = selector is CardButton ? "chipName" : "CueName";
            Set(selector, labelField, Label("Name", button.transform));
            // Cards get a Description label only. Cue and club tiles instead get three bars,
            // strength, Accuracy and Control, each set into the selector member of that name.
            if (selector is CardButton card) card.description = Label("Description", button.transform);
            else foreach (var stat in new[] { "strength", "Accuracy", "Control" })
                    Set(selector, stat, AttributeBar(stat, button.transform));
        });
    }
}
