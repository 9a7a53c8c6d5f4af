/*
 * Handles a tap on the train. Open always returns false, so this window never shows itself;
 * instead the checks, in order, lead to a message, the repair dialog, or the speed-up window.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;

public class UITrainInterface : WindowBase
{
    public override bool Open(EntityBase _entity)
    {
        if (!Player.Active.IsCurrent()) return false;

        // Unless the quest task-list check passes, only a sorry message is shown.
        if (!Player.Current.Quests.CheckTaskList(3))
        {
            SoaringText.instance.Init(Language.Get("train_sorry"));
            return false;
        }

        if (!Player.Current.Quests.TrainIsRepaired)
        {
            // Below the required level, the level is shown; otherwise the repair dialog opens.
            if (Player.Current.level < Player.Current.Quests.TrainLevel)
            {                  
                SoaringText.instance.Init(Player.Current.Quests.TrainLevel, 1f);
                return false;
            }

            UIRepairRailway.Show(Player.Current.Quests.TrainRepairItems,
                () => { Player.Current.Quests.TryRepairTrain(false); });

            return false;
        }

        // Nothing happens while the train is available.
        if (Train.instance.available) return false;

        // While the train timer is running, an arrival message is shown; otherwise the speed-up
        // window opens.
        if (Player.Current.Quests.currentTrainTimer > 0)
        {
            SoaringText.instance.Init(Language.Get("TrainComes"));
            return false;
        }

        UISpeedUpTrain.Show();

        return false;
    }
}
