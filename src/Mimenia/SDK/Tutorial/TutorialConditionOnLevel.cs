/*
 * Completes a tutorial stage once the current player's level reaches Level. Begin checks the level
 * at once and subscribes only if it is not yet reached. With WaitForAnimation it then waits for
 * the item count slider to finish animating the experience item; otherwise it reacts to the
 * level-up event. End removes whichever handler that flag selected.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;

public class TutorialConditionOnLevel : TutorialCondition
{
    public const string Name = "Conditions/OnLevel";
    
    public int Level = 1;
    public bool WaitForAnimation = true;

    /// <summary>
    /// Example: with Level 5, a current level of 5 completes here and subscribes to nothing, while
    /// level 4 subscribes and waits.
    /// </summary>
    protected override void Begin() {
        OnLvlUp(Player.Current);
        if (IsComplete)
            return;
        
        if (WaitForAnimation)
            UIItemCountSlider.OnAnimationEnd += AnimWait;
        else
            Player.OnLevelUp += OnLvlUp;
    }

    /// <summary>
    /// Removes the handler chosen by the same flag, so WaitForAnimation must keep the value it had
    /// at Begin.
    /// </summary>
    protected override void End() {
        if (WaitForAnimation)
            UIItemCountSlider.OnAnimationEnd -= AnimWait;
        else
            Player.OnLevelUp -= OnLvlUp;
    }
    
    private void OnLvlUp(Player _player) {
        if (_player.IsCurrent() && _player.level >= Level)
            Complete();
    }

    /// <summary>
    /// Only the animation for the item whose id is the database's experience id counts; the level
    /// is read from the current player.
    /// </summary>
    private void AnimWait(Mimenia.SDK.Items.Item _item) {
        if (_item.id == ItemDatabase.instance.expId && Player.Current.level >= Level)
            Complete();
    }
}

namespace Mimenia.SDK.Tutorial
{
    /// <summary>
    /// Compares another tutorial's play count against a rule. If Target is playing at Begin, it is
    /// judged by the count reported when a tutorial ends.
    /// </summary>
    public class TutorialConditionPlayCount : TutorialCondition
    {
        public const string Name = "Conditions/TutorialPlayCount";
        public Tutorial Target;
        public ConditionType Type;
        public short Count;

        protected override void Begin() {
            if (!Tutorials.IsPlaying(Target) && CheckCondition(Tutorials.PlayCount(Target)))
                Complete();
            else
                Tutorials.OnEnd += OnTutorial;
        }

        protected override void End() {
            Tutorials.OnEnd -= OnTutorial;
        }

        /// <summary>
        /// Example: Count 2 with MoreThan passes for 3 but not for 2. NotPlayed and Played ignore
        /// Count, and an unlisted Type gives false.
        /// </summary>
        private bool CheckCondition(int _playCount) {
            bool result = false;
            switch (Type) {
                case ConditionType.NotPlayed:
                    result = _playCount == 0;
                    break;
                case ConditionType.Played:
                    result = _playCount > 0;
                    break;
                case ConditionType.ExactValue:
                    result = _playCount == Count;
                    break;
                case ConditionType.MoreThan:
                    result = _playCount > Count;
                    break;
                case ConditionType.LessThan:
                    result = _playCount < Count;
                    break;
            }

            return result;
        }

        private void OnTutorial(Tutorial _tutorial, int _playCount) {
            if (_tutorial == Target && CheckCondition(_playCount))
                Complete();
        }
        
        public enum ConditionType
        {
            NotPlayed = 0,
            Played = 1,
            ExactValue = 2,
            MoreThan = 3,
            LessThan = 4
        }
    }
}
