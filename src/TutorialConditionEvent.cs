/*
 * Completes a tutorial stage when a public event, found by name through reflection on TargetType,
 * is raised. Begin resolves the event as static or instance and builds one handler for it. It then
 * picks the objects to subscribe on from the owner's targets, the UI targets or the current
 * player, and adds the handler to each; End removes it from the same objects. Invoked completes on
 * the first raise unless AllTargets asks for as many raises as there are objects.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialConditionEvent : TutorialCondition
{
    public const string Name = "Conditions/Event";
    public const string Description = "Срабатывает при выполнении события. Результат роли не играет - лишь сам факт выполнения.";
    
    public TypeSerialized TargetType;
    /// <summary>
    /// Returned as this stage's cost by GetCost.
    /// </summary>
    public byte Cost = 2;
    public string EventName;
    public EventType Type;
    
    private EventInfo eventInfo;
    private Delegate handler;
    private List<object> InvokeTargets = new List<object>();
    private byte invokeCount;

    public override int GetCost() { return Cost; }
    
    protected override void Begin() {
        // The counter and targets are reset on each Begin, so a repeated run starts from zero.
        invokeCount = 0;
        InvokeTargets.Clear();
        // Static mode looks up static events; the other two modes look up instance events.
        eventInfo = TargetType.Type.GetEvent(EventName, BindingFlags.Public | (Type == EventType.Static ? BindingFlags.Static : BindingFlags.Instance));
        if (eventInfo == null) {
            Debug.LogError("Event not found!");
            Complete();
            return;
        }
        handler = Delegates.Make(eventInfo, Invoked);
        
        if (Type == EventType.Static)
            InvokeTargets.Add(null);
        else if (typeof(EntityBase).IsAssignableFrom(TargetType)) {
            foreach (EntityBase target in Owner.Targets)
                if (target != null && target.GetType() == TargetType.Type)
                    InvokeTargets.Add(target);
        } else if (typeof(iComponentData).IsAssignableFrom(TargetType)) {
            foreach (EntityBase target in Owner.Targets) {
                // A target with no data of the type has nothing to subscribe to and is skipped.
                iComponentData data = target != null ? target.GetData(TargetType) : null;
                if (data != null)
                    InvokeTargets.Add(data);
            }
        } else if (typeof(Mimenia.SDK.PlayerStored).IsAssignableFrom(TargetType)) {
            InvokeTargets.Add(Mimenia.SDK.Player.Current.GetComponent(TargetType));
        } else {
            foreach (GameObject uiTarget in Owner.UITargets) 
                InvokeTargets.Add(uiTarget);
        }
        
        // Static mode always holds one null target, so this branch is reached only in the instance
        // modes.
        if (InvokeTargets.Count == 0) {
            Debug.Log("No targets found/selected. Was unable to subscribe to non-static event!");
            Complete();
            return;
        }
        
        foreach (object target in InvokeTargets) 
            eventInfo.AddEventHandler(target, handler);
    }

    protected override void End() {
        for (int i = InvokeTargets.Count - 1; i >= 0; i--) {
            eventInfo.RemoveEventHandler(InvokeTargets[i], handler);
        }
    }

    protected void Invoked() {
        Debug.Log("Invoked!");
        if (Type != EventType.AllTargets) {
            Complete();
            return;
        }

        // Counts raises, not distinct senders: with three targets, three raises complete the stage
        // even if one target raised them all.
        if (++invokeCount >= InvokeTargets.Count) {
            Complete();
        }
    }
    
    public enum EventType {
        Static = 0,
        AnyTarget = 1,
        AllTargets = 2
    }
}
