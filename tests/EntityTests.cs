using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class EntityTests
    {
        [Fact]
        public void AFarmWithJobsIsSavedLoadedAndFinishesThem()
        {
            Engine.Reset();
            GameStart.NewDevice();
            var player = GameStart.Scene();
            EntityBase farm = player.Entities.GetEntities().Single(e => e.EntityData.name == "farm");
            var jobs = farm.GetData<ComponentJobQueueData>();
            EntityJob first = jobs.AddJob(ItemDatabase.instance[4]);
            jobs.AddJob(ItemDatabase.instance[4]);
            Assert.Equal(EntityState.BUSY, farm.CurrentEntityState);

            player.Save(true);
            EntityBase loaded = GameStart.Restart().Entities.GetEntityByID(farm.ID);
            var loadedJobs = loaded.GetData<ComponentJobQueueData>();

            Assert.IsType<EntityFarm>(loaded);
            Assert.Equal(new Vector3(-13.5f, 0, -5.5f), loaded.ViewObjectPosition);
            Assert.Equal(EntityState.BUSY, loaded.CurrentEntityState);
            Assert.Equal(2, loadedJobs.GetJobs().Count);
            // A job added after the load chains onto the last loaded one (20 s each).
            Assert.Equal(first.endingTime + 40, loadedJobs.AddJob(ItemDatabase.instance[4]).endingTime);

            Engine.Run(first.Length + 1, 1f);
            Assert.Equal(4, loadedJobs.GetDrop()[0].ID);
            Assert.Equal(2, loadedJobs.GetJobs().Count);
            Engine.Run(41, 1f);
            Assert.Equal(3, loadedJobs.GetDrop().Length);
            Assert.Equal(EntityState.Normal, loaded.CurrentEntityState);
            Engine.Reset();
        }
    }
}
