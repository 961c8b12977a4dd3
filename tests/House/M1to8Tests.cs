/*
 * Exercises the house-scene features from end to end: achievements and trophies, the compendium,
 * the upgrade tree, house rooms, decor, pet looks, character choice and map choice. Each test
 * builds its scene from components whose private fields are filled by name through Engine.Set,
 * then calls Engine.Load and steps frames. It acts through the components' public methods or a
 * "Back" press and reads the wired fields back. Most tests then call Relaunch and build the same
 * scene again, so their second half checks what the first half saved. Menus come from Menu and
 * start inactive behind a fade, and tests step frames after OpenMenu before reading their
 * children.
 */
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Elvinor.FrogeSurvivors.Tests {
    public class M1to8Tests : GameTest {
        // ---- what the house scene holds ----

        private static T Asset<T>(params (string field, object value)[] a_fields) where T : ScriptableObject {
            // Creates the asset and sets each (field, value) pair in the order given. The names
            // are the asset's own serialized field names, so a rename there is not caught by the
            // compiler.
            T asset = ScriptableObject.CreateInstance<T>();
            foreach (var (field, value) in a_fields) { Engine.Set(asset, field, value); }
            return asset;
        }

        private static TMP_Text Text(string a_name, Transform a_parent) { return Scene<TextMeshProUGUI>(a_name, a_parent); }

        private static Image Img(string a_name, Transform a_parent) { return Scene<Image>(a_name, a_parent); }

        /// <summary>
        /// Builds a Button whose image is an Image on the same object, set before UIButtonJuice is
        /// added, and returns the juice. Callers that need the Button take it back with
        /// GetComponent&lt;Button&gt;().
        /// </summary>
        private static UIButtonJuice Juice(string a_name, Transform a_parent) {
            Button button = Scene<Button>(a_name, a_parent);
            button.image = button.gameObject.AddComponent<Image>();
            return button.gameObject.AddComponent<UIButtonJuice>();
        }

        /// <summary>The pause menu every house panel asks before closing, and the event system.</summary>
        private static PauseMenu Pause() {
            // The settings menu hangs under the pause menu, and its roots are children of it, so
            // they follow its active state.
            Scene<EventSystem>();
            PauseMenu pause = Scene<PauseMenu>();
            SettingsMenu settings = Scene<SettingsMenu>("Settings", pause.transform);
            // Every slider, toggle and dropdown field of the settings menu gets its own child
            // object, named after the field it fills.
            foreach (string slider in new[] { "soundEffectsSlider", "musicSlider", "attackTransparencySlider" }) { Engine.Set(settings, slider, Scene<Slider>(slider, settings.transform)); }
            foreach (string toggle in new[] { "fullscreenToggle", "vsyncToggle", "plantWeaponsFirstToggle", "manualAimToggle", "mouseMovementToggle", "arachnophobiaToggle", "damageNumbersToggle", "dataOptInToggle" }) { Engine.Set(settings, toggle, Scene<Toggle>(toggle, settings.transform)); }
            foreach (string dropdown in new[] { "resolutionDropdown", "gameSpeedDropdown" }) { Engine.Set(settings, dropdown, Scene<TMP_Dropdown>(dropdown, settings.transform)); }
            Engine.Set(pause, "settingsRoot", settings.gameObject);
            Engine.Set(pause, "canvasRoot", Engine.SceneObject("PauseCanvas", pause.transform));
            Engine.Set(pause, "mainRoot", Engine.SceneObject("PauseMain", pause.transform));
            return pause;
        }

        /// <summary>
        /// Each menu gets a FadeChildUI and starts inactive, so it only shows through OpenMenu.
        /// </summary>
        private static T Menu<T>(string a_name = null) where T : Component {
            T menu = Scene<T>(a_name);
            menu.gameObject.AddComponent<FadeChildUI>();
            menu.gameObject.SetActive(false);
            return menu;
        }

        /// <summary>
        /// Registers the given stat upgrades, loads, and only then adds gems, so a_gems comes on
        /// top of any currency loaded from the save. With 0 the loaded amount stays as it is: M5
        /// reads 50 back after a Relaunch with Gems(0).
        /// </summary>
        private static PersistentUpgrades Gems(int a_gems, params PersistentStatUpgrade[] a_upgrades) {
            PersistentUpgrades upgrades = Scene<PersistentUpgrades>();
            Engine.Set(upgrades, "upgradeProps", a_upgrades);
            Engine.Load();
            if (a_gems > 0) { upgrades.ChangeCurrency(a_gems); }
            return upgrades;
        }

        // ---- M1 ----

        private static readonly Sprite s_complete = new Sprite(), s_incomplete = new Sprite();

        /// <summary>
        /// An achievement button prefab: icon and text as children, the button image on the prefab
        /// itself, and s_complete / s_incomplete as the done and not-done sprites. Those are
        /// distinct instances, so the asserts can tell by identity which one a button chose.
        /// </summary>
        private static AchievementDisplayButton CheevoButtonPrefab() {
            AchievementDisplayButton button = Engine.Prefab("CheevoButton").AddComponent<AchievementDisplayButton>();
            Engine.Set(button, "iconImage", Img("Icon", button.transform));
            Engine.Set(button, "buttonImage", button.gameObject.AddComponent<Image>());
            Engine.Set(button, "achievementText", Text("Text", button.transform));
            Engine.Set(button, "buttonCompleteUISprite", s_complete);
            Engine.Set(button, "buttonIncompleteUISprite", s_incomplete);
            return button;
        }

        /// <summary>
        /// requireTotalNumUnlocks is true exactly when no achievement is linked, and
        /// a_requiredUnlocks is then the count to reach. The trophy test expects Trophy(null, 1) to
        /// stand after one completion and Trophy(null, 2) not to.
        /// </summary>
        private static AchievementTrophy Trophy(AchievementInstance a_linked, int a_requiredUnlocks = 0) {
            AchievementTrophy trophy = Scene<AchievementTrophy>();
            Engine.Set(trophy, "linkedAchievement", a_linked);
            Engine.Set(trophy, "requireTotalNumUnlocks", a_linked == null);
            Engine.Set(trophy, "requiredNumAchievements", a_requiredUnlocks);
            Engine.Set(trophy, "trophyObject", Engine.SceneObject("Trophy", trophy.transform));
            return trophy;
        }

        [Fact]
        public void M1_AchievementsMenuPostRunPanelAndTrophies() {
            // The run: the achievement earned shows as the latest one and on the post-run panel.
            Pause();
            // Two achievements are registered. Only HitlessRun is completed in this run;
            // Catch50Fish carries the reward name that the house half reads later.
            AchievementTracker tracker = Tracker(Cheevo(Achievement.HitlessRun, "Win without a hit"), Cheevo(Achievement.Catch50Fish, "Catch 50 fish", a_reward: "Finn"));
            RunAchievementHolder holder = Scene<RunAchievementHolder>();
            Engine.Set(holder, "achievementUnlockedFeedbacks", Scene<MMF_Player>("Popup", holder.transform));
            Engine.Set(holder, "achievementBodyDisplay", Text("PopupText", holder.transform));
            PostGameAchievementsDisplay panel = Scene<PostGameAchievementsDisplay>();
            Engine.Set(panel, "buttonPrefab", CheevoButtonPrefab());
            Engine.Set(panel, "displayRoot", Engine.SceneObject("PanelRoot", panel.transform));
            Engine.Set(panel, "buttonParent", Engine.SceneObject("Buttons", Engine.Get<GameObject>(panel, "displayRoot").transform).transform);
            Engine.Set(panel, "parentCanvasGroup", Scene<CanvasGroup>("WinScreen"));
            AchievementDisplay latest = Scene<AchievementDisplay>();
            Engine.Set(latest, "rootUI", Engine.SceneObject("LatestRoot", latest.transform));
            Engine.Set(latest, "achievementBody", Text("LatestText", latest.transform));
            // The latest-achievement display is inactive while the achievement is completed and is
            // enabled only afterwards. The check therefore covers showing an achievement earned
            // before the display was on.
            latest.gameObject.SetActive(false);
            Engine.Load();
            Engine.Step();

            tracker.CompleteAchievement(Achievement.HitlessRun);
            latest.gameObject.SetActive(true);
            Assert.Equal("Win without a hit", Engine.Get<TMP_Text>(latest, "achievementBody").text);
            // One button appears for the one achievement earned this run, and the win screen's
            // canvas group stops taking input while the panel is open. Back closes the panel and
            // gives input back.
            panel.TryShow();
            Assert.Equal(1, Engine.Get<Transform>(panel, "buttonParent").childCount);
            Assert.False(Engine.Get<CanvasGroup>(panel, "parentCanvasGroup").interactable);
            Engine.Press("Back");
            Assert.False(panel.IsOpened);
            Assert.True(Engine.Get<CanvasGroup>(panel, "parentCanvasGroup").interactable);
            NoErrors();

            // The house, on a new launch: its trophy stands and the menu lists the achievements.
            Relaunch();
            // After Relaunch the same achievement is made again and linked to a trophy. Nothing
            // completes it in this half, so the active trophy object must come from the completion
            // saved in the first half.
            AchievementInstance hitless = Cheevo(Achievement.HitlessRun, "Win without a hit");
            Pause();
            Tracker(hitless, Cheevo(Achievement.Catch50Fish, "Catch 50 fish", a_reward: "Finn"));
            AchievementsMenu menu = Menu<AchievementsMenu>();
            AchievementInfoDisplay info = Scene<AchievementInfoDisplay>("Info", menu.transform);
            Engine.Set(info, "icon", Img("InfoIcon", info.transform));
            Engine.Set(info, "achievementText", Text("InfoText", info.transform));
            Engine.Set(menu, "displayInfo", info);
            Engine.Set(menu, "buttonPrefab", CheevoButtonPrefab());
            Engine.Set(menu, "buttonParent", Engine.SceneObject("Buttons", menu.transform).transform);
            AchievementTrophy won = Trophy(hitless);
            Engine.Load();
            Engine.Step();
            Assert.True(Engine.Get<GameObject>(won, "trophyObject").activeSelf);

            menu.OpenMenu();
            Engine.StepSeconds(0.5f);
            AchievementDisplayButton[] shown = menu.GetComponentsInChildren<AchievementDisplayButton>();
            // The buttons follow the tracker's order: HitlessRun is done and gets the complete
            // sprite, and Catch50Fish gets the incomplete one. The first button is selected in the
            // event system on open.
            Assert.Equal(new[] { s_complete, s_incomplete }, shown.Select(b => Engine.Get<Image>(b, "buttonImage").sprite));
            Assert.Same(shown[0].gameObject, EventSystem.current.currentSelectedGameObject);
            // Hovering an unfinished achievement shows s_blocked rather than its icon. Its reward
            // is listed on a line under the bold name.
            shown[1].OnHovered();
            Assert.Same(s_blocked, Engine.Get<Image>(info, "icon").sprite);
            Assert.Equal("<b>Catch 50 fish</b>\nUnlocks: Finn\n", Engine.Get<TMP_Text>(info, "achievementText").text);
            NoErrors();
        }

        // ---- M2 ----

        private static readonly Sprite s_entrySprite = new Sprite();

        /// <summary>
        /// Every entry shares one sprite, Legendary rarity and Spring season, and its name and
        /// description are built from the enum name. This lets M2 predict each text field.
        /// </summary>
        private static CompendiumEntryProps Entry(CompendiumEntry a_id) {
            return Asset<CompendiumEntryProps>(("entryName", a_id.ToString()), ("entryID", a_id), ("entryRarity", EntryRarity.Legendary),
                ("entrySeason", EntrySeason.Spring), ("entrySprite", s_entrySprite), ("entryDescription", "Found in " + a_id));
        }

        /// <summary>The compendium tracker with every entry, and the achievements its fill checks read.</summary>
        private static CompendiumTracker Compendium(out Dictionary<CompendiumEntry, CompendiumEntryProps> a_entries) {
            // Only the achievements that filling the compendium can complete are registered, each
            // titled with its enum name.
            Tracker(new[] { Achievement.AllSpringFish, Achievement.AllSummerFish, Achievement.AllAutumnFish, Achievement.AllWinterFish, Achievement.AllOre, Achievement.CompleteCompendium }
                .Select(a => Cheevo(a, a.ToString())).ToArray());
            // One entry per CompendiumEntry value except None, keyed by its id, so tests can pick
            // the asset for any entry.
            a_entries = System.Enum.GetValues<CompendiumEntry>().Where(e => e != CompendiumEntry.None).ToDictionary(e => e, Entry);
            CompendiumTracker tracker = Scene<CompendiumTracker>();
            Engine.Set(tracker, "compendiumEntryList", a_entries.Values.ToList());
            return tracker;
        }

        [Fact]
        public void M2_CompendiumFillsAndIsBrowsed() {
            Pause();
            CompendiumTracker tracker = Compendium(out var entries);
            CompendiumMenu menu = Menu<CompendiumMenu>();
            // Two options only: Can, which the test fills, and Perch, which stays empty. Each
            // option's Image is what shows the filled state.
            CompendiumInfoOption[] options = new[] { CompendiumEntry.Can, CompendiumEntry.Perch }.Select(e => {
                CompendiumInfoOption option = Scene<CompendiumInfoOption>(e.ToString(), menu.transform);
                Engine.Set(option, "entryProps", entries[e]);
                return Engine.Set(option, "entryImage", option.gameObject.AddComponent<Image>());
            }).ToArray();
            CompendiumInfoDisplay info = Scene<CompendiumInfoDisplay>("Info", menu.transform);
            foreach (string text in new[] { "entryNameDisplay", "entryRarityDisplay", "entrySeasonDisplay", "entryDescriptionDisplay" }) { Engine.Set(info, text, Text(text, info.transform)); }
            Engine.Set(info, "entrySprite", Img("InfoSprite", info.transform));
            menu.onEntryHovered.AddListener(info.UpdateEntryInfo);
            Engine.Load();

            // Can is filled before the menu ever opens, so the options must show it on the first
            // open.
            tracker.FillEntry(CompendiumEntry.Can);
            // Hidden while fading in, the panel still opens on the next try.
            menu.OpenMenu();
            Engine.Step();
            menu.gameObject.SetActive(false);
            menu.OpenMenu();
            Engine.StepSeconds(0.5f);
            // The option colour is the filled state: white for Can and black for the
            // still-unfilled Perch. Hovering Perch also hides its name and darkens the info
            // sprite.
            Assert.Equal(new[] { Color.white, Color.black }, options.Select(o => o.GetComponent<Image>().color));
            options[1].OnHover();
            Assert.Equal("???", Engine.Get<TMP_Text>(info, "entryNameDisplay").text);
            Assert.Equal(Color.black, Engine.Get<Image>(info, "entrySprite").color);
            options[0].OnHover();
            // The four texts come straight from the Entry asset: name and description from the
            // enum name, rarity and season from the shared values.
            Assert.Equal(new[] { "Can", "Legendary", "Spring", "Found in Can" },
                new[] { "entryNameDisplay", "entryRarityDisplay", "entrySeasonDisplay", "entryDescriptionDisplay" }.Select(t => Engine.Get<TMP_Text>(info, t).text));
            Engine.StepSeconds(0.2f);
            Engine.Press("Back");
            Assert.False(menu.IsOpened);
            NoErrors();

            Relaunch();
            // The tracker is rebuilt and nothing is filled, so Can's completion must come from the
            // save while Perch stays empty.
            CompendiumTracker saved = Compendium(out _);
            Engine.Load();
            Assert.True(saved.IsComplete(CompendiumEntry.Can));
            Assert.False(saved.IsComplete(CompendiumEntry.Perch));
        }

        // ---- M4 ----

        private static HouseRoomBehaviour Room(int a_id, int a_runs, HouseRoomBehaviour a_child = null, bool a_secret = false) {
            // A room whose four part objects are children named after the fields they fill, with a
            // build feedback whose plays are counted. Secret rooms and child rooms are set through
            // the matching fields.
            HouseRoomBehaviour room = Scene<HouseRoomBehaviour>("Room" + a_id);
            Engine.Set(room, "roomId", a_id);
            Engine.Set(room, "numRunsToUnlock", a_runs);
            Engine.Set(room, "secretRoom", a_secret);
            Engine.Set(room, "childRoom", a_child);
            foreach (string part in new[] { "roomInConstruction", "roomBuilt", "linkedUnlocker", "roomBlockerColliders" }) { Engine.Set(room, part, Engine.SceneObject(part, room.transform)); }
            Engine.Set(room, "roomBuildFeedbacks", Scene<MMF_Player>("BuildFeedbacks", room.transform));
            return room;
        }

        /// <summary>
        /// The active flags of the four parts, always in the order construction, built, unlocker,
        /// blockers; every Shown assertion below follows this order.
        /// </summary>
        private static bool[] Shown(HouseRoomBehaviour a_room) {
            return new[] { "roomInConstruction", "roomBuilt", "linkedUnlocker", "roomBlockerColliders" }.Select(p => Engine.Get<GameObject>(a_room, p).activeSelf).ToArray();
        }

        [Fact]
        public void M4_HouseRoomsUnlockWithRunsAndAreBuilt() {
            // Two rounds are played and saved on a first launch, so the rooms built after Relaunch
            // see two runs.
            PersistentUpgrades upgrades = Gems(0);
            upgrades.AddRoundPlayed();
            upgrades.AddRoundPlayed();
            Relaunch();

            Gems(0);
            // The kitchen needs 2 runs and so is reached, while the attic needs 5 and is not.
            // Upstairs needs 99 and is the kitchen's child room.
            HouseRoomBehaviour upstairs = Room(2, 99), kitchen = Room(1, 2, upstairs), attic = Room(3, 5);
            Engine.Load();
            // A reached room is under construction, with its unlocker shown and blockers off.
            // Below the run count only the blockers show, and the child room stays hidden while
            // its parent is unbuilt.
            Assert.Equal(new[] { true, false, true, false }, Shown(kitchen));
            Assert.Equal(new[] { false, false, false, true }, Shown(attic));
            Assert.False(upstairs.IsVisible);
            // Building works only for the unlocked kitchen and plays its feedback once; the locked
            // attic stays unbuilt. Upstairs then appears under construction, but its unlocker
            // stays hidden because only 2 of its 99 runs are played.
            kitchen.BuildRoom();
            attic.BuildRoom();
            Assert.True(kitchen.IsBuilt);
            Assert.Equal(1, Engine.Get<MMF_Player>(kitchen, "roomBuildFeedbacks").PlayCount);
            Assert.False(attic.IsBuilt);
            Assert.Equal(new[] { true, false, false, false }, Shown(upstairs));
            NoErrors();

            Relaunch();
            Gems(0);
            upstairs = Room(2, 99);
            kitchen = Room(1, 2, upstairs);
            Engine.Load();
            // The kitchen shows built without a BuildRoom call, from the save, and its child room
            // is visible. The two saved runs are loaded as well.
            Assert.Equal(new[] { false, true, false, false }, Shown(kitchen));
            Assert.True(upstairs.IsVisible);
            Assert.Equal(2, PersistentUpgrades.Instance.GetNumRoundsPlayed());
        }

        // ---- M5 ----

        /// <summary>One interior group: a free default rug and two rugs for sale, each with its object in the house.</summary>
        private static HouseCosmeticProps[] DecorScene(out HouseShopMenu a_shop, out DecorCosmeticObject[] a_objects) {
            // rugs[0] is free and unlocked by default, rugs[1] costs 30 and rugs[2] costs 20. All
            // three sit in one interior group, so only one can be selected at a time.
            HouseCosmeticProps[] rugs = { Asset<HouseCosmeticProps>(("unlockedByDefault", true), ("isInterior", true)),
                Asset<HouseCosmeticProps>(("cost", 30), ("displayName", "Red rug"), ("isInterior", true)),
                Asset<HouseCosmeticProps>(("cost", 20), ("displayName", "Blue rug"), ("isInterior", true)) };
            Pause();
            Tracker(Cheevo(Achievement.Buy1Decor, "Buy a decor"));
            HouseCosmeticsTracker cosmetics = Scene<HouseCosmeticsTracker>();
            Engine.Set(cosmetics, "interiorCosmeticsGroups", new[] { new HouseCosmeticGroup { groupedCosmetics = rugs } });
            // One house object per rug, in the same order as rugs, so Visible(objects) lines up
            // with the rug indexes.
            a_objects = rugs.Select(r => Engine.Set(Scene<DecorCosmeticObject>("Rug"), "cosmeticProps", r)).ToArray();
            // The shop button prefab holds every field HouseShopButton fills: texts, icon, buy
            // object, select button, and a toggle whose graphic marks the selected item.
            HouseShopButton button = Engine.Prefab("ShopButton").AddComponent<HouseShopButton>();
            Engine.Set(button, "transactionSuccessFeedbacks", button.gameObject.AddComponent<MMF_Player>());
            foreach (string text in new[] { "costDisplay", "nameDisplay", "descriptionDisplay" }) { Engine.Set(button, text, Text(text, button.transform)); }
            Engine.Set(button, "decorIcon", Img("Icon", button.transform));
            Engine.Set(button, "buyButton", Engine.SceneObject("Buy", button.transform));
            Engine.Set(button, "selectedToggleButton", Scene<Button>("Select", button.transform));
            Toggle toggle = Scene<Toggle>("Toggle", button.transform);
            toggle.graphic = toggle.gameObject.AddComponent<Image>();
            Engine.Set(button, "selectedToggle", toggle);
            a_shop = Menu<HouseShopMenu>();
            Engine.Set(a_shop, "shopButtonPrefab", button);
            Engine.Set(a_shop, "currencyDisplay", Text("Gems", a_shop.transform));
            Engine.Set(a_shop, "interiorButtonsRoot", Engine.SceneObject("Interior", a_shop.transform).transform);
            Engine.Set(a_shop, "exteriorButtonsRoot", Engine.SceneObject("Exterior", a_shop.transform).transform);
            Scene<HouseShopInitializer>();
            return rugs;
        }

        private static bool[] Visible(DecorCosmeticObject[] a_objects) { return a_objects.Select(o => o.gameObject.activeSelf).ToArray(); }

        [Fact]
        public void M5_DecorShopBuysAndChoosesDecor() {
            Gems(100);
            DecorScene(out HouseShopMenu shop, out DecorCosmeticObject[] rugs);
            Engine.Load();
            Engine.Step();
            // Before any purchase only the free default rug is shown.
            Assert.Equal(new[] { true, false, false }, Visible(rugs));
            shop.OpenMenu();
            Engine.StepSeconds(0.5f);
            HouseShopButton[] buttons = shop.GetComponentsInChildren<HouseShopButton>();
            // Only the two rugs for sale get buttons; the free default has none.
            Assert.Equal(new[] { "Red rug", "Blue rug" }, buttons.Select(b => Engine.Get<TMP_Text>(b, "nameDisplay").text));

            // With 100 gems, buying Red costs 30 (70 left) and buying Blue costs 20 (50 left).
            // Each purchase selects the rug bought, so Blue ends up shown. Pressing Red again, now
            // owned, selects it without paying, which keeps the 50.
            buttons[0].TryBuyOption();
            Engine.Step();
            buttons[1].TryBuyOption();
            Engine.Step();
            Assert.Equal(new[] { false, false, true }, Visible(rugs));
            buttons[0].TryBuyOption();
            Engine.Step();
            Assert.Equal(new[] { false, true, false }, Visible(rugs));
            Assert.Equal(new[] { true, false }, buttons.Select(b => Engine.Get<Toggle>(b, "selectedToggle").isOn));
            Assert.Equal("50", Engine.Get<TMP_Text>(shop, "currencyDisplay").text);
            Assert.True(AchievementTracker.Instance.IsComplete(Achievement.Buy1Decor));
            shop.CloseMenu();
            Engine.StepSeconds(0.5f);
            NoErrors();

            // After Relaunch no gems are added, so the Red selection, Blue's ownership and the 50
            // gems must all come from the save.
            Relaunch();
            Gems(0);
            HouseCosmeticProps[] saved = DecorScene(out shop, out rugs);
            Engine.Load();
            Engine.Step();
            Assert.Equal(new[] { false, true, false }, Visible(rugs));
            Assert.True(saved[2].saveData.unlocked);
            Assert.Equal(50, PersistentUpgrades.Instance.Currency);
            // An owned rug is chosen with fewer gems than its price.
            PersistentUpgrades.Instance.ChangeCurrency(-40);
            shop.OpenMenu();
            Engine.Step();
            // With 10 gems left, Blue (price 20) still gets selected because it is already owned.
            shop.GetComponentsInChildren<HouseShopButton>()[1].TryBuyOption();
            Assert.Equal(new[] { false, false, true }, Visible(rugs));
        }

        // ---- M6 ----

        private static PlayerPet Pet(string a_name, PetType a_type, bool a_free) { return Engine.Set(PetPrefab(a_name, a_type), "unlockedByDefault", a_free); }

        /// <summary>The pet looks menu with one option per pet, the holder and the pet walking in the house.</summary>
        private static PetCosmeticsMenu PetScene(PlayerPet[] a_pets, out HousePet a_housePet) {
            // Registers the two pet achievements and gives the holder every pet. One option per
            // pet is built under the menu, with its own buy display, cost text and select button.
            Pause();
            Tracker(Cheevo(Achievement.Buy1PetCosmetic, "Buy a pet look"), Cheevo(Achievement.Buy5PetCosmetic, "Buy five pet looks"));
            Engine.Set(Scene<SelectedPetCosmeticsHolder>(), "allPets", a_pets);
            a_housePet = Scene<HousePet>();
            // The house pet gets a Rigidbody2D, an Animator and a SpriteRenderer on its own
            // object. The tests compare that Animator's controller to tell which pet is walking.
            a_housePet.gameObject.AddComponent<Rigidbody2D>();
            a_housePet.gameObject.AddComponent<Animator>();
            a_housePet.gameObject.AddComponent<SpriteRenderer>();
            PetCosmeticsMenu menu = Menu<PetCosmeticsMenu>();
            Engine.Set(menu, "currencyDisplay", Text("Gems", menu.transform));
            PetCosmeticsInfoDisplay info = Scene<PetCosmeticsInfoDisplay>("Info", menu.transform);
            Engine.Set(info, "icon", Img("Icon", info.transform));
            Engine.Set(info, "petName", Text("Name", info.transform));
            Engine.Set(menu, "displayInfo", info);
            foreach (PlayerPet pet in a_pets) {
                PetCosmeticOptionButton option = Scene<PetCosmeticOptionButton>(pet.PetName, menu.transform);
                option.gameObject.AddComponent<Image>();
                Engine.Set(option, "petPrefab", pet);
                Engine.Set(option, "transactionSuccessFeedbacks", option.gameObject.AddComponent<MMF_Player>());
                Engine.Set(option, "selectButton", Juice("Select", option.transform).GetComponent<Button>());
                Engine.Set(option, "petIcon", Img("Icon", option.transform));
                Engine.Set(option, "buyDisplayRoot", Engine.SceneObject("Buy", option.transform));
                Engine.Set(option, "costDisplay", Text("Cost", option.transform));
                Engine.Set(option, "selectedBorder", s_complete);
                Engine.Set(option, "defaultBorder", s_incomplete);
            }
            return menu;
        }

        /// <summary>
        /// Cat and Golden Retriever are free, one per pet type. Tabby is a combat pet that must be
        /// bought.
        /// </summary>
        private static PlayerPet[] Pets() { return new[] { Pet("Cat", PetType.Combat, true), Pet("Tabby", PetType.Combat, false), Pet("Golden Retriever", PetType.Collector, true) }; }

        [Fact]
        public void M6_PetLooksAreBoughtChosenAndSetAsTheHousePet() {
            PlayerPet[] pets = Pets();
            Gems(1500);
            PetCosmeticsMenu menu = PetScene(pets, out HousePet housePet);
            Engine.Load();
            Engine.Step();
            Animator walker = housePet.GetComponent<Animator>();
            // On load the house pet uses Cat's animator controller.
            Assert.Same(pets[0].GetComponent<Animator>().runtimeAnimatorController, walker.runtimeAnimatorController);
            menu.OpenMenu();
            Engine.StepSeconds(0.5f);
            PetCosmeticOptionButton[] options = menu.GetComponentsInChildren<PetCosmeticOptionButton>();
            // Only Tabby, the one pet that is not free, shows its buy display.
            Assert.Equal(new[] { false, true, false }, options.Select(o => Engine.Get<GameObject>(o, "buyDisplayRoot").activeSelf));

            // Going from 1500 gems to 500 means Tabby costs 1000. Buying it selects it as the
            // combat pet and makes it the house pet. The borders then mark each type's selected
            // pet: Tabby for combat, Golden Retriever for collector, while Cat goes back to the
            // default border.
            options[1].OnBuy();
            Assert.Equal("500", Engine.Get<TMP_Text>(menu, "currencyDisplay").text);
            Assert.Equal(new[] { s_incomplete, s_complete, s_complete }, options.Select(o => o.GetComponent<Image>().sprite));
            Assert.Same(pets[1].GetComponent<Animator>().runtimeAnimatorController, walker.runtimeAnimatorController);
            Assert.True(AchievementTracker.Instance.IsComplete(Achievement.Buy1PetCosmetic));
            options[2].OnHover();
            Assert.Equal("Golden Retriever", Engine.Get<TMP_Text>(Engine.Get<PetCosmeticsInfoDisplay>(menu, "displayInfo"), "petName").text);
            // SetHousePetToHovered makes the last hovered option, Golden Retriever, the house pet.
            menu.SetHousePetToHovered();
            Assert.Same(pets[2].GetComponent<Animator>().runtimeAnimatorController, walker.runtimeAnimatorController);
            Engine.StepSeconds(0.2f);
            Engine.Press("Back");
            Assert.False(menu.IsOpened);
            NoErrors();

            // After Relaunch the two selected pets, the house pet, Tabby's unlock and the 500 gems
            // are all read back from the save.
            Relaunch();
            Gems(0);
            pets = Pets();
            PetScene(pets, out _);
            Engine.Load();
            SelectedPetCosmeticsHolder holder = SelectedPetCosmeticsHolder.Instance;
            Assert.Equal(new[] { "Tabby", "Golden Retriever", "Golden Retriever" }, new[] { holder.SelectedCombat, holder.SelectedCollector, holder.HousePet }.Select(p => p.PetName));
            Assert.True(holder.IsUnlocked(pets[1]));
            Assert.True(holder.HasHousePet);
            Assert.Equal(500, PersistentUpgrades.Instance.Currency);
        }

        // ---- M7 ----

        private static readonly Sprite s_frog = new Sprite(), s_sword = new Sprite(), s_gold = new Sprite();

        /// <summary>
        /// A character prefab whose child Body carries the player sprite tag and s_frog, and whose
        /// WeaponManager starts with a sword showing s_sword. The stats add 10 max health, which M7
        /// reads back as the stats text. The three sprites are distinct so that images can be
        /// compared by identity.
        /// </summary>
        private static CharacterProps Frog(Character a_character, Achievement a_unlock) {
            GameObject prefab = Engine.Prefab(a_character.ToString());
            SpriteRenderer body = Scene<SpriteRenderer>("Body", prefab.transform);
            body.sprite = s_frog;
            body.gameObject.tag = Constants.playerSpriteTag;
            PlayerWeapon sword = Engine.Prefab("Sword").AddComponent<PlayerWeapon>();
            Engine.Set(sword, "weaponSprite", s_sword);
            Engine.Set(prefab.AddComponent<WeaponManager>(), "startWeaponPrefab", sword);
            return Asset<CharacterProps>(("characterPrefab", prefab), ("character", a_character), ("unlockCondition", a_unlock),
                ("characterStats", new[] { new CustomStatOption { statToChange = StatType.MaxHealth, statValue = 10f } }));
        }

        private static CharacterSelectionHolder Characters(out CharacterProps[] a_frogs) {
            // Joe needs nothing, Penelhoppe needs WinJoe and Squeegee needs WinPenelhoppe, so
            // winning with Joe unlocks only Penelhoppe.
            a_frogs = new[] { Frog(Character.Joe, Achievement.None), Frog(Character.Penelhoppe, Achievement.WinJoe), Frog(Character.Squeegee, Achievement.WinPenelhoppe) };
            CharacterSelectionHolder holder = Scene<CharacterSelectionHolder>();
            Engine.Set(holder, "allCharacters", a_frogs);
            // The holder starts with Joe chosen. After a Relaunch this field is Joe again, so any
            // other selection can only come from the save. Engine.Set hands back the object it
            // filled.
            return Engine.Set(holder, "m_selectedCharacterProps", a_frogs[0]);
        }

        /// <summary>The character menu with one option per frog, Joe won and won at the max, Squeegee still locked.</summary>
        private static CharacterSelectRoot CharacterScene(out CharacterProps[] a_frogs, out CharacterSelectOption[] a_options, out CharacterInfoDisplay a_info) {
            Pause();
            Gems(0);
            // The achievements are titled with their enum names, which is why a locked character
            // shows "WinPenelhoppe to unlock".
            AchievementTracker tracker = Tracker(new[] { Achievement.WinJoe, Achievement.WinPenelhoppe, Achievement.MaxWinJoe, Achievement.MaxWinPenelhoppe }
                .Select(a => Cheevo(a, a.ToString())).ToArray());
            Characters(out a_frogs);
            CharacterSelectRoot menu = Menu<CharacterSelectRoot>();
            a_options = a_frogs.Select(f => {
                CharacterSelectOption option = Scene<CharacterSelectOption>(f.character.ToString(), menu.transform);
                Engine.Set(option, "characterProps", f);
                Engine.Set(option, "characterImage", Img("Image", option.transform));
                Engine.Set(option, "borderImage", Img("Border", option.transform));
                Engine.Set(option, "achievementBlockedSprite", s_blocked);
                return Engine.Set(option, "goldBorderSprite", s_gold);
            }).ToArray();
            CharacterInfoDisplay info = a_info = Scene<CharacterInfoDisplay>("Info", menu.transform);
            Engine.Set(info, "useSelectedCharacter", true);
            foreach (string image in new[] { "characterImage", "startWeaponImage" }) { Engine.Set(info, image, Img(image, info.transform)); }
            foreach (string text in new[] { "characterNameDisplay", "characterStatsDisplay" }) { Engine.Set(info, text, Text(text, info.transform)); }
            Engine.Set(info, "achievementBlockedSprite", s_blocked);
            // Both hovering and choosing an option refresh the info display.
            menu.onCharacterHovered.AddListener(info.UpdateCharacter);
            menu.onCharacterSelected.AddListener(info.UpdateCharacter);
            Engine.Load();
            Engine.Step();
            // WinJoe unlocks Penelhoppe and MaxWinJoe earns Joe the gold border. Both are
            // completed after Load but before the menu opens, and the options are expected to show
            // them on open.
            tracker.CompleteAchievement(Achievement.WinJoe);
            tracker.CompleteAchievement(Achievement.MaxWinJoe);
            menu.OpenMenu();
            Engine.StepSeconds(0.5f);
            return menu;
        }

        [Fact]
        public void M7_ChoosingACharacterIsSaved() {
            CharacterSelectRoot menu = CharacterScene(out CharacterProps[] frogs, out CharacterSelectOption[] options, out CharacterInfoDisplay info);
            options[1].OnSelected();
            Assert.Same(frogs[1], CharacterSelectionHolder.Instance.SelectedCharacterProps);
            Assert.Equal("Penelhoppe", Engine.Get<TMP_Text>(info, "characterNameDisplay").text);
            // The +10 comes from Frog's MaxHealth option: the value is wrapped in a colour tag and
            // followed by the stat's display name.
            Assert.Equal("<color=#00B000>+10</color> Max Health\n", Engine.Get<TMP_Text>(info, "characterStatsDisplay").text);
            Assert.Same(s_sword, Engine.Get<Image>(info, "startWeaponImage").sprite);
            Engine.StepSeconds(0.2f);
            // Counts onMenuClose calls to show that only the first Back closes the menu.
            int closes = 0;
            menu.onMenuClose.AddListener(() => closes++);
            Engine.Press("Back");
            Assert.False(menu.IsOpened);
            // A second press while it fades out closes nothing.
            Engine.Press("Back");
            Assert.Equal(1, closes);
            NoErrors();

            // The character is chosen again from scratch, so Penelhoppe must come back from the
            // save and override the field set to Joe.
            Relaunch();
            Gems(0);
            Characters(out frogs);
            Engine.Load();
            Engine.Step();
            Assert.Same(frogs[1], CharacterSelectionHolder.Instance.SelectedCharacterProps);
        }

        // ---- M8 ----

        [Fact]
        public void M8_ChoosingAMapStartsTheRun() {
            // The test starts in the house scene, so the later scene load shows up as a change of
            // active scene.
            Engine.OpenScene(Constants.HOUSE_MENU_SCENE_NAME);
            Pause();
            Tracker(Cheevo(Achievement.HitlessRun, "Win without a hit"));
            // The map holder sits on PersistentManagers with DontDestroyInstance, so it outlives
            // the house scene and still holds the chosen map in the first level.
            MapSelectionHolder holder = Scene<MapSelectionHolder>("PersistentManagers");
            holder.gameObject.AddComponent<DontDestroyInstance>();
            SceneTransitionPlayer transition = Scene<SceneTransitionPlayer>();
            // The fade's Animator is kept so the test can count how often its Start trigger is
            // set.
            Animator fade = Engine.Set(transition, "transitionAnimator", transition.gameObject.AddComponent<Animator>()).GetComponent<Animator>();
            // SummerI is open and loads the first level. SummerII is locked behind HitlessRun,
            // which is never completed here.
            EnemyWavesProps[] maps = { Asset<EnemyWavesProps>(("mapType", MapType.SummerI), ("sceneToLoad", Constants.FIRST_LEVEL_SCENE_NAME), ("mapSprite", s_icon), ("mapDescription", "Sunny")),
                Asset<EnemyWavesProps>(("mapType", MapType.SummerII), ("unlockCondition", Achievement.HitlessRun)) };
            MapSelectMenu menu = Menu<MapSelectMenu>();
            MapSelectOption[] options = maps.Select(m => {
                MapSelectOption option = Scene<MapSelectOption>("Map", menu.transform);
                Engine.Set(option, "mapProps", m);
                Engine.Set(option, "achievementBlockedSprite", s_blocked);
                return Engine.Set(option, "mapImage", Img("Image", option.transform));
            }).ToArray();
            MapInfoDisplay info = Scene<MapInfoDisplay>("Info", menu.transform);
            Engine.Set(info, "mapImage", Img("Image", info.transform));
            Engine.Set(info, "mapNameDisplay", Text("Name", info.transform));
            Engine.Set(info, "mapInfoDisplayDisplay", Text("About", info.transform));
            menu.onMapHovered.AddListener(info.UpdateMap);
            Engine.Load();

            menu.OpenMenu();
            Engine.StepSeconds(0.5f);
            // The locked map shows s_blocked instead of its sprite. Hovering it shows its name and
            // the title of the achievement that unlocks it.
            Assert.Equal(new[] { s_icon, s_blocked }, options.Select(o => Engine.Get<Image>(o, "mapImage").sprite));
            options[1].OnHover();
            Assert.Equal(new[] { "Summer II", "Win without a hit to unlock" }, new[] { "mapNameDisplay", "mapInfoDisplayDisplay" }.Select(t => Engine.Get<TMP_Text>(info, t).text));
            // Choosing the locked map sets no trigger. Choosing the open map twice sets Start only
            // once, so a second press during the transition does not start a second load.
            options[1].OnSelected();
            Assert.Equal(0, Engine.TriggerCount(fade, "Start"));
            options[0].OnSelected();
            options[0].OnSelected();
            Assert.Equal(1, Engine.TriggerCount(fade, "Start"));
            // The scene has not changed half a second in, and has changed by 1.1 seconds. The
            // Animator used here reports every state as one second long.
            Engine.StepSeconds(0.5f);
            Assert.Equal(Constants.HOUSE_MENU_SCENE_NAME, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Engine.StepSeconds(0.6f);
            Assert.Equal(Constants.FIRST_LEVEL_SCENE_NAME, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // The menu compares equal to null once the house scene is gone, while the persistent
            // holder keeps the map chosen.
            Assert.True(menu == null);
            Assert.Same(maps[0], MapSelectionHolder.Instance.MapWaves);
            NoErrors();
        }

        // ---- M3 ----

        private static PersistentStatUpgrade Upgrade(StatType a_stat, int a_maxTier = 3) {
            // Each tier adds 5 to the stat. The tests expect tiers to cost 10, 15 and 20, so all
            // three cost 45.
            return Asset<PersistentStatUpgrade>(("statData", new CustomStatOption { statToChange = a_stat, statValue = 5f }),
                ("maxTier", a_maxTier), ("baseCost", 10), ("costIncreasePerTier", 5));
        }

        /// <summary>
        /// A tree node with one pip Image and one icon Image per tier of its upgrade, one link
        /// image, and buy and sell buttons under a transaction root. a_sources lists the nodes that
        /// must hold a tier before this one is available.
        /// </summary>
        private static UpgradeTreeNode Node(string a_name, Transform a_tree, PersistentStatUpgrade a_data, params UpgradeTreeNode[] a_sources) {
            UpgradeTreeNode node = Scene<UpgradeTreeNode>(a_name, a_tree);
            Engine.Set(node, "upgradeData", a_data);
            Engine.Set(node, "sourceNodes", a_sources.ToList());
            Engine.Set(node, "transactionSuccessFeedbacks", Scene<MMF_Player>("Feedbacks", node.transform));
            Engine.Set(node, "nodeButton", Scene<Button>("NodeButton", node.transform));
            Engine.Set(node, "buttonImages", Enumerable.Range(0, a_data.maxTier).Select(i => Img("Pip", node.transform)).ToList());
            Engine.Set(node, "displayImages", Enumerable.Range(0, a_data.maxTier).Select(i => Img("Icon", node.transform)).ToList());
            Engine.Set(node, "linkImages", new List<Image> { Img("Link", node.transform) });
            Transform transactions = Engine.SceneObject("Transactions", node.transform).transform;
            Engine.Set(node, "transactionRoot", transactions.gameObject);
            Engine.Set(node, "buyButton", Juice("Buy", transactions));
            Engine.Set(node, "sellButton", Juice("Sell", transactions));
            return node;
        }

        /// <summary>
        /// Gems registers both upgrades with PersistentUpgrades before the tree is built, and the
        /// leaf lists the root as its source.
        /// </summary>
        private (UpgradeTree tree, UpgradeTreeNode root, UpgradeTreeNode leaf) UpgradeScene(int a_gems, PersistentStatUpgrade a_rootData, PersistentStatUpgrade a_leafData) {
            Pause();
            Gems(a_gems, a_rootData, a_leafData);
            UpgradeTree tree = Menu<UpgradeTree>();
            Engine.Set(tree, "currencyDisplay", Text("Gems", tree.transform));
            UpgradeTreePurchasePrompt prompt = Scene<UpgradeTreePurchasePrompt>("Prompt", tree.transform);
            Engine.Set(prompt, "displayRoot", Engine.SceneObject("PromptRoot", prompt.transform));
            Engine.Set(prompt, "buyButton", Juice("PromptBuy", prompt.transform).GetComponent<Button>());
            Engine.Set(prompt, "refundButton", Juice("PromptRefund", prompt.transform).GetComponent<Button>());
            Engine.Set(prompt, "nodeImage", Img("PromptImage", prompt.transform));
            foreach (string text in new[] { "statChangeDisplay", "cost", "amountDisplay" }) { Engine.Set(prompt, text, Text(text, prompt.transform)); }
            Engine.Set(tree, "purchasePrompt", prompt);
            UpgradeTreeNode root = Node("Root", tree.transform, a_rootData);
            UpgradeTreeNode leaf = Node("Leaf", tree.transform, a_leafData, root);
            Engine.Load();
            return (tree, root, leaf);
        }

        /// <summary>
        /// Reads one text field of the tree's purchase prompt.
        /// </summary>
        private static string PromptText(UpgradeTree a_tree, string a_field) {
            return Engine.Get<TMP_Text>(Engine.Get<UpgradeTreePurchasePrompt>(a_tree, "purchasePrompt"), a_field).text;
        }

        [Fact]
        public void M3_UpgradeTreeBuysAndRefundsWithGems() {
            var (tree, root, leaf) = UpgradeScene(100, Upgrade(StatType.MaxHealth), Upgrade(StatType.MoveSpeed));
            tree.OpenMenu();
            Engine.StepSeconds(0.5f);
            Assert.Equal("100", Engine.Get<TMP_Text>(tree, "currencyDisplay").text);
            // The leaf cannot be bought while its source, the root, has no tier.
            Assert.False(leaf.CanBuy());

            // Root tiers 1 and 2 cost 10 and 15, and the prompt then shows 2 of 3 and the next
            // tier's price, 20. The leaf's first tier costs 10, so 100 − 25 − 10 = 65.
            root.OnSelected();
            root.TryBuy();
            root.TryBuy();
            Assert.Equal("2 / 3", PromptText(tree, "amountDisplay"));
            Assert.Equal("20", PromptText(tree, "cost"));
            leaf.OnSelected();
            leaf.TryBuy();
            Assert.Equal("65", Engine.Get<TMP_Text>(tree, "currencyDisplay").text);
            // The root's last tier cannot go while the leaf it unlocks holds one.
            root.TryRefund();
            // The first refund returns tier 2's 15 gems. This second one is refused because the
            // root's last tier keeps the leaf unlocked, which leaves 65 + 15 = 80.
            root.TryRefund();
            Assert.Equal(80, PersistentUpgrades.Instance.Currency);
            tree.CloseMenu();
            NoErrors();

            // A new launch: the tiers are back and keep the leaf unlocked; refunding all returns every gem.
            Relaunch();
            (tree, root, leaf) = UpgradeScene(0, Upgrade(StatType.MaxHealth), Upgrade(StatType.MoveSpeed));
            tree.OpenMenu();
            Engine.Step();
            // The root and the leaf each hold one tier from the save, with 80 gems.
            Assert.Equal(new[] { 80, 1, 1 }, new[] { PersistentUpgrades.Instance.Currency, root.CurrentTier, leaf.CurrentTier });
            Assert.True(leaf.IsAvailable);
            // RefundAllNodes returns both first tiers at 10 each, so 80 + 20 = 100. The leaf stops
            // being available once the root is empty.
            tree.RefundAllNodes();
            Assert.Equal(new[] { 100, 0, 0 }, new[] { PersistentUpgrades.Instance.Currency, root.CurrentTier, leaf.CurrentTier });
            Assert.False(leaf.IsAvailable);
            NoErrors();
        }

        // ---- the rules the jobs rest on ----

        [Fact]
        public void BackFirstLeavesBuyOrRefundForTheNodeAndThenClosesTheTreeAlsoAfterReopening() {
            var (tree, root, _) = UpgradeScene(100, Upgrade(StatType.MaxHealth), Upgrade(StatType.MoveSpeed));
            int closes = 0;
            // Expects two closes in the end: the CloseMenu before reopening and the second Back
            // press below.
            tree.onMenuClose.AddListener(() => closes++);
            tree.OpenMenu();
            Engine.StepSeconds(0.5f);
            // The tree is closed and opened again first, so the Back handling is checked on a tree
            // opened a second time.
            tree.CloseMenu();
            Engine.StepSeconds(0.5f);
            Assert.False(tree.gameObject.activeSelf);
            tree.OpenMenu();
            Engine.StepSeconds(0.5f);

            // Selecting a node moves the selection to its buy or refund button. The first Back
            // returns it to the node's button and leaves the tree open; the second closes the
            // tree.
            root.OnSelected();
            Assert.True(root.IsTransactionButtonSelected());
            Engine.Press("Back");
            Assert.Same(root.ButtonObject, EventSystem.current.currentSelectedGameObject);
            Assert.True(tree.IsOpened);
            Engine.Press("Back");
            Assert.False(tree.IsOpened);
            Assert.Equal(2, closes);
            NoErrors();
        }

        [Fact]
        public void UpgradeCostsGrowByTierStopAtTheMaxAndNeedEnoughGems() {
            // 45 gems buy exactly the three tiers (10 + 15 + 20), and the fourth TryBuy at the max
            // tier takes nothing. At the max the prompt shows 3 / 3 with an empty price, and
            // ChangeStatTier refuses to go past it.
            var (tree, root, leaf) = UpgradeScene(45, Upgrade(StatType.MaxHealth), Upgrade(StatType.MoveSpeed));
            tree.OpenMenu();
            Engine.Step();
            root.OnSelected();
            for (int i = 0; i < 4; i++) { root.TryBuy(); }
            Assert.Equal(0, PersistentUpgrades.Instance.Currency);
            Assert.Equal(new[] { "3 / 3", "" }, new[] { "amountDisplay", "cost" }.Select(t => PromptText(tree, t)));
            Assert.False(PersistentUpgrades.Instance.ChangeStatTier(root.UpgradeData, 1));
            // The leaf is available now that the root is bought, but with 0 gems its purchase
            // leaves it at tier 0. Taking 5 more gems leaves the currency at 0.
            Assert.True(leaf.IsAvailable);
            leaf.TryBuy();
            Assert.Equal(0, leaf.CurrentTier);
            PersistentUpgrades.Instance.ChangeCurrency(-5);
            Assert.Equal(0, PersistentUpgrades.Instance.Currency);
            NoErrors();
        }

        [Fact]
        public void DecorKeepsOneSelectedItemPerGroupAndFallsBackToTheDefault() {
            // Two saved entries of the group are both marked selected before the scene exists.
            // After load only one of them, rugs[1], is still selected and shown.
            foreach (string rug in new[] { "i0c1", "i0c2" }) { ESHelper.Save(rug, new HouseCosmeticItemSaveData { unlocked = true, selected = true }, HouseCosmeticsTracker.SAVE_FILE_NAME); }
            Gems(50);
            HouseCosmeticProps[] rugs = DecorScene(out HouseShopMenu shop, out DecorCosmeticObject[] objects);
            Engine.Load();
            Engine.Step();
            Assert.Equal(new[] { false, true, false }, rugs.Select(r => r.saveData.selected));
            Assert.Equal(new[] { false, true, false }, Visible(objects));
            shop.OpenMenu();
            Engine.Step();
            // Button 0 is rugs[1], the selected rug. Pressing it deselects it, the group falls
            // back to the free default, and no gems are spent.
            shop.GetComponentsInChildren<HouseShopButton>()[0].TryBuyOption();
            Assert.Equal(new[] { true, false, false }, rugs.Select(r => r.saveData.selected));
            Assert.Equal(new[] { true, false, false }, Visible(objects));
            Assert.Equal(50, PersistentUpgrades.Instance.Currency);
            NoErrors();
        }

        [Fact]
        public void LockedPetLooksCannotBeChosenOrBoughtWithoutEnoughGems() {
            // 999 gems is one short of Tabby's 1000, so OnBuy fails. OnSelect on the unowned Tabby
            // is refused too, which leaves Cat as the combat pet and Tabby with the default
            // border.
            PlayerPet[] pets = Pets();
            Gems(999);
            PetCosmeticsMenu menu = PetScene(pets, out _);
            Engine.Load();
            menu.OpenMenu();
            Engine.Step();
            PetCosmeticOptionButton tabby = menu.GetComponentsInChildren<PetCosmeticOptionButton>()[1];
            tabby.OnBuy();
            tabby.OnSelect();
            Assert.Equal(999, PersistentUpgrades.Instance.Currency);
            Assert.True(Engine.Get<GameObject>(tabby, "buyDisplayRoot").activeSelf);
            Assert.Same(pets[0], SelectedPetCosmeticsHolder.Instance.SelectedCombat);
            Assert.Same(s_incomplete, tabby.GetComponent<Image>().sprite);
            Assert.False(SelectedPetCosmeticsHolder.Instance.IsUnlocked(pets[1]));
            NoErrors();
        }

        [Fact]
        public void TheSecretRoomAppearsOnceEveryAchievementIsDoneAndIsBuiltOnce() {
            Gems(0);
            AchievementTracker tracker = Tracker(Cheevo(Achievement.HitlessRun, "Win without a hit"));
            // A secret room needing 0 runs. While the only achievement is still open, only its
            // blockers show.
            HouseRoomBehaviour secret = Room(9, 0, a_secret: true);
            Engine.Load();
            Assert.Equal(new[] { false, false, false, true }, Shown(secret));
            // Completing the only registered achievement completes UnlockAllAchievements as well.
            tracker.CompleteAchievement(Achievement.HitlessRun);
            Assert.True(tracker.IsComplete(Achievement.UnlockAllAchievements));

            // On the next launch the secret room stands under construction with its unlocker.
            // Building it twice plays the feedback only once.
            Relaunch();
            Gems(0);
            Tracker(Cheevo(Achievement.HitlessRun, "Win without a hit"));
            secret = Room(9, 0, a_secret: true);
            Engine.Load();
            Assert.Equal(new[] { true, false, true, false }, Shown(secret));
            secret.BuildRoom();
            secret.BuildRoom();
            Assert.Equal(1, Engine.Get<MMF_Player>(secret, "roomBuildFeedbacks").PlayCount);
            NoErrors();
        }

        [Fact]
        public void FillingEverySeasonFishCompletesItsAchievementButMolaIsNotNeeded() {
            // Fills Can through Catfish, then Clownfish through RedPorgy except Mola, by enum
            // value. The test expects the spring and summer fish achievements to be done, autumn
            // not, and Mola left empty.
            CompendiumTracker compendium = Compendium(out _);
            Engine.Load();
            for (int i = (int)CompendiumEntry.Can; i <= (int)CompendiumEntry.Catfish; i++) { compendium.FillEntry((CompendiumEntry)i); }
            for (int i = (int)CompendiumEntry.Clownfish; i <= (int)CompendiumEntry.RedPorgy; i++) { if (i != (int)CompendiumEntry.Mola) { compendium.FillEntry((CompendiumEntry)i); } }
            AchievementTracker tracker = AchievementTracker.Instance;
            Assert.True(tracker.IsComplete(Achievement.AllSpringFish));
            Assert.True(tracker.IsComplete(Achievement.AllSummerFish));
            Assert.False(tracker.IsComplete(Achievement.AllAutumnFish));
            Assert.False(compendium.IsComplete(CompendiumEntry.Mola));
            NoErrors();
        }

        [Fact]
        public void TrophiesStandForTheirOwnAchievementOrEnoughUnlocksAndAreCheckedEachSecond() {
            AchievementInstance hitless = Cheevo(Achievement.HitlessRun, "Win without a hit"), fish = Cheevo(Achievement.Catch50Fish, "Catch 50 fish");
            AchievementTracker tracker = Tracker(hitless, fish);
            // The hitless trophy stands for its own achievement, and the fish trophy's achievement
            // is not done. The count trophies need 1 and 2 completions, and only one exists.
            AchievementTrophy[] trophies = { Trophy(hitless), Trophy(fish), Trophy(null, 1), Trophy(null, 2) };
            Engine.Load();
            Engine.Step();
            tracker.CompleteAchievement(Achievement.HitlessRun);
            // Stepping 1.1 seconds covers at least one of the trophies' once-a-second checks after
            // the completion.
            Engine.StepSeconds(1.1f);
            Assert.Equal(new[] { true, false, true, false }, trophies.Select(t => Engine.Get<GameObject>(t, "trophyObject").activeSelf));
            NoErrors();
        }

        [Fact]
        public void LockedCharactersShowTheirConditionAndCannotBeChosenAndMaxWinsGetAGoldBorder() {
            CharacterScene(out CharacterProps[] frogs, out CharacterSelectOption[] options, out CharacterInfoDisplay info);
            // Joe and Penelhoppe, both unlocked, show the body sprite and Squeegee shows the
            // blocked one. Only Joe has the max win and so the gold border.
            Assert.Equal(new[] { s_frog, s_frog, s_blocked }, options.Select(o => Engine.Get<Image>(o, "characterImage").sprite));
            Assert.Equal(new[] { s_gold, null, null }, options.Select(o => Engine.Get<Image>(o, "borderImage").sprite));
            // Hovering the locked Squeegee shows its unlock condition's title in place of stats.
            // Choosing it leaves Joe selected.
            options[2].OnHover();
            Assert.Equal("WinPenelhoppe to unlock", Engine.Get<TMP_Text>(info, "characterStatsDisplay").text);
            options[2].OnSelected();
            Assert.Same(frogs[0], CharacterSelectionHolder.Instance.SelectedCharacterProps);
            NoErrors();
        }
    }
}
