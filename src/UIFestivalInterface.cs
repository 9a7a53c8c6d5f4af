/*
 * Window for starting the festival on an entity, built on the quest-item window. If the festival
 * is not repaired, Open shows the repair window, or a sorry message when task list 0 fails. If the
 * entity's queue already runs a job, it opens the progress window. Otherwise, after the same task
 * check, it shows the bonus and the festival quest's items, and OK pays for them and starts the
 * festival.
 */
using UnityEngine;


using Mimenia.SDK.Entities;

using System;
using Mimenia.SDK;
using UnityEngine.UI;

using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;

public class UIFestivalInterface : UINeedQuestItem {


    [SerializeField] private Text bonusText;

    private EntityBase _festivalEntityBase;

    static Action akh;
    private void StartFestival()
    {
        // Relies on _festivalEntityBase stored by an earlier Open.
        ComponentJobQueueData queue = _festivalEntityBase.GetData<ComponentJobQueueData>();
        
        queue.AddJob(Player.Current.Quests.festivalTime);
        Player.Current.Quests.StartFestival();

       
        Close();
    }


    public override bool Open(EntityBase _entity)
    {
        if (
            !Player.Current.Quests.FestivalIsRepaired
            )
        {
            if (!Player.Current.Quests.CheckTaskList(0))
            {
                SoaringText.instance.Init(Language.Get("festival_sorry"));
                // Every false return sends the player to another message or window instead of this
                // one's content.
                return false;
            }
           
                UIRepairFestival.Show(Player.Current.Quests.FestivalRepairItems,
                    () => { Player.Current.Quests.TryRepairFestival(); });
            return false;
        }
        _festivalEntityBase = _entity;

        if(_festivalEntityBase.GetData<ComponentJobQueueData>().GetCurrentJob()!=null)
        {
            WindowBase.Open<UIProgressFestival>(_festivalEntityBase);
            return false;
        }


        OtherQuestInfo festivalQuest = Player.Current.Quests.FestivalQuest;

        if (!Player.Current.Quests.CheckTaskList(0))
        {
            SoaringText.instance.Init(Language.Get("festival_sorry"));
            return false;
        }

        // With festivalMultiplier 1.5 the text reads "+ 50%", since (1.5 - 1) * 100 = 50.
        bonusText.text = "+ "+(Player.Current.Quests.festivalMultiplier-1)*100+"%";

         
        SetItems(festivalQuest);
        
        return true;

    }
   

    public override void OkButtonClick()
    {
        Payment.Pay(Player.Current.Quests.FestivalQuest.NeededItemQuest(),StatisticTag.Festival, StartFestival, null, null);
    }

}
