/*
 * Sets up a tameable pet entity around its job queue and map data. When the queue finishes
 * producing, the view's tent generator shows its ribbon and the entity is marked repaired. A
 * first-select click then runs a state flow. If taming is running, the click either claims the
 * finished drop or shows the job's progress. If the pet is already tamed, the click does nothing.
 * Otherwise the click finds the area, handles a locked area, checks the player level and opens a
 * confirm dialog that calls TryRepair.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Pathfinding;
using UnityEngine;

[RequireComponent(typeof(ComponentJobQueueData))]
public class EntityPet : EntityRepairable
{
    public override event System.Action OnFinalClick;

    protected override void Init()
    {
        Job = this.GetData<ComponentJobQueueData>();
        if (Job != null)
        {
            Job.OnProduceFinish += (ComponentJobQueueData _data, EntityJob _job) =>
            {
                if(this.ViewObject != null)
                {
                    var generator = this.ViewObject.GetComponent<TentGenerator>();
                    if (generator != null) generator.RibbonVisible = true;
                }
                this.IsRepaired = true;
            };
            // Takes the recipe keyed by the item database's expId, or failing that the list's
            // First(null) result, so a missing keyed recipe still leaves a recipe when the list
            // has one.
            this.RepairInfo = Job.Settings.GetRecipe(ItemDatabase.instance.expId) ?? Job.Settings.RecipeList.First(null);
        }

        Map = this.GetData<ComponentMapObjectData>();
        if (Map != null)
        {
            Map.IsDraggable = false;
            Map.IsClickableSet(this, true, 2);
            Map.OnSelectFirst += (bool _b) =>
            {
                // A deselect, or a pet with no recipe, returns true without doing anything.
                if (!_b || RepairInfo == null) return true;
                if (IsRepairing)
                {
                    if (Job.GotDrop())
                    {
                        // Clicking is switched off before the claim, so the pet can't be clicked
                        // into a second claim after the final one.
                        Map.IsClickableSet(this, false, 200);
                        Job.ClaimDropAll();
                        isRepaired = true;
                        OnFinalClick.Execute();
                    }
                    else
                    {
                        // Job still running: show its progress instead (a speed-up short of gems opens the bank).
                        var job = Job.GetCurrentJob();
                        GUIElement<WindowBase>.GetElement<UIProgressInterface>().Open(job.endingTime, job.Length, Language.Get("tame_pet"),
                            () => { if (!Job.SpeedUp()) UIBank.ShowGem(Mimenia.SDK.Plugins.StatisticTag.SPENDIAMONDS); }, () => GamePricing.SpeedUpPrice(Job));
                    }
                    return false;
                }
                else if (isRepaired) return false;

                Area = AreaManager.FindArea(this.ViewObjectPosition);
                if (Area == null) return false;
                // The required level is the higher of the area's and the recipe's, e.g. area 5 and
                // recipe 8 gives 8.
                var level = Mathf.Max(Area.Level, RepairInfo.Level);
                // A locked area never reaches the dialog. If the area is clickable, it is
                // activated and selected, with a level hint when the player is too low, and the
                // handler returns true either way.
                if(!Area.Unlocked)
                {
                    if(Area.IsClickable)
                    {
                        AreaManager.instance.Activate(Area.Index);
                        AreaManager.instance.OnAreaSelect(Area);
                        if(Player.level < level)
                        {
                            SoaringText.instance.Init(level);
                        }
                    }
                    return true;
                }
                // The pet component supplies only the localized name used in the dialogs.
                var pet = this.ViewObject.GetComponent<IPet>();
                if (Player.level < level)
                {
                    SoaringText.instance.Init(level);
                }
                else
                {
                    // Finds the first non-currency component the player holds too few of, e.g.
                    // needs 3 and holds 1. Currency is never checked here.
                    var needItem = RepairInfo.Components.Find(it => it.Category != ItemCategory.Currency && it.Count > Player.Items.ItemCount(it.id));
                    if (needItem != null)
                    {
                        // When something is short, the dialog offers buying the list and a video
                        // reward for one unit of the missing item.
                        UIDialog.Show(Language.Get("tame_pet"), new UIDialog.Data[]
                        {
                                new UIDialog.Label(pet.Name.Localize()),
                                new UIDialog.ItemListBuy(RepairInfo.Components),
                                new UIDialog.VideoButton(new Item(needItem.id, 1), "item_repair"),
                                new UIDialog.ButtonConfirm(() => TryRepair(true), false)
                        });
                    }
                    else
                    {
                        UIDialog.Show(Language.Get("tame_pet"), new UIDialog.Data[]
                        {
                                new UIDialog.Label(pet.Name.Localize()),
                                new UIDialog.ItemList(RepairInfo.Components),
                                new UIDialog.ButtonConfirm(() => TryRepair(true), false)
                        });
                    }
                }
                return true;
            };
        }
    }
}
