/*
 * Shows the step's localized text either as a speech bubble over a speaker entity or in the fixed
 * tutorial window, and decides when the step calls Complete: at once, or after the player presses
 * next or closes the window. Begin picks the placement, opens one of the two views, and either
 * subscribes OnNext or lets camera input reach the shown window. End takes back that camera access
 * and unsubscribes OnNext from the tutorial window's close event.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;
using System;
using UnityEngine;

namespace Mimenia.SDK.Tutorial
{
    [Serializable]
    public class TutorialStageDialog : TutorialAction
    {
        public const string Name = "Windows/Dialog";

        public const string Description = "Отображает диалоговое окно.";

        [Tooltip("Если задано, то кнопка Продолжить будет скрыта, туториал сразу перейдет к следующему шагу, и окно останется открытым")]
        public bool HideNextButton;

        [Tooltip("Не ждать пока пользователь нажмёт на кнопку - сразу переходить к следующему этапу. Кнопка остается только чтобы закрыть окно.")]
        public bool DoNotWait;

        [Tooltip("Закрывает окно на клик в любое место, а не только кнопку далее")]
        public bool CloseOnAnyClick;

        public StringLocale Text = new StringLocale(string.Empty);

        [Tooltip("Позиция окна диалога на экране")]
        public UITutorialInterface.TutorialPosition Position = UITutorialInterface.TutorialPosition.OverHead;

        [Tooltip("Если поставлено - баблы не будут указывтаь на моба если он есть на карте")]
        public bool ForcedUISpeaker = true;

        [HideInInspector]
        public GameObject SpeakerObject;

        protected override string Autoname()
        {
            // Uses the text's tag as the label only when the locale string is assigned; otherwise
            // it falls back to the base naming.
            return _StringLocale.IsAssigned(this.Text) ? "Dialog: " + this.Text.Tag : base.Autoname();
        }

        /// <summary>
        /// A step that does not wait for the player costs 0, and one that waits for the next button
        /// costs 1.
        /// </summary>
        public override int GetCost() { return this.HideNextButton || DoNotWait ? 0 : 1; }

        protected override void Begin()
        {
            // With ForcedUISpeaker the speaker stays null, so no bubble is anchored to an entity;
            // otherwise the owner's first target and SpeakerObject select it.
            EntityBase speaker = this.ForcedUISpeaker ? null : BubbleDialog.GetTarget(this.Owner.Targets.First(), SpeakerObject);

            var position = Position;
            // A forced UI speaker cannot use the overhead bubble, so the text goes to the top left
            // window instead.
            if (this.ForcedUISpeaker && position == UITutorialInterface.TutorialPosition.OverHead)
                position = UITutorialInterface.TutorialPosition.TopLeft;

            if (position == UITutorialInterface.TutorialPosition.OverHead)
            {
                UITutorialInterface.Hide(true);
                // If GUIManager reports open windows, the bubble is skipped and the text falls
                // through to the tutorial window at the top left.
                if (GUIManager.Instance.AnyWindowsOpened(true, true))
                    position = UITutorialInterface.TutorialPosition.TopLeft;
                else
                {
                    // Without a speaker, the overhead case shows nothing and the step completes
                    // immediately.
                    if (speaker != null)
                    {
                        var window = BubbleDialog.Show(speaker, this.Root, this.Text,
                            this.CloseOnAnyClick, !this.HideNextButton,
                            this.DoNotWait ? (Action)null : this.OnNext);
                        // Lets camera input reach the bubble window while the step runs; End takes
                        // this back.
                        GameCamera.Allow(this, GameCamera.Restrictions.None, window: window.gameObject);

                        if (DoNotWait || HideNextButton)
                            Complete();
                    }
                    else
                        this.Complete();
                    return;
                }
            }

            // Hides any bubble under this root before the tutorial window is used.
            BubbleDialog.Hide(this.Root);

            if(!this.HideNextButton)
            {
                UITutorialInterface.Show(this.Text, this.DoNotWait ? (Action)null : this.OnNext, position, this.DoNotWait, speaker ?? (UnityEngine.Object)this.SpeakerObject, this.CloseOnAnyClick);
                if (DoNotWait)
                    this.Complete();
                else
                {
                    // Closing the window completes the step just as the next button does.
                    GUIManager.Instance.GetWindow<UITutorialInterface>().OnThisClosed += this.OnNext;
                    GameCamera.Allow(this, GameCamera.Restrictions.None, window: UITutorialInterface.NextButton.gameObject);
                }
            }
            else
            {
                // The window is shown with no callback and stays open after the step completes at
                // once.
                UITutorialInterface.Show(this.Text, null, position, false, speaker ?? (UnityEngine.Object)this.SpeakerObject, false);
                this.Complete();
            }
        }

        private void OnNext()
        {
            this.Complete();
        }

        protected override void End()
        {
            GameCamera.Disallow(this);
            GUIManager.Instance.GetWindow<UITutorialInterface>().OnThisClosed -= this.OnNext;
        }
    }
}
