using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class ItemsTests
    {
        private static void LoadData()
        {
            Engine.Reset();
            GameStart.Data(false);
        }

        [Fact]
        public void DatabasesLoadFromResources()
        {
            LoadData();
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
            LoadData();
            PlayerItems items = new GameObject("Player").AddComponent<Player>().Items;
            items.Deserialize(null);

            Assert.True(items.AddItem(4, items.Size - 10));
            Assert.False(items.AddItems(new[] { new Item(5, 6), new Item(7, 5) }));
            Assert.False(items.AddItem(7, 11));

            Assert.Equal(items.Size - 10, items.ItemCount(4));
            Assert.Equal(0, items.ItemCount(5));
            Assert.Equal(0, items.ItemCount(7));
            Assert.True(items.AddItem(1, 1000));
        }

        [Fact]
        public void ExperiencePastALevelRaisesItOnceWithItsReward()
        {
            LoadData();
            Player player = new GameObject("Player").AddComponent<Player>();
            player.Items.Deserialize(null);
            int need = PlayerExperience.maxExp;
            int levels = 0;
            PlayerLevelHandler count = () => levels++;
            PlayerExperience.LevelUpEvent += count;

            player.Items.AddItem(ItemDatabase.instance.expId, need + 30);
            PlayerExperience.LevelUpEvent -= count;

            Assert.Equal(2, player.level);
            Assert.Equal(1, levels);
            Assert.Equal(30, player.Items.ItemCount(ItemDatabase.instance.expId));
            foreach (Item reward in DataManager.levelData.levels[1].reward)
                Assert.Equal((int)reward.Count, player.Items.ItemCount(reward.id));
        }
    }
}
