/*
 * Scrolls one material's texture offset by uvAnimationRate per second, only while the renderer is
 * visible, stopping and starting the coroutine by name.
 */
using System.Collections;
using UnityEngine;

public class ScrollingUVs : MonoBehaviour
{
    public int materialIndex;
    public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
    public string textureName = "_MainTex";

    private Renderer renderer;// Начальный офсет текстуры
    private Vector2 uvOffset = Vector2.zero;
    void Awake()
    {
        renderer = GetComponent<Renderer>();// Нужно для управления UV
    }

    void OnBecameVisible()
    {
        StopCoroutine("UpdateRoutine");// На всякий :)
        StartCoroutine("UpdateRoutine");
    }

    void OnBecameInvisible()
    {
        StopCoroutine("UpdateRoutine");
    }

    private IEnumerator UpdateRoutine()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();

            uvOffset += uvAnimationRate * Time.deltaTime;
            // Wrapping by 2 keeps each component within (-1, 1]: for example, 1.1 becomes -0.9.
            if (uvOffset.x > 1)
                uvOffset.x -= 2;
            if (uvOffset.y > 1)
                uvOffset.y -= 2;

            renderer.materials[materialIndex].SetTextureOffset(textureName, uvOffset);
        }
    }
}
