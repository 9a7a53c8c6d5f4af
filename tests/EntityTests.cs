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
            GameStart.ForgetPopulation();
            GameStart.Data(false);
            var town = new GameObject("Entities").AddComponent<EntitiesController>();

            EntityBase farm = EntityBase.Create(EntityDatabase.instance[2], new Vector3(3, 0, 5), null, town);
            var jobs = farm.GetData<ComponentJobQueueData>();
            EntityJob first = jobs.AddJob(ItemDatabase.instance[4]);
            jobs.AddJob(ItemDatabase.instance[4]);
            Assert.Equal(EntityState.BUSY, farm.CurrentEntityState);

            var loadedTown = new GameObject("Entities").AddComponent<EntitiesController>();
            loadedTown.Deserialize(JsonObject.FromJson(town.Serialize().ToJson()));
            EntityBase loaded = loadedTown.GetEntityByID(farm.ID);
            var loadedJobs = loaded.GetData<ComponentJobQueueData>();

            Assert.IsType<EntityFarm>(loaded);
            Assert.Equal(new Vector3(3, 0, 5), loaded.ViewObjectPosition);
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
        }
    }
}
