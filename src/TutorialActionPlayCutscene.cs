/*
 * Plays a CinemaDirector cutscene as a tutorial step and can hold the step open until the cutscene
 * finishes. When isAsset is set, Begin plays a fresh instance of the target, and the static
 * DestroySelf handler destroys that instance once it finishes. End unsubscribes OnFinished and
 * stops whichever cutscene was played.
 */
using UnityEngine;
using CinemaDirector;
using Mimenia.SDK.Tutorial;

public class TutorialActionPlayCutscene : TutorialAction
{
    public const string Name = "Cutscene/Play";

    public CinemaDirector.Cutscene Target;

    public bool WaitForComplete = true;

    [SerializeField, HideInInspector]
    private bool isAsset;

    private CinemaDirector.Cutscene realTarget;

    protected override void Begin()
    {
        var cutscene = this.isAsset ? GameObject.Instantiate(this.Target.gameObject).GetComponent<CinemaDirector.Cutscene>() : this.Target;
        this.realTarget = cutscene;
        // Only a spawned copy differs from Target, so the scene's own cutscene is never destroyed.
        if(this.realTarget != this.Target)
        {
            this.realTarget.CutsceneFinished += new CinemaDirector.CutsceneHandler(DestroySelf);
        }
        if (this.WaitForComplete)
            this.realTarget.CutsceneFinished += OnFinished;
        else
            this.Complete();
        cutscene.Play();
    }

    protected override void End()
    {
        if(this.WaitForComplete)
            this.realTarget.CutsceneFinished -= OnFinished;
        this.realTarget.Stop();
        this.realTarget = null;
    }

    private void OnFinished(object _sender, CutsceneEventArgs _cutsceneEventArgs)
    {
        this.Complete();
    }

    static void DestroySelf(object _sender, CutsceneEventArgs _cutsceneEventArgs)
    {
        var cutscene = (CinemaDirector.Cutscene)_sender;
        cutscene.CutsceneFinished -= DestroySelf;
        GameObject.Destroy(cutscene.gameObject);
    }
}
