/*
 * Builds the objects for the avatar scenes and the Home games library by code, wiring each
 * component's fields by name. AvatarCustomiser makes the male character, one creator object that
 * carries the customiser, wardrobe, apparel minting and favourites scripts, and the canvas with
 * its tabs, tiles, buttons and editor options; Gender then adds the inactive female pair and links
 * the two creators to each other. AvatarGeneration builds the admin generator in the same way,
 * with bare slider options. The trait, utility, skin and apparel name arrays are shared by both
 * scenes and by the Home avatar manager, so their order is part of the metadata.
 */
using System.Collections.Generic;
using CC;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The avatar metadata keys at the positions the customiser, the generator and AvatarManager write them
        /// (4 gender, 5 skin, 32-35 clothing, 36-54 utilities, 55 uid, 56 isdefault, 57 nft type, 58 body tattoo, 59 background).</summary>
        public static readonly string[] AvatarTraits = AvatarTraitNames();

        /// <summary>
        /// Builds 60 names. The 44 listed names take positions 0 to 43, padding fills 44 to 54, and
        /// the five fixed keys follow at 55 to 59.
        /// </summary>
        static string[] AvatarTraitNames()
        {
            // The order is the metadata index. For example, gender is at 4, skin_type at 5,
            // upper_clothing to accessory at 32 to 35, and rake_discount at 36.
            var names = new List<string> { "name", "description", "tier", "image_url", "gender", "skin_type", "fat", "muscle", "wrinkles",
                "tattoo", "jaw_height", "jaw_width", "underbite", "chin_size", "chin_height", "chin_width", "eye_colour", "eye_size",
                "eye_height", "eye_depth", "eye_narrow", "mouth_size", "mouth_height", "nose_size", "nose_curve", "nose_depth",
                "nose_upturned", "eyebrow_style", "eyebrow_height", "hair_style", "facial_hair_style", "hair_colour", "upper_clothing",
                "lower_clothing", "footwear", "accessory", "rake_discount", "grind_bonus", "yield_bonus", "skill_boost",
                "marketplace_discount", "strength", "accuracy", "control" };
            while (names.Count < 55) names.Add("utility_" + names.Count);
            // These are added only after the padding, so uid always lands at 55. The padding loop
            // adds "utility_44" through "utility_54", so each padded index equals its suffix.
            names.AddRange(new[] { "uid", "isdefault", "nft_type", "bodytattoo", "background" });
            return names.ToArray();
        }

        /// <summary>
        /// The five utility names, which also appear at positions 36 to 40 of AvatarTraits. Each
        /// script gets its own List copy of them.
        /// </summary>
        static readonly string[] Utilities = { "rake_discount", "grind_bonus", "yield_bonus", "skill_boost", "marketplace_discount" };
        /// <summary>
        /// The three skin type names, given to the customiser, the generator and the avatar manager
        /// alike.
        /// </summary>
        static readonly string[] Skins = { "Skin Type 1", "Skin Type 2", "Skin Type 3" };
        /// <summary>
        /// The apparel metadata keys, given to each ApparelDistributer as its metadataNames.
        /// </summary>
        static readonly string[] ApparelTraits = { "name", "description", "tier", "vxm_bonus", "lifespan", "momentum", "handling", "hands",
            "uid", "isdefault", "stated_uid", "script_unlocked", "booster_pack_url", "clothing_type", "premium_offer" };

        /// <summary>The customiser's four apparel tables: item 0 is no clothing, item 1 the default piece, then pieces to win.</summary>
        static List<scrObj_Apparel> ApparelTables(params string[][] items)
        {
            // Each string array becomes one table, in argument order: upper, lower, footwear,
            // accessory. The category numbers of the wardrobe tabs follow this order.
            var tables = new List<scrObj_Apparel>();
            foreach (var names in items)
            {
                var table = ScriptableObject.CreateInstance<scrObj_Apparel>();
                // "None" goes in first so that item 0 is always "no clothing" and carries no mesh
                // or image. The passed names therefore start at 1; for example, {"Gold Chain"}
                // gives None, then Gold Chain.
                table.Items.Add(new scrObj_Apparel.Apparel { Name = "None" });
                foreach (var name in names)
                    table.Items.Add(new scrObj_Apparel.Apparel { Name = name, Mesh = SceneManager.MakePrefab(name, null), PFP = new Texture2D(8, 8) });
                tables.Add(table);
            }
            return tables;
        }

        static scrObj_Hair HairTable(params string[] styles)
        {
            // Unlike the apparel tables, no "None" is inserted, so the first style passed is index
            // 0 ("Bald", or "None" for the other two tables).
            var table = ScriptableObject.CreateInstance<scrObj_Hair>();
            foreach (var s in styles) table.Hairstyles.Add(new scrObj_Hair.Hairstyle { Name = s });
            return table;
        }

        /// <summary>The male character of the customiser asset, under "CustomizableCharacters".</summary>
        static CharacterCustomization Character(string root, string name, List<scrObj_Apparel> apparel)
        {
            // The character is made under a fresh object named after root. Gender later puts the
            // female character under that same parent.
            var cc = Make<CharacterCustomization>(name, Make(root).transform);
            cc.ApparelTables = apparel;
            // Three hair tables, in a fixed order, each with its first entry at index 0.
            cc.HairTables = new List<scrObj_Hair> { HairTable("Bald", "Short", "Long"), HairTable("None", "Thin", "Thick"), HairTable("None", "Stubble", "Beard") };
            return cc;
        }

        /// <summary>
        /// Each call returns new Material instances named Blue, Red and Green, so the customiser
        /// and the generator never share them. The Background stepper's starting text "Blue"
        /// matches entry 0.
        /// </summary>
        static List<Material> Backgrounds() => new List<Material> { new Material { name = "Blue" }, new Material { name = "Red" }, new Material { name = "Green" } };

        /// <summary>A slider option of the customiser asset; moving it sets the property, then calls the script's setter.</summary>
        static GameObject SliderOption(string name, Transform parent, string property, UnityAction setter = null)
        {
            // The option's object takes the given name, and the slider is its child named
            // "Slider".
            var option = Make<Option_Slider>(name, parent);
            option.Property.propertyName = property;
            option.slider = Make<Slider>("Slider", option.transform);
            // Only the minimum is moved to -1; the maximum keeps the Slider default of 1, so the
            // range is -1 to 1.
            option.slider.minValue = -1f;
            // setProperty is registered first, so the blend property is already written when the
            // script's setter runs.
            option.slider.onValueChanged.AddPersistentListener((UnityAction<float>)option.setProperty);
            // The setter takes no argument, so the slider value is discarded and the setter reads
            // state itself.
            if (setter != null) option.slider.onValueChanged.AddPersistentListener((UnityAction<float>)(_ => setter()));
            return option.gameObject;
        }

        /// <summary>
        /// A picker option whose Objects are the given texture or blendshape names, in index order.
        /// </summary>
        static GameObject PickerOption(string name, Transform parent, Option_Picker.Type type, params string[] objects)
        {
            var option = Make<Option_Picker>(name, parent);
            option.CustomizationType = type;
            option.Objects.AddRange(objects);
            return option.gameObject;
        }

        /// <summary>A labelled option ("TextOption") stepped with Previous and Next buttons.</summary>
        static GameObject Stepper(string name, Transform parent, UnityAction previous, UnityAction next, string text)
        {
            // A plain object with no component; its "TextOption" label holds the starting text,
            // for example "Black" or "Blue".
            var option = Make(name, parent);
            Label("TextOption", option.transform, text);
            Button("Previous", option.transform, previous);
            Button("Next", option.transform, next);
            return option;
        }

        /// <summary>The camera rig: positions 0 (mint/edit) and 1 (wardrobe); the controller's grandchild is the portrait camera.</summary>
        static Transform CameraRig(out List<Transform> positions)
        {
            // Index 0 is the edit position and index 1 the wardrobe position; camPositions
            // receives them in this order.
            positions = new List<Transform> { Make("Edit Camera Position").transform, Make("Wardrobe Camera Position").transform };
            // The controller is parented to the wardrobe position, so it starts there.
            var controller = Make("Camera Controller", positions[1]).transform;
            Make<Camera>("Main Camera", controller).tag = "MainCamera";
            // GetChild(0) is the Main Camera made on the line above, so the PFP camera is the Main
            // Camera's child and the controller's grandchild. It starts inactive.
            Make<Camera>("PFP Camera", controller.GetChild(0)).gameObject.SetActive(false);
            return controller;
        }

        /// <summary>A wardrobe tile of the category it shows: its own button, a hidden "Selected" mark and a favourites star.</summary>
        static GameObject Tile<T>(string name, NFTTypes category, bool edit = false) where T : NFTselector => SceneManager.MakePrefab(name, go =>
        {
            // The tile has its own Button, passed to the tile script's b.
            var button = go.AddComponent<Button>();
            var tile = go.AddComponent<T>();
            tile.b = button;
            tile.Category = category;
            // "Selected" is an "EQUIPPED" label that starts hidden.
            tile.Selected = Label("Selected", go.transform, "EQUIPPED").gameObject;
            tile.Selected.SetActive(false);
            // The favourites star is a child Button with an Image, set into the tile's
            // favouritesButton field by name.
            var star = Make<Button>("Favourite", go.transform);
            star.gameObject.AddComponent<Image>();
            Set(tile, "favouritesButton", star);
            // Only the default avatar tile passes edit, so only it gets an "Edit Button".
            if (edit) Make<Button>("Edit Button", go.transform);
        });

        /// <summary>The wardrobe and customiser: the male character, the avatar creator (customiser, wardrobe, favourites,
        /// apparel minting) with its editor options, tabs, tiles and buttons.</summary>
        static partial void AvatarCustomiser()
        {
            // An event system is needed for UI clicks in this scene.
            EventSystem();
            // Two pieces per clothing table and one accessory, with item 0 "None" in front of
            // each.
            var cc = Character("CustomizableCharacters", "M_Avaturn", ApparelTables(
                new[] { "Tracksuit - Top", "Neon Jacket" }, new[] { "Tracksuit - Pants", "Cargo Shorts" },
                new[] { "Tracksuit - Shoes", "High Tops" }, new[] { "Gold Chain" }));
            // One object carries all five scripts, so they can find each other on the same object.
            var creator = Make("Avatar Creator (Male)");
            var customiser = creator.AddComponent<global::AvatarCustomiser>();
            creator.AddComponent<AvatarUIUpdater>();
            var wardrobe = creator.AddComponent<WardrobeManager>();
            var apparel = creator.AddComponent<ApparelDistributer>();
            creator.AddComponent<AvatarFavouritesManager>();
            customiser.cc = cc;
            Set(customiser, "currentGender", "Male");
            // Each script gets its own List copy of the shared arrays, so a change by one script
            // leaves the others and the arrays untouched.
            Set(customiser, "metadataNames", new List<string>(AvatarTraits));
            Set(customiser, "usedUtilities", new List<string>(Utilities));
            Set(customiser, "pfpRT", new RenderTexture(256, 256, 24));
            customiser.ethnicities = new List<string>(Skins);
            customiser.backgrounds = Backgrounds();
            customiser.backgroundRenderer = Make<MeshRenderer>("Background");
            // CameraRig fills positions through its out parameter before the next line reads it.
            Set(customiser, "cameraController", CameraRig(out var positions));
            Set(customiser, "camPositions", positions);
            Set(apparel, "metadataNames", new List<string>(ApparelTraits));
            Set(apparel, "mintAmount", 1);

            var ui = Canvas("Canvas").transform;
            var tabs = Make<Tab_Manager>("Tabs", ui);
            tabs.TabParent = Make("Menus", tabs.transform);
            // The wardrobe and editor menus are children of the Tab_Manager's TabParent, the
            // wardrobe first.
            var wardrobeMenu = Make("WardrobeMenu", tabs.TabParent.transform).transform;
            var editor = Make("AvatarEditorMenu", tabs.TabParent.transform).transform;
            Set(customiser, "tabManager", tabs);
            customiser.categoryTabs = new List<Transform>();
            // Tabs appear in this order, but the numbers passed to SetCategory follow the apparel
            // table order: 0 top, 1 bottom, 2 footwear, 3 accessory. The number 4 is used for
            // avatars.
            var categories = new[] { ("Avatars", 4), ("Accessories", 3), ("Tops", 0), ("Bottoms", 1), ("Footwear", 2) };
            var tabBar = Make("CategoryTabs", ui).transform;
            foreach (var (name, category) in categories)
            {
                var tab = Make(name, tabBar).transform;
                // category is a per-iteration variable of the foreach, so each button calls
                // SetCategory with its own number, for example 2 for Footwear.
                Button("Button", tab, () => wardrobe.SetCategory(category), name);
                // The highlight starts hidden on every tab.
                Make("Button Highlight", tab).SetActive(false);
                customiser.categoryTabs.Add(tab);
            }
            // Each tuple wires two wardrobe fields built from the prefix: "upper" sets
            // upperTilePrefab and upperMenu. Renaming either field breaks the string lookup.
            foreach (var (name, prefab, menu) in new[] { ("upper", Tile<AppUpperButton>("Upper Tile", NFTTypes.App_Upper), "Tops"),
                ("lower", Tile<AppLowerButton>("Lower Tile", NFTTypes.App_Lower), "Bottoms"), ("footwear", Tile<FootwearButton>("Footwear Tile", NFTTypes.Footwear), "Footwear"),
                ("accessory", Tile<AccessoryButton>("Accessory Tile", NFTTypes.Accessory), "Accessories"), ("avatar", Tile<AvatarButton>("Avatar Tile", NFTTypes.Avatar), "Avatars") })
            {
                Set(wardrobe, name + "TilePrefab", prefab);
                Set(wardrobe, name + "Menu", Make(menu, wardrobeMenu).transform);
            }
            // This is the only tile built with edit, so only default avatars get the Edit Button.
            Set(wardrobe, "defaultAvatarTilePrefab", Tile<AvatarButton>("Default Avatar Tile", NFTTypes.Avatar, true));
            var utilities = Make<AvatarUtilityPanel>("Utilities", wardrobeMenu);
            Set(wardrobe, "avatarUtilityPanel", utilities);

            // Mint lives in the editor menu, while Save and Back sit on the canvas itself, outside
            // the tab menus.
            var mint = Button("MintButton", editor, customiser.MintAvatar, "Mint Avatar").gameObject;
            var save = Button("SaveButton", ui, wardrobe.UpdateNFTDataOnClick, "Save");
            // Save and its "Changes not saved" note both start hidden.
            Label("ApparelChangedText", save.transform, "Changes not saved").gameObject.SetActive(false);
            save.gameObject.SetActive(false);
            var back = Button("BackButton", ui, customiser.BackButtonPress, "Back").gameObject;
            Make<QuitGameManager>("QuitGameManager");  // Back outside the editor finds it by name
            // Chained assignment gives the customiser and the wardrobe the very same mint and save
            // objects.
            customiser.mintButton = wardrobe.mintButton = mint;
            customiser.saveButton = wardrobe.saveButton = save.gameObject;
            wardrobe.backButton = back;
            // uiHider starts inactive.
            customiser.uiHider = Make("UIHider", ui);
            customiser.uiHider.SetActive(false);
            // The minting panel starts hidden. Its one label is handed to both the customiser and
            // the wardrobe, so both write the same text.
            var minting = Make("MintingPanel", ui);
            var mintingText = Label("MintingText", minting.transform);
            minting.SetActive(false);
            Set(customiser, "mintingText", mintingText);
            Set(wardrobe, "mintingText", mintingText);

            // The skin picker's texture names line up by index with the avatar manager's Skin_1 to
            // Skin_3 lists.
            customiser.skinTextureOptions = PickerOption("Skin", editor, Option_Picker.Type.Texture, "Skin_1", "Skin_2", "Skin_3");
            // Fatness has no script setter; the slider only writes shp_body_fat.
            customiser.fatnessOptions = SliderOption("Fatness", editor, "shp_body_fat");
            customiser.muscleOptions = SliderOption("Muscle", editor, "shp_body_muscular", customiser.SetMuscle);
            customiser.wrinkleOptions = SliderOption("Wrinkles", editor, "_Wrinkles", customiser.SetWrinkles);
            customiser.tattooOptions = PickerOption("Tattoo", editor, Option_Picker.Type.Texture, "None", "Tribal");
            // Each tuple makes a slider named after the field and sets the customiser field field
            // + "Options". For example, "jawHeight" gives jawHeightOptions, bound to
            // mod_jaw_height and SetJawHeight.
            foreach (var (field, property, setter) in new (string, string, UnityAction)[] {
                ("jawHeight", "mod_jaw_height", customiser.SetJawHeight), ("jawWidth", "mod_jaw_width", customiser.SetJawWidth),
                ("underbite", "mod_underbite", customiser.SetUnderbite), ("chinSize", "mod_chin_size", customiser.SetChinSize),
                ("chinWidth", "mod_chin_width", customiser.SetChinWidth), ("chinHeight", "mod_chin_height", customiser.SetChinHeight),
                ("eyeSize", "mod_eyes_size", customiser.SetEyeSize), ("eyeHeight", "mod_eyes_height", customiser.SetEyeHeight),
                ("eyeDepth", "mod_eyes_deptht", customiser.SetEyeDepth), ("eyeNarrow", "mod_eyes_narrow", customiser.SetEyeNarrow),
                ("mouthSize", "mod_mouth_size", customiser.SetMouthSize), ("mouthHeight", "mod_mouth_height", customiser.SetMouthHeight),
                ("noseSize", "mod_nose_size", customiser.SetNoseSize), ("noseCurve", "mod_nose_curve", customiser.SetNoseCurve),
                ("noseDepth", "mod_nose_tip", customiser.SetNoseDepth), ("noseTip", "mod_nose_tip_angle", customiser.SetNoseTip),
                ("eyebrowHeight", "mod_brow_height", customiser.SetEyebrowHeight) })
                Set(customiser, field + "Options", SliderOption(field, editor, property, setter));
            // The eye colour option is an Option_Color_Picker object.
            var eyeColour = Make<Option_Color_Picker>("EyeColour", editor);
            eyeColour.HueSlider = eyeColour.gameObject.AddComponent<Slider>();  // the picker's serialized hue slider, there from the load
            customiser.eyeColourOptions = eyeColour.gameObject;
            customiser.eyebrowStyleOptions = PickerOption("EyebrowStyle", editor, Option_Picker.Type.Blendshape, "brow_0", "brow_1", "brow_2");
            customiser.hairStyleOptions = PickerOption("HairStyle", editor, Option_Picker.Type.Blendshape, "hair_0", "hair_1", "hair_2");
            customiser.facialHairOptions = PickerOption("FacialHair", editor, Option_Picker.Type.Blendshape, "beard_0", "beard_1", "beard_2");
            // Hair colour is a stepper that also carries an Option_Color_Picker on the same
            // object.
            customiser.hairColourOptions = Stepper("HairColour", editor, customiser.DeccrementHairColour, customiser.IncrementHairColour, "Black");
            customiser.hairColourOptions.AddComponent<Option_Color_Picker>();
            // The background stepper starts at "Blue", the first of Backgrounds().
            customiser.backgroundUI = Stepper("Background", editor, customiser.DecrementBackground, customiser.IncrementBackground, "Blue");
            // The four clothing option fields get empty objects named upperClothing,
            // lowerClothing, footwear and accessory.
            foreach (var name in new[] { "upperClothing", "lowerClothing", "footwear", "accessory" }) Set(customiser, name + "Options", Make(name, editor));
            // Gender needs the male character's parent and the shared tabs, so it runs after both
            // exist.
            Gender(customiser, tabs, editor);
            editor.gameObject.SetActive(false);  // the scene opens on its first tab, the wardrobe; Edit or a first mint's defaults open the editor
        }

        /// <summary>What the male creator's SwapGender switches to: the female character beside the male one and the female
        /// creator (both off), which share the creator's tabs; and the editor's gender button.</summary>
        static void Gender(global::AvatarCustomiser male, Tab_Manager tabs, Transform editor)
        {
            // The female character goes under the male character's parent and starts inactive.
            var character = Make<CharacterCustomization>("F_Avaturn", male.cc.transform.parent);
            character.gameObject.SetActive(false);
            // The female creator starts inactive.
            var creator = Make("Avatar Creator (Female)");
            var female = creator.AddComponent<global::AvatarCustomiser>();
            creator.SetActive(false);
            female.cc = character;
            Set(female, "currentGender", "Female");
            // Both creators share one Tab_Manager.
            Set(female, "tabManager", tabs);
            // Each creator records its own avatar, the other creator's object and the other
            // avatar. The two sides mirror each other, so a change to one side needs the matching
            // change on the other.
            Set(female, "avatar", character.gameObject);
            Set(female, "oppositeGenderGenerator", male.gameObject);
            Set(female, "oppositeGenderAvatar", male.cc.gameObject);
            Set(male, "avatar", male.cc.gameObject);
            Set(male, "oppositeGenderGenerator", creator);
            Set(male, "oppositeGenderAvatar", character.gameObject);
            // Only the male creator gets a gender button here, calling its SwapGender.
            Button("GenderButton", editor, male.SwapGender, "Female");
        }

        /// <summary>The admin generator: male and female generators (the female one off), their character and the mint UI.</summary>
        static partial void AvatarGeneration()
        {
            // The generator scene needs its own event system for its buttons.
            EventSystem();
            // The generator's tables hold more pieces than the customiser's, still with "None" at
            // item 0 of each.
            var cc = Character("CustomizableCharacters", "M_Generator", ApparelTables(
                new[] { "Tracksuit - Top", "Shirt", "Neon Jacket", "Hoodie" }, new[] { "Tracksuit - Pants", "Shorts", "Cargo Shorts" },
                new[] { "Tracksuit - Shoes", "Slides", "High Tops" }, new[] { "Gold Chain", "Cap" }));
            var ui = Canvas("Canvas").transform;
            var buttons = Make("Buttons", ui);
            // The female generator is made before the male one and starts inactive; only its
            // gender and its link back to the male are set.
            var female = Make("Avatar Generator (Female)");
            var femaleGenerator = female.AddComponent<AvatarGenerator>();
            female.SetActive(false);
            var male = Make("Avatar Generator (Male)");
            var generator = male.AddComponent<AvatarGenerator>();
            var apparel = male.AddComponent<ApparelDistributer>();
            // All the following fields go on the male generator.
            generator.cc = cc;
            Set(apparel, "metadataNames", new List<string>(ApparelTraits));
            Set(generator, "currentGender", "Male");
            Set(femaleGenerator, "currentGender", "Female");
            Set(generator, "oppositeGenderGenerator", female);
            Set(femaleGenerator, "oppositeGenderGenerator", male);
            Set(generator, "metadataNames", new List<string>(AvatarTraits));
            Set(generator, "usedUtilities", new List<string>(Utilities));
            Set(generator, "ethnicities", new List<string>(Skins));
            // Backgrounds() gives fresh materials, separate from the customiser's.
            Set(generator, "backgrounds", Backgrounds());
            Set(generator, "backgroundRenderer", Make<MeshRenderer>("Background"));
            Set(generator, "pfpRT", new RenderTexture(256, 256, 24));
            Set(generator, "cameraController", CameraRig(out var positions));
            Set(generator, "camPositions", positions);
            Set(generator, "pfpTexture", Make<RawImage>("PFP Texture", ui).gameObject);
            Set(generator, "UI_Object", ui.gameObject);
            Set(generator, "loadingText", Label("LoadingText", ui, "Loading...").gameObject);
            Set(generator, "buttons", buttons);
            // buttons_opposite is an empty object beside the male buttons.
            Set(generator, "buttons_opposite", Make("Buttons (Female)", ui));
            Button("GenerateButton", buttons.transform, generator.GenerateSingleAvatar, "Generate");
            // Mint starts non-interactable, while Generate is usable at once.
            Button("MintButton", buttons.transform, generator.MintAvatar, "Mint").interactable = false;
            // Each label is named after the generator field it fills.
            foreach (var name in new[] { "avatarsGeneratedText", "malesGeneratedText", "femalesGeneratedText", "currentAvatarIndexText" })
                Set(generator, name, Label(name, ui));
            // The minting panel starts hidden, with its label set on the generator.
            var minting = Make("MintingPanel", ui);
            Set(generator, "mintingText", Label("MintingText", minting.transform));
            minting.SetActive(false);

            // The options root is a scene object outside the canvas.
            var options = Make("Options").transform;
            Set(generator, "skinTextureOptions", PickerOption("Skin", options, Option_Picker.Type.Texture, "Skin_1", "Skin_2", "Skin_3"));
            Set(generator, "headTattooOptions", PickerOption("HeadTattoo", options, Option_Picker.Type.Texture, "None", "Tribal"));
            Set(generator, "bodyTattooOptions", PickerOption("BodyTattoo", options, Option_Picker.Type.Texture, "None", "Sleeve"));
            Set(generator, "eyeColourOptions", Make<Option_Color_Picker>("EyeColour", options).gameObject);
            Set(generator, "hairColourOptions", Make<Option_Color_Picker>("HairColour", options).gameObject);
            // Each pair gives the field prefix and the blend property. The prefix is "wrinkle",
            // not "wrinkles", so the field is wrinkleOptions.
            foreach (var (field, property) in new[] { ("fatness", "shp_body_fat"), ("muscle", "shp_body_muscular"), ("wrinkle", "_Wrinkles"),
                ("jawHeight", "mod_jaw_height"), ("jawWidth", "mod_jaw_width"), ("underbite", "mod_underbite"), ("chinSize", "mod_chin_size"),
                ("chinWidth", "mod_chin_width"), ("chinHeight", "mod_chin_height"), ("eyeSize", "mod_eyes_size"), ("eyeHeight", "mod_eyes_height"),
                ("eyeDepth", "mod_eyes_deptht"), ("eyeNarrow", "mod_eyes_narrow"), ("mouthSize", "mod_mouth_size"), ("mouthHeight", "mod_mouth_height"),
                ("noseSize", "mod_nose_size"), ("noseCurve", "mod_nose_curve"), ("noseDepth", "mod_nose_tip"), ("noseTip", "mod_nose_tip_angle"),
                ("eyebrowHeight", "mod_brow_height") })
            {
                // These are bare Option_Slider objects with only a property and a type set; no
                // Slider child is made.
                var option = Make<Option_Slider>(field, options);
                option.Property.propertyName = property;
                // Only the wrinkle option is Scalar, as it drives _Wrinkles; every other option is
                // a Blendshape.
                option.CustomizationType = field == "wrinkle" ? Option_Slider.Type.Scalar : Option_Slider.Type.Blendshape;
                Set(generator, field + "Options", option.gameObject);
            }
        }

        /// <summary>The external games library (Home): HubManager with one library game, the library, info, downloads,
        /// installer and my-games pages, and the game's download button.</summary>
        static partial void HomeAvatar(Transform ui, Transform menu, Transform canvas)
        {
            // One library game. GamePath is BaseUrl joined by plain concatenation, so BaseUrl must
            // end with its separator for the path to be well formed.
            var game = new GameInstallationData { GameName = "Tiny Quest", GameDescription = "A tiny quest.", GameFeatures = "Single player",
                GamePath = Game.Backend.BaseUrl + "games/tinyquest.zip", FileExtension = "tinyquest.zip",
                InstalledFileDirectory = @"\Tiny Quest", InstalledFileName = "tinyquest.sh" };
            // HubManager's local library list is set by field name and holds only this game.
            var hub = Make<HubManager>("HubManager");
            Set(hub, "AllGamesInLibraryLocal", new List<GameInstallationData> { game });
            // The images are tied to the game only by the matching GameName, so both names must
            // stay equal.
            hub.AllGameImages = new List<GameImages> { new GameImages { GameName = game.GameName, GameImageCover = new Texture2D(8, 8),
                GamePlayImages = new Texture[] { new Texture2D(8, 8) } } };
            // All five pages are children of the HomeUIManager object under "UI".
            var manager = Make<HomeUIManager>("Game Library", ui);
            var root = manager.transform;
            var library = Make<GamesLibraryPage>("GamesLibrary", root);
            Set(library, "GameListHolder", Make("List", library.transform).transform);
            // MakePrefab runs the setup on a new object; GetComponent then fetches the
            // LibrarySelectButton that Listing added.
            Set(library, "LibraryGameButton", SceneManager.MakePrefab("Library Tile", go => Listing<LibrarySelectButton>(go, "StartButton")).GetComponent<LibrarySelectButton>());;
            // A download button for the library game, with Download and Play buttons, which it
            // finds by GameName.
            var download = Make("Download Tiny Quest", library.transform).AddComponent<GameDownloadButton>();
            Listing(download, "DownloadButton", "PlayButton");
            Set(download, "GameName", game.GameName);
            var info = Make<GameInfoPanel>("GameInfo", root);
            // The info panel's listing is a child GameListing with the title, image and no named
            // buttons.
            Set(info, "gameListing", Listing(Make<GameListing>("Listing", info.transform)));
            var downloads = Make<GameDownloadsPage>("Downloads", root);
            Set(downloads, "GameListHolder", Make("List", downloads.transform).transform);
            // Each download row prefab carries four buttons: Download, Pause, Cancel and Install.
            Set(downloads, "DownloadUI", SceneManager.MakePrefab("Download Row", go => Listing<GameDownloadUI>(go, "DownloadButton", "PauseButton", "CancelButton", "InstallButton")).GetComponent<GameDownloadUI>());
            var installer = Make<InGameInstallerPage>("Installer", root);
            // The install panel is a Fader screen that starts inactive, and the installer takes
            // its Fader.
            var panel = Screen("InstallPanel", installer.transform, false);
            Set(installer, "GamePanel", panel.GetComponent<Fader>());
            Set(installer, "MessageText", Label("Message", panel.transform));
            // Yes and No get no click action here.
            Set(installer, "YesButton", Button("YesButton", panel.transform, null, "Yes"));
            Set(installer, "NoButton", Button("NoButton", panel.transform, null, "No"));
            var mine = Make<MyGamesPage>("MyGames", root);
            Set(mine, "GameListHolder", Make("List", mine.transform).transform);
            // Each my-games tile has Start and MoreInfo buttons.
            Set(mine, "GameListingPrefab", SceneManager.MakePrefab("Game Tile", go => Listing<GameButton>(go, "StartButton", "MoreInfoButton")).GetComponent<GameButton>());
        }

        /// <summary>A game listing's title text, image and the named buttons (with their labels).</summary>
        static T Listing<T>(T listing, params string[] buttons) where T : GameListing
        {
            // The title and image fields are set by name on the listing.
            Set(listing, "GameTitleText", Label("GameTitleText", listing.transform));
            Set(listing, "GameImage", Make<RawImage>("GameImage", listing.transform));
            // Each button's field and object share its name, and its label drops "Button":
            // "MoreInfoButton" is labelled "MoreInfo".
            foreach (var name in buttons) Set(listing, name, Button(name, listing.transform, null, name.Replace("Button", "")));
            return listing;
        }
        /// <summary>
        /// Adds T to the object first, then wires it as above.
        /// </summary>
        static T Listing<T>(GameObject go, params string[] buttons) where T : GameListing => Listing(go.AddComponent<T>(), buttons);
    }
}
