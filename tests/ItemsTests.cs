/*
 * Checks the item, entity and task databases loaded from resources, and the player's item rules:
 * storage capacity, boosted copies and levelling up through experience. Start resets the engine,
 * makes a new device and returns the scene's player, so each test begins from the same fresh save.
 */
using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class ItemsTests
    {
        private static Player Start()
        {
            Engine.Reset();
            GameStart.NewDevice();
            return GameStart.Scene();
        }

        [Fact]
        public void DatabasesLoadFromResources()
        {
            Start();
            ItemData flour = ItemDatabase.instance[5];
            Assert.Equal("flour", flour.name);
            Assert.Same(ItemDatabase.instance[4], flour.Recipe.Components[0].Data);
            Assert.Equal("coins", ItemDatabase.instance.basicCurrency.name);
            Assert.Equal("farm", EntityDatabase.instance[2].name);
            Assert.Equal("train", TaskDatabase.instance[12].name);
        }

        [Fact]
        public void ItemsPastTheStorageSizeAreRefused()
        {
            PlayerItems items = Start().Items;
            int flour = items.ItemCount(5), planks = items.ItemCount(7), coins = items.ItemCount(1);

            // Fills storage to ten short of Size, so 11 more units of storage items can never fit.
            Assert.True(items.AddItem(4, items.Size - items.StorageItemsCount() - 10));
            // AddItems is all or nothing: 6 + 5 = 11 exceeds the 10 free units, and neither count
            // changes.
            Assert.False(items.AddItems(new[] { new Item(5, 6), new Item(7, 5) }));
            Assert.False(items.AddItem(7, 11));

            Assert.Equal(items.Size - 10, items.StorageItemsCount());
            Assert.Equal(flour, items.ItemCount(5));
            Assert.Equal(planks, items.ItemCount(7));
            // Item 1 still goes in with storage full, so it is not counted against Size.
            Assert.True(items.AddItem(1, 1000));
            Assert.Equal(coins + 1000, items.ItemCount(1));

            // Copies boosted by nothing keep their counts.
            var given = new[] { new Item(5, 6), new Item(7, 5) };
            // Boosting by 0 on an array and on a list both return copies with unchanged counts. A
            // null copy maps to -1, so it fails the comparison instead of throwing.
            foreach (var copies in new[] { Item.BoostItems(given, 0f, true), Item.BoostItems(new System.Collections.Generic.List<Item>(given), 0f, true).ToArray() })
                Assert.Equal(new[] { 6, 5 }, System.Array.ConvertAll(copies, _item => _item == null ? -1 : (int)_item.Count));
        }

        [Fact]
        public void ExperiencePastALevelRaisesItOnceWithItsReward()
        {
            Player player = Start();
            Assert.Equal(1, player.level);
            // need is the experience missing up to maxExp. Adding it plus 30 crosses exactly one
            // level and leaves 30 experience afterwards.
            int need = PlayerExperience.maxExp - player.Items.ItemCount(ItemDatabase.instance.expId);
            var had = new System.Collections.Generic.Dictionary<int, int>();
            foreach (Item reward in DataManager.levelData.levels[1].reward)
                had[reward.id] = player.Items.ItemCount(reward.id);
            int levels = 0;
            PlayerLevelHandler count = () => levels++;
            PlayerExperience.LevelUpEvent += count;

            player.Items.AddItem(ItemDatabase.instance.expId, need + 30);
            // The event is static, so the handler is removed before any later test can raise it.
            PlayerExperience.LevelUpEvent -= count;

            Assert.Equal(2, player.level);
            Assert.Equal(1, levels);
            Assert.Equal(30, player.Items.ItemCount(ItemDatabase.instance.expId));
            foreach (Item reward in DataManager.levelData.levels[1].reward)
                Assert.Equal(had[reward.id] + (int)reward.Count, player.Items.ItemCount(reward.id));
        }
    }
}
