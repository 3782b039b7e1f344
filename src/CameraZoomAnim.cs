/*
 * Runs a one-time camera zoom as a component added to the camera. It moves toward a point while
 * shrinking the view, holds there, then moves back to the starting position while growing to the
 * fixed size, and finally removes itself. Play is the only setup path and starts the first phase.
 * Update then advances one phase per frame, with each timer counted in Time.deltaTime.
 */
using UnityEngine;

public class CameraZoomAnim : MonoBehaviour
{
    public bool isIdle;
    public bool isZoomIn;
    public bool isZoomOut;

    public float idleTimer;
    public float idleDuration;

    public float zoomInTimer;
    public float zoomInDuration;

    public float zoomOutTimer;
    public float zoomOutDuration;

    public float minSize;
    public float maxSize;

    public Vector2 origin;
    public Vector2 destination;

    public Camera gameCamera;
    public System.Action onZoomedIn;

    public static void Play(Camera gameCamera, float minSize, Vector2 destination, System.Action onZoomedIn = null)
    {
        CameraZoomAnim anim = gameCamera.gameObject.AddComponent<CameraZoomAnim>();
        anim.onZoomedIn = onZoomedIn;
        anim.gameCamera = gameCamera;
        anim.destination = destination;
        // Origin and maximum size come from MainCamera, so the zoom returns to the position and
        // size recorded in its Awake, not to wherever the camera happens to be now.
        anim.origin = MainCamera.instance.originPos;
        anim.idleTimer = 0f;
        anim.idleDuration = 3f;
        anim.zoomInTimer = 0f;
        anim.zoomInDuration = 1f;
        anim.zoomOutTimer = 0f;
        anim.zoomOutDuration = 1f;
        anim.minSize = minSize;
        anim.maxSize = MainCamera.instance.fixedSize;
        anim.isZoomIn = true;
        anim.isIdle = false;
        anim.isZoomOut = false;
    }

	public void Update()
	{
        if (isZoomIn)
        {
            zoomInTimer += Time.deltaTime;

            if (zoomInTimer >= zoomInDuration)
            {
                isZoomIn = false;
                isIdle = true;

                transform.SetPositionXY(destination);
                gameCamera.orthographicSize = minSize;

                if(onZoomedIn != null)
                {
                    // Called once, at the moment the zoom-in ends and before the 3-second hold
                    // begins.
                    onZoomedIn();
                }
            }
            else
            {
                // t runs from 0 to 1 over the phase. At 0.5 s into a 1 s zoom, the camera is
                // halfway to the destination and its size is halfway between maxSize and minSize.
                float t = zoomInTimer / zoomInDuration;
                
                Vector2 targetPos = Vector2.Lerp(origin, destination, t);
                gameCamera.transform.SetPositionXY(targetPos);

                float targetSize = Mathf.Lerp(maxSize, minSize, t);
                gameCamera.orthographicSize = targetSize;
            }
        }
        else if(isIdle)
        {
            idleTimer += Time.deltaTime;

            if (idleTimer >= idleDuration)
            {
                isIdle = false;
                isZoomOut = true;
            }
        }
        else if(isZoomOut)
        {
            zoomOutTimer += Time.deltaTime;

            if (zoomOutTimer >= zoomOutDuration)
            {
                // Unity delays Destroy until after the current Update loop, so the snap back to
                // the origin below still runs on this call.
                Destroy(this);

                transform.SetPositionXY(origin);
                gameCamera.orthographicSize = maxSize;
            }
            else
            {
                float t = zoomOutTimer / zoomOutDuration;

                Vector2 targetPos = Vector2.Lerp(destination, origin, t);
                gameCamera.transform.SetPositionXY(targetPos);

                float targetSize = Mathf.Lerp(minSize, maxSize, t);
                gameCamera.orthographicSize = targetSize;
            }
        }
	}
}
