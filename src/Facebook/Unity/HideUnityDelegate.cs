/*
 * Callback that receives one flag telling whether the Unity view is shown.
 */
namespace Facebook.Unity
{
    public delegate void HideUnityDelegate(bool isUnityShown);
}
