/*
 * A Text component that, in play mode, steps its font size until the preferred text height matches
 * the rect's height scaled by the canvas factor. A mesh rebuild with changed text schedules the
 * search one frame later through a coroutine, and the result is written back to fontSize.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

/// <summary>
/// 自适应大小 属性默认
/// Best Fit = off
/// Best Fit = On
/// Min Size = 1
/// </summary>
public class BestfitText : Text
{
    /// <summary>
    /// Bounds reset at the start of each Bestfit run, so sizes stay within 1 to 29.
    /// </summary>
    private int VerticalMinSize;
    private int VerticalMaxSize;

    /// <summary>
    /// Last text a fit was scheduled for; writing fontSize rebuilds the mesh again, but the text
    /// then matches, so no new fit is scheduled.
    /// </summary>
    protected string FormerText;

    public BestfitText()
    {
    }

    protected void Update()
    {
    }

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        base.OnPopulateMesh(toFill);
        if (!Application.isPlaying) return;
        if (this.text != FormerText)
        {
            FormerText = text;
            StartCoroutine(this.DelayCall(Bestfit, 1));
        }
    }

    protected void Bestfit()
    {
        TextGenerationSettings inputTextGenerationSettings = base.GetGenerationSettings(rectTransform.rect.size);

        bool shrunk = false;
        bool grown = false;
        int count = 0;
        VerticalMinSize = 1;
        VerticalMaxSize = 29;
        // Steps down while the text is too tall and up while it is short, stopping when the
        // direction reverses. Example: 20 too tall, 19 too tall, 18 short, so shrunk is set and
        // the loop stops at 18. Or 20 short, 21 too tall, so grown is set and it drops back to 20
        // and stops.
        while (true)
        {
            count++;
            // Guard for a loop that never settles; it logs an error and keeps the size reached.
            if (count > 1000)
            {
                Debug.LogError("Crush");
                break;
            }

            float sizeAtCurrentFontSize = base.cachedTextGenerator.GetPreferredHeight(text, inputTextGenerationSettings);
            //如果sizeAtCurrentFontSize > this.rectTransform.rect.size.y則表示文字顯示範圍超過text的Scale +1
            //如果sizeAtCurrentFontSize < this.rectTransform.rect.size.y則表示文字顯示範圍小於text的Scale -1
            //要再慢慢調整讓button符合字體大小所以要再調+-1 但是當超過文字縮小的範圍時要回復原本設定值
            if (sizeAtCurrentFontSize > (this.rectTransform.rect.size.y * MainCanvas.GetCanvas().scaleFactor))
            {
                inputTextGenerationSettings.fontSize--;
                if (inputTextGenerationSettings.fontSize < VerticalMinSize)
                {
                    inputTextGenerationSettings.fontSize = VerticalMinSize;
                    break;
                }
                else if (inputTextGenerationSettings.fontSize > VerticalMaxSize)
                {
                    inputTextGenerationSettings.fontSize = VerticalMaxSize;
                }
                else
                {
                    if (grown == true)
                        break;
                    else
                        shrunk = true;

                }
            }
            else if (sizeAtCurrentFontSize < (this.rectTransform.rect.size.y * MainCanvas.GetCanvas().scaleFactor))
            {
                if (shrunk == true)
                    break;

                inputTextGenerationSettings.fontSize++;
                if (inputTextGenerationSettings.fontSize < VerticalMinSize)
                {
                    inputTextGenerationSettings.fontSize = VerticalMinSize;
                }
                else if (inputTextGenerationSettings.fontSize >= VerticalMaxSize)
                {
                    inputTextGenerationSettings.fontSize = VerticalMaxSize;
                    break;
                }
                else
                {
                    grown = true;

                }
            }
            else if (Mathf.Abs(sizeAtCurrentFontSize - (this.rectTransform.rect.size.y * MainCanvas.GetCanvas().scaleFactor)) <= 0.001f) break;
        }
        //FontSize
        base.fontSize = inputTextGenerationSettings.fontSize;
    }

    /// <summary>
    /// Waits the given number of frames (one for 1, none for 0) before invoking the action; a null
    /// action is skipped.
    /// </summary>
    protected IEnumerator DelayCall(UnityAction unityAction, int frame)
    {
        while (frame-- > 0)
            yield return null;
        if (unityAction != null)
            unityAction();
    }
}
