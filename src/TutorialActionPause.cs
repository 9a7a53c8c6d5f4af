/*
 * Declares a tutorial action type with no members of its own.
 */
using Mimenia.SDK.Tutorial;

public class TutorialActionPause : TutorialAction
{
}
