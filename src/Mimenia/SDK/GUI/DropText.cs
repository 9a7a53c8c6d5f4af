/*
 * Floating text kept in a static pool. Instantiate reuses the top pooled instance or clones the
 * prefab. Initialize shows the text with a random offset of up to 20 units on each axis. Destroy
 * hides the text and returns the instance to the pool. UI anchors are placed once; other anchors
 * are followed in screen space every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
    public class DropText : MonoBehaviour
    {
		[SerializeField] private Text dropText;
        
        private GameObject anchorGameObject;
        private Vector3 randomOffset;
        private const float RANDOM_OFFSET = 20f;
        
		private static Stack<DropText> dropTextPool;
		
		public static DropText Instantiate(DropText dropTextPrefab)
        {
            // A destroyed Unity object on top of the stack compares equal to null, so a fresh
            // clone is made instead.
            if (dropTextPool == null || dropTextPool.Count == 0 || dropTextPool.Peek() == null)
            {
                return UnityEngine.Object.Instantiate(dropTextPrefab);
            }

            // A popped instance gets its text object back in Initialize.
            return dropTextPool.Pop();
        }

		public void Initialize(string text, GameObject go)
        {
            if (go != null)
            {
                dropText.gameObject.SetActive(true);
                dropText.text = text;
                anchorGameObject = go;
                
                randomOffset = new Vector3(UnityEngine.Random.Range(-RANDOM_OFFSET, RANDOM_OFFSET),
                                           UnityEngine.Random.Range(-RANDOM_OFFSET, RANDOM_OFFSET),
                                           0);

                // A UI-layer anchor gets the offset once as a local position; other anchors are
                // handled in LateUpdate.
                if (anchorGameObject.layer == (int) LayerIndex.UI)
                {
                    transform.localPosition = randomOffset;
                }
            }
            else
            {
                // A null anchor sends the instance straight back to the pool.
                Destroy();
            }
        }

		public void Destroy()
        {
            if (dropTextPool == null)
            {
                dropTextPool = new Stack<DropText>();
            }

			// Only the child text is deactivated; the pooled object stays active.
			dropText.gameObject.SetActive(false);
            dropTextPool.Push(this);
        }

		private void LateUpdate()
        {
            if (anchorGameObject != null && anchorGameObject.layer != (int) LayerIndex.UI)
            {
                // WorldToScreenPoint gives pixels, so the offset is in pixels here; Camera.main
                // must exist.
                transform.position = randomOffset + Camera.main.WorldToScreenPoint(anchorGameObject.transform.position);
            }
        }
    }
}
