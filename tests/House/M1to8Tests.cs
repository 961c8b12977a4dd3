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
            T asset = ScriptableObject.CreateInstance<T>();
            foreach (var (field, value) in a_fields) { Engine.Set(asset, field, value); }
            return asset;
        }

        private static TMP_Text Text(string a_name, Transform a_parent) { return Scene<TextMeshProUGUI>(a_name, a_parent); }

        private static Image Img(string a_name, Transform a_parent) { return Scene<Image>(a_name, a_parent); }

        private static UIButtonJuice Juice(string a_name, Transform a_parent) {
            Button button = Scene<Button>(a_name, a_parent);
            button.image = button.gameObject.AddComponent<Image>();
            return button.gameObject.AddComponent<UIButtonJuice>();
        }

        /// <summary>The pause menu every house panel asks before closing, and the event system.</summary>
        private static PauseMenu Pause() {
            Scene<EventSystem>();
            PauseMenu pause = Scene<PauseMenu>();
            SettingsMenu settings = Scene<SettingsMenu>("Settings", pause.transform);
            foreach (string slider in new[] { "soundEffectsSlider", "musicSlider", "attackTransparencySlider" }) { Engine.Set(settings, slider, Scene<Slider>(slider, settings.transform)); }
            foreach (string toggle in new[] { "fullscreenToggle", "vsyncToggle", "plantWeaponsFirstToggle", "manualAimToggle", "mouseMovementToggle", "arachnophobiaToggle", "damageNumbersToggle", "dataOptInToggle" }) { Engine.Set(settings, toggle, Scene<Toggle>(toggle, settings.transform)); }
            foreach (string dropdown in new[] { "resolutionDropdown", "gameSpeedDropdown" }) { Engine.Set(settings, dropdown, Scene<TMP_Dropdown>(dropdown, settings.transform)); }
            Engine.Set(pause, "settingsRoot", settings.gameObject);
            Engine.Set(pause, "canvasRoot", Engine.SceneObject("PauseCanvas", pause.transform));
            Engine.Set(pause, "mainRoot", Engine.SceneObject("PauseMain", pause.transform));
            return pause;
        }

        private static T Menu<T>(string a_name = null) where T : Component {
            T menu = Scene<T>(a_name);
            menu.gameObject.AddComponent<FadeChildUI>();
            menu.gameObject.SetActive(false);
            return menu;
        }

        /// <summary>A new launch on the same save folder: the scene is unloaded and the game's statics reset.</summary>
        private void Relaunch() {
            Engine.Reset();
            ResetStatics();
            Engine.SetDataPath(SaveFolder);
        }

        private static PersistentUpgrades Gems(int a_gems, params PersistentStatUpgrade[] a_upgrades) {
            PersistentUpgrades upgrades = Scene<PersistentUpgrades>();
            Engine.Set(upgrades, "upgradeProps", a_upgrades);
            Engine.Load();
            if (a_gems > 0) { upgrades.ChangeCurrency(a_gems); }
            return upgrades;
        }

        // ---- M3 ----

        private static PersistentStatUpgrade Upgrade(StatType a_stat, int a_maxTier = 3) {
            return Asset<PersistentStatUpgrade>(("statData", new CustomStatOption { statToChange = a_stat, statValue = 5f }),
                ("maxTier", a_maxTier), ("baseCost", 10), ("costIncreasePerTier", 5));
        }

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

        private static string PromptText(UpgradeTree a_tree, string a_field) {
            return Engine.Get<TMP_Text>(Engine.Get<UpgradeTreePurchasePrompt>(a_tree, "purchasePrompt"), a_field).text;
        }

        [Fact]
        public void M3_UpgradeTreeBuysAndRefundsWithGems() {
            PersistentStatUpgrade health = Upgrade(StatType.MaxHealth), speed = Upgrade(StatType.MoveSpeed);
            var (tree, root, leaf) = UpgradeScene(100, health, speed);
            tree.OpenMenu();
            Engine.StepSeconds(0.5f);
            Assert.Equal("100", Engine.Get<TMP_Text>(tree, "currencyDisplay").text);
            Assert.False(leaf.CanBuy());

            root.OnSelected();
            root.TryBuy();
            root.TryBuy();
            Assert.Equal("2 / 3", PromptText(tree, "amountDisplay"));
            Assert.Equal("20", PromptText(tree, "cost"));
            leaf.OnSelected();
            leaf.TryBuy();
            Assert.Equal("65", Engine.Get<TMP_Text>(tree, "currencyDisplay").text);
            Assert.True(leaf.IsAvailable);

            leaf.TryRefund();
            root.TryRefund();
            Assert.Equal(90, PersistentUpgrades.Instance.Currency);
            Assert.Equal(1, root.CurrentTier);
            tree.CloseMenu();
            NoErrors();

            Relaunch();
            PersistentUpgrades saved = Gems(0, Upgrade(StatType.MaxHealth), Upgrade(StatType.MoveSpeed));
            Assert.Equal(90, saved.Currency);
            Assert.Equal(new[] { 1, 0 }, saved.Variables.upgradeTiers.Values);
        }

        [Fact]
        public void M3_OneBackPressAfterReopeningReturnsFocusToTheNodeAndKeepsTheTreeOpen() {
            var (tree, root, _) = UpgradeScene(100, Upgrade(StatType.MaxHealth), Upgrade(StatType.MoveSpeed));
            int closes = 0;
            tree.onMenuClose.AddListener(() => closes++);
            tree.OpenMenu();
            Engine.StepSeconds(0.5f);
            tree.CloseMenu();
            Engine.StepSeconds(0.5f);
            Assert.False(tree.gameObject.activeSelf);
            tree.OpenMenu();
            Engine.StepSeconds(0.5f);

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
    }
}
