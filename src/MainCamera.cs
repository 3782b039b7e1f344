/*
 * Sets up the main game camera. On Awake it registers itself as the shared instance and widens the
 * orthographic view so an 800 by 450 layout fits narrower screens. It also records the size and
 * position that CameraZoomAnim returns to. ShareDress arms a one-time screenshot of a UI
 * rectangle, which OnPostRender takes after the next render, saves as a PNG and passes to
 * ShareManager.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    public static MainCamera instance;
    public Camera gameCamera;

    private bool isShareDress;
    private RectTransform shareDressRect;

    public static Camera GetCamera()
    {
        return instance.gameCamera;
    }

    public float fixedSize
    {
        get; private set;
    }

    public Vector3 originPos
    {
        get; private set;
    }

    void Awake()
    {
        instance = this;

        float designWidth = 800f;
        float designHeight = 450f;

        float designAspect = designWidth / designHeight;

        float deviceWidth = Screen.width; //设备屏幕宽度
        float deviceHeight = Screen.height; //设备屏幕高度
        float deviceAspect = deviceWidth / deviceHeight;

        if(deviceAspect < designAspect)
        {
            // Keeps the design width visible by increasing the view height. On a 4:3 screen, 5 *
            // 1.778 / 1.333 gives about 6.67. Wider screens keep the camera's own size and record
            // 5 as the fixed size.
            float fsize = 5f * designAspect / deviceAspect;
            gameCamera.orthographicSize = fsize;
            fixedSize = fsize;
        }
        else
        {
            fixedSize = 5f;
        }

        originPos = transform.position;
    }

    public void ShareDress(RectTransform shareDressRect)
    {
        isShareDress = true;
        this.shareDressRect = shareDressRect;
    }

    /// <summary>
    /// Unity calls this after the camera finishes rendering, so ReadPixels copies the completed
    /// frame.
    /// </summary>
    void OnPostRender()
    {
        if (isShareDress)
        {
            Vector3[] corners = new Vector3[4];
            // Corner order is bottom-left, top-left, top-right, bottom-right, so screenCorners[0] to
            // screenCorners[2] spans the whole rect.
            shareDressRect.GetWorldCorners(corners);

            Vector2[] screenCorners = new Vector2[4];
            for (int i = 0; i < corners.Length; i++)
            {
                screenCorners[i] = RectTransformUtility.WorldToScreenPoint(Camera.main, corners[i]);
                Debuger.Log(screenCorners[i]);
            }

            Debuger.Log(screenCorners[2] - screenCorners[0]);
            Debuger.Log(Screen.width);
            Debuger.Log(Screen.height);

            // The rect starts at the rectangle's bottom-left screen point and spans to its
            // top-right, which matches the bottom-left origin ReadPixels uses.
            Rect rect = new Rect(screenCorners[0], screenCorners[2] - screenCorners[0]);
            Debuger.Log(rect);
            Texture2D texShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
            texShot.ReadPixels(rect, 0, 0);
            texShot.Apply();

            byte[] bytes = texShot.EncodeToPNG();
            Destroy(texShot);
            string fileName = Application.persistentDataPath + "/dressshot.png";
            System.IO.File.WriteAllBytes(fileName, bytes);

            Debuger.Log(string.Format("截屏了一张图片: {0}", fileName));

            // Cleared before sharing so that each ShareDress call produces a single capture.
            isShareDress = false;

            ShareManager.GetInstance().Share(ValsaNor.Language.GetStr("Common", "ShareTit"), ValsaNor.Language.GetStr("Common", "ShareContent"), fileName);
        }
    }
}
