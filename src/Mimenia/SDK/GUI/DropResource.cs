/*
 * Holds an inspector-assigned Image for a drop resource view.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
    public class DropResource : MonoBehaviour
    {
        public Image image;
    }
}
