/*
 * Shows one advertised app as a clickable banner. Init stores the LoadedFile, then fills the icon
 * and the name label, and a click passes that same file to BannerRouter.ClickBanner. If the file
 * already holds its texture, the icon is assigned at once; otherwise a coroutine hides the image
 * and polls the async load every frame. Disabling the banner clears the texture.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Mimenia.SDK.BannerRouter;
using Mimenia.SDK.Networking;

/// <summary>
/// Контрол интерактивного банера.
/// </summary>
public class BannerButton : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Информация о рекламируемом приложении.
    /// </summary>
    protected LoadedFile myFile;

    /// <summary>
    /// Название игры.
    /// </summary>
    [SerializeField] protected Text text;
    /// <summary>
    /// Линк на иконку игры.
    /// </summary>
    [SerializeField] protected RawImage img;

    /// <summary>
    /// Инициализация информацией о рекламируемом приложении.
    /// </summary>
    /// <param name="_file"> Информация о рекламируемом приложении. </param>
    public void Init(LoadedFile _file)
    {
        myFile = _file;
        // The icon load runs before the label is set. ImageLoad returns early when no image is
        // wired or no file was given.
        ImageLoad();

        if (text != null)
        {
            text.text = myFile.GetValue(FileParam.NAME);    
        }
    }

    protected virtual void OnDisable()
    {
        if (img != null)
        {
            img.texture = null;
        }
    }

    /// <summary>
    /// Загружаем иконку игрушки.
    /// </summary>
    private void ImageLoad()
    {
        if (myFile == null || img == null) return;

        if (myFile.IsTextureLoaded)
        {
            img.texture = myFile.Texture;
        }
        else
        {
            StartCoroutine(ImageLoadRoutine());
        }
    }

    /// <summary>
    /// Корютина, загружает иконку.
    /// </summary>
    private IEnumerator ImageLoadRoutine()
    {
        // The image stays hidden until the task completes, so no empty or previous texture shows
        // while loading.
        img.enabled = false;
        var loading = myFile.GetTextureAsync();
        while(!loading.IsCompleted)
            yield return null;
        img.texture = loading.Result;
        img.enabled = true;
        yield return null;
    }

    /// <summary>
    /// Колбек нажатия.
    /// </summary>
    /// <param name="_eventData"></param>
    public virtual void OnPointerClick(PointerEventData _eventData)
    {
        BannerRouter.ClickBanner(myFile);
    }
}
