/*
 * Turns accumulated experience items into player levels using a per-level table, where level N
 * reads entry N-1. check spends each level's experience cost while the player holds enough, grants
 * the next entry's reward and raises the level. BasicReward and the Player extensions read the
 * same table to preview rewards and remaining experience. Everything goes through the instance
 * resolved from DataManager and the current player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using JetBrains.Annotations;
using UnityEngine;

namespace Mimenia.SDK {
    /// <summary>
    /// Defines configuration to use with levels
    /// </summary>
    [Serializable]
    public class SingleLevedData {
        public int tutorialQuests;
        public int easyQuests;
        public int experience = 100;
        public float challengeChance = 0.05f;
        public List<Item> reward = new List<Item>();
    }

    /// <summary>
    /// Global configuration for levels
    /// </summary>
    public class PlayerExperience : MonoBehaviour {
        public SingleLevedData[] levels = null;

        [CanBeNull]
        public static PlayerExperience instance => DataManager.levelData;
    
        public static PlayerLevelHandler LevelUpEvent;
    
        /// <summary>
        /// Levels are 1-based, so level 3 reads levels[2]. Once the level reaches the table length
        /// the result is -1, which stops check.
        /// </summary>
        public static int maxExp => Player.Current.level < instance.levels.Length ? instance.levels[Player.Current.level - 1].experience : -1;

        public static void check() {
            var maxE = maxExp;
            var id = ItemDatabase.instance.expId;
            // Example: at level 1 with a cost of 100 and 250 experience held, one pass removes
            // 100, grants levels[1].reward and moves to level 2. It then repeats with
            // levels[1].experience as the new cost.
            while (maxE > 0 && Player.Current.Items.ItemCount(id) >= maxE) {
                Player.Current.Items.RemoveItem(id, maxE);
                Player.Current.Items.AddItems(
                    instance.levels[Player.Current.level].reward,
                    tag: StatisticTag.LEVELUP
                );

                Player.Current.level++;
                maxE = maxExp;
            }
        }

        public static List<Item> BasicReward(int level) {
            var basicReward = new List<Item>() {
                new Item(ItemDatabase.instance.basicCurrencyId),
                new Item(ItemDatabase.instance.bankCurrencyId)
            };
            // For an out-of-range level both currency items are returned as constructed. In range,
            // each count is copied from the matching reward item, and a currency absent from that
            // reward keeps its constructed count.
            if (level >= 1 && level <= instance.levels.Length) {
                foreach (var it in basicReward) {
                    var i = instance.levels[level - 1].reward.Find(r => r.id == it.id);
                    if (i != null) {
                        it.Count = i.Count;
                    }
                }
            }
            return basicReward;
        }
    }

    public static class _PlayerExperience {
        public static int ExpNeedToLevel(this Player _player) {
            return PlayerExperience.instance.levels.IsInRange(_player.level - 1)
                ? PlayerExperience.instance.levels[_player.level - 1].experience - (int) _player.Items.Experience.Count
                : 0;
        }
        public static int ExpNeedToLevel(this Player _player, int _level) {
            if (_player.level >= _level) {
                return 0;
            }
            var preCalculated = 0;
            // Sums the costs from the current level's entry up to the one before the target. For
            // example, going from level 2 to 4 adds entries 1 and 2, say 200+300; with 50 held the
            // result is 450.
            for (var i = _player.level - 1; i < _level - 1; i++) {
                if (PlayerExperience.instance.levels.IsInRange(i)) {
                    preCalculated += PlayerExperience.instance.levels[i].experience;
                }
            }
            return Mathf.Max(preCalculated - (int)_player.Items.Experience.Count, 0);
        }

        public static void LevelUp(this Player _player) {
            _player.Items.AddItem(_player.Items.Experience.id, ExpNeedToLevel(_player));
        }
    }
}
