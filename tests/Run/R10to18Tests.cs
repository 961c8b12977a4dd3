using System.Linq;
using Elvinor.FrogeSurvivors.Host;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Elvinor.FrogeSurvivors.Tests {
    public class R10to18Tests : GameTest {
        /// <summary>The run scene with no seeds, fish, ore or apples, after its first frame.</summary>
        internal static RunScene.Handles Run(int a_enemies = 0, int a_days = 2, float a_dayLength = 20f) {
            Engine.FrameTime = 1f / 30f;
            RunScene.Handles h = RunScene.Build(new RunScene.Options {
                Days = a_days, DayLengthSeconds = a_dayLength, Enemies = a_enemies, StartExpSeeds = 0, StartWeaponSeeds = 0,
            });
            h.Fishing.enabled = false;
            h.Mining.enabled = false;
            h.Apples.enabled = false;
            Engine.Step();
            return h;
        }

        internal static Vector2 Near(RunScene.Handles h) { return h.Player.PlayerPosition2D + new Vector2(1f, 0f); }

        /// <summary>Answers the open level-up menu: unlocks the cards, takes the first and closes.</summary>
        internal static string TakeFirstCard(RunScene.Handles h) {
            h.LevelUpMenu.SetButtonsInteractable(true);
            LevelUpRewardButton card = h.RewardButtons.First(b => b.gameObject.activeSelf);
            card.ChooseReward();
            h.LevelUpMenu.CloseMenu();
            return Engine.Get<TMP_Text>(card, "rewardTitle").text;
        }

        internal static T Text<T>(Component a_owner, string a_field) where T : Object { return Engine.Get<T>(a_owner, a_field); }

        [Fact]
        public void R10_ExpDropsArePickedUpAndLevelThePlayerUp() {
            RunScene.Handles h = Run();
            h.Stats.AddModifier(0.5f, StatType.ExpGain);
            TMP_Text level = h.Player.GetComponentInChildren<LevelDisplay>().GetComponent<TMP_Text>();

            // Three drops of 50, each worth 75: two fill the first level, the third arrives while
            // the level-up waits and is kept in reserve.
            h.ExpEmitter.EmitLoot(Near(h), 150f);
            ExpDrop[] drops = Object.FindObjectsOfType<ExpDrop>();
            Assert.Equal(3, drops.Length);
            Assert.True(Engine.StepUntil(() => h.LevelUpMenu.IsOpened, 120));
            Assert.Equal(2, h.PlayerExp.CurrentLevel);
            Assert.Equal("LV 2", level.text);
            Assert.True(h.GameState.IsPaused);
            Assert.Equal(250f, h.PlayerExp.CurrentLevelRequirement);
            Assert.All(drops, d => Assert.False(d.gameObject.activeSelf));

            TakeFirstCard(h);
            Engine.Step(2);
            // Issue 12: the reserve is scaled by ExpGain once, 50 -> 75.
            Assert.Equal(75f, h.PlayerExp.CurrentAmount);
            Assert.False(h.GameState.IsPaused);
            NoErrors();
        }

        [Fact]
        public void R11_ChooseALevelUpRewardOrReroll() {
            RunScene.Handles h = Run();
            h.PlayerExp.AddExp(150f);
            Assert.True(Engine.StepUntil(() => h.LevelUpMenu.IsOpened, 60));
            TMP_Text reroll = Text<Button>(h.LevelUpMenu, "rerollButton").GetComponentInChildren<TMP_Text>();
            string[] Titles() => h.RewardButtons.Where(b => b.gameObject.activeSelf).Select(b => Text<TMP_Text>(b, "rewardTitle").text).ToArray();
            string[] first = Titles();
            Assert.Equal(3, first.Distinct().Count());
            Assert.Equal("Reroll (2)", reroll.text);

            // The reroll feedback ends in Repopulate: only the one reward not yet drawn is left.
            h.LevelUpMenu.Reroll();
            h.LevelUpMenu.Repopulate();
            Assert.Equal("Reroll (1)", reroll.text);
            string[] second = Titles();
            Assert.Single(second);
            Assert.DoesNotContain(second[0], first);
            LevelUpRewardButton card = h.RewardButtons[0];
            Assert.Equal("0 / 3", Text<TMP_Text>(card, "quantityDisplay").text);

            LevelUpRewardProps taken = h.Rewards.Single(r => r.displayTitle == second[0]);
            CustomStatOption change = taken.reward.statChanges[0];
            Assert.Equal(change.GetStatChangeLine() + "\n", Text<TMP_Text>(card, "statChangesDisplay").text);
            float before = h.Stats.GetStatModifier(change.statToChange);
            TakeFirstCard(h);
            Assert.Equal(before + change.statValue, h.Stats.GetStatModifier(change.statToChange), 4);
            Assert.False(h.LevelUpMenu.IsOpened);
            Assert.False(h.GameState.IsPaused);
            NoErrors();
        }
    }
}
