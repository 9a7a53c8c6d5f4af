/*
 * Mirrors the station's order board on OrderLine objects and sets an animator flag while any order
 * is ready. It redraws whenever EntityDelivery raises OnOrderCountChange or OnOrdersChanged.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using UnityEngine;

public class EntityDeliveryView : MonoBehaviour, IEntityView {

    public Animator    Anims;
    public OrderLine[] Lines;

    private EntityDelivery owner;

    public void Init(EntityBase _base, EntityData _data) {
        owner = _base as EntityDelivery;
        if (owner == null)
            return;

        owner.OnOrderCountChange += Refresh;
        owner.OnOrdersChanged += Refresh;
        Refresh();
    }

    private void OnDestroy() {
        if (owner == null)
            return;

        owner.OnOrderCountChange -= Refresh;
        owner.OnOrdersChanged -= Refresh;
    }

    private void Refresh() {
        for (int i = 0; i < Lines.Length; i++) {
            OrderLine curLine = Lines[i];
            CarQuestInfo curCarQuest = owner.CarQuests.Get(i);
            // A slot with no order from Get, or one holding a deleted order, is hidden, while a
            // live order shows whether it is ready.
            if ((curCarQuest == null) || (owner.GetQuestDeletionTime(curCarQuest) > 0)) {
                curLine.Active = false;
            } else {
                curLine.Active = true;
                curLine.Ready = curCarQuest.IsReady();
            }
        }
    }

    private void Refresh(int _i) {
        // IsEnabled stays on while at least one order is ready.
        Anims.SetBool("IsEnabled", _i > 0);
        Refresh();
    }

}
