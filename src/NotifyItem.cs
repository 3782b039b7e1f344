/*
 * A list row that shows one announcement. Assigning data fills the title, date and content labels
 * and shows or hides the image. If there is an image path, the texture is downloaded
 * asynchronously. When it arrives, it is turned into a sprite and the row is resized to keep the
 * picture's proportions.
 */
using ValsaNor;
using UnityEngine.UI;
using UnityEngine;

public class NotifyItem : ItemRenderer
{
    public Text title;
    public Text date;
    public Text content;
    public Image image;

    public override object data
    {
        get
        {
            return base.data;
        }

        set
        {
            base.data = value;
            NotifyData notifyData = value as NotifyData;
            if (notifyData != null)
            {
                title.text = notifyData.title;
                date.text = notifyData.date;
                content.text = notifyData.content;
                // A row without an image path hides its image, which also clears any image left
                // from an earlier use of the row.
                if (StringUtil.Empty(notifyData.imagepath))
                {
                    image.gameObject.SetActive(false);
                }
                else
                {
                    image.gameObject.SetActive(true);
                    URLRequest urlRequest = URLRequest.Enqueue(notifyData.imagepath);
                    // The image loads asynchronously, so a texture that arrives after the row was
                    // recycled for other data is dropped.
                    urlRequest.ResultEvent.AddListener((URLRequestResult result) =>
                    {
                        // The check against data matters because rows are reused. If the row now
                        // shows another announcement, the texture that arrived is discarded.
                        if (result.success && data == notifyData)
                        {
                            var texture = result.GetTexture2D();
                            // A pivot of Vector2.zero puts the sprite's pivot at its bottom-left
                            // corner.
                            image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                            LayoutElement layoutElement = image.GetComponent<LayoutElement>();
                            layoutElement.preferredWidth = (this.transform as RectTransform).sizeDelta.x;
                            // The height keeps the texture's aspect ratio at the row's width. For
                            // example, a 600-wide row and a 300x150 texture give a height of 600 /
                            // 300 * 150 = 300.
                            layoutElement.preferredHeight = layoutElement.preferredWidth / texture.width * texture.height;
                        }
                    });
                }
            }
        }
    }
}
