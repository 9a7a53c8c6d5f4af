/*
 * Checks that a farm's job queue survives a save and a restart, and keeps running afterwards. The
 * constructor and Dispose both reset the shared engine, and the constructor also makes a new
 * device, so the test starts from a fresh save. The Engine collection keeps xUnit from running
 * these classes in parallel over that shared state. The test chains a save, GameStart.Restart and
 * Engine.Run. It looks the farm up again by its ID because the restart hands back a new player and
 * new entities.
 */
using System;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tools;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class EntityTests : IDisposable
    {
        public EntityTests()
        {
            Engine.Reset();
            GameStart.NewDevice();
        }

        public void Dispose()
        {
            Engine.Reset();
        }

        [Fact]
        public void AFarmWithJobsIsSavedLoadedAndFinishesThem()
        {
            // The town's farm.
            Player player = GameStart.Scene();
            EntityBase farm = player.Entities.GetEntity("farm");
            var jobs = farm.GetData<ComponentJobQueueData>();
            EntityJob first = jobs.AddJob(ItemDatabase.instance[4]);
            jobs.AddJob(ItemDatabase.instance[4]);
            // Adding a job is enough to turn the farm BUSY, and that state has to hold across the
            // save.
            Assert.Equal(EntityState.BUSY, farm.CurrentEntityState);
            player.Save();

            player = GameStart.Restart();
            EntityBase loaded = player.Entities.GetEntityByID(farm.ID);
            var loadedJobs = loaded.GetData<ComponentJobQueueData>();

            Assert.IsType<EntityFarm>(loaded);
            Assert.Equal(farm.ViewObjectPosition, loaded.ViewObjectPosition);
            Assert.Equal(EntityState.BUSY, loaded.CurrentEntityState);
            Assert.Equal(2, loadedJobs.GetJobs().Count);
            // A job added after the load chains onto the last loaded one (20 s each).
            Assert.Equal(first.endingTime + 40, loadedJobs.AddJob(ItemDatabase.instance[4]).endingTime);

            // Runs one second past the first job's end, so its item is in the drop. The queue
            // still holds two jobs: the second one and the one added after the load.
            Engine.Run(first.endingTime - Clocks.time + 1, 1f);
            Assert.Equal(4, loadedJobs.GetDrop()[0].ID);
            Assert.Equal(2, loadedJobs.GetJobs().Count);
            // The last two jobs end 20 s and 40 s after the first, both within the next 41 s,
            // which gives three drops and an idle farm.
            Engine.Run(41, 1f);
            Assert.Equal(3, loadedJobs.GetDrop().Length);
            Assert.Equal(EntityState.Normal, loaded.CurrentEntityState);

            // A busy farm whose jobs are cleared is idle again.
            loadedJobs.AddJob(ItemDatabase.instance[4]);
            loadedJobs.ClearJobs();
            Engine.Run(2, 1f);
            Assert.Equal(EntityState.Normal, loaded.CurrentEntityState);

            // The view of a child of the farm, taken down, keeps its place under the farm.
            EntityBase tree = player.Entities.GetEntity("tree");
            tree.Parent = loaded;
            Vector3 place = tree.ViewObjectPosition;
            tree.ViewObjectDestroy();
            Assert.Equal(place, tree.ViewObjectPosition);
            Engine.Reset();
        }
    }
}
