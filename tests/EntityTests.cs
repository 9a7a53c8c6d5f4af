using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class EntityTests
    {
        private static string Resources([CallerFilePath] string _file = "")
        {
            return Path.Combine(Path.GetDirectoryName(_file), "..", "resources");
        }

        [Fact]
        public void AFarmWithJobsIsSavedLoadedAndFinishesThem()
        {
            Engine.Reset();
            // The game loads its databases once per process, and Population keeps its table of them for good:
            // a test that loads them again starts that table afresh, as a new start of the game would.
            typeof(Population).GetField("infos", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Engine.ResourcesFolder = Resources();
            new GameObject("DataManager").AddComponent<DataManager>();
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

            Assert.IsType<EntityCrafter>(loaded);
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
