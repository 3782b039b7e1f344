/*
 * Turns horizontal pointer drags on the garden pages into page changes. Pointer events from every
 * page start and end a drag, and Update advances at most one of three states per frame: slide,
 * then return, then pressed. A drag either eases back to its rest position or starts a half-second
 * slide that also moves the player anchors and backgrounds. returnDestination holds the rest
 * position captured on pointer down, and drag offsets, return targets and slide targets are all
 * measured from it. Show must run before any pointer event, because it binds the handlers and sets
 * pressedDistanceMax.
 */
using UnityEngine;
using System.Collections.Generic;

public class GardenSlider : MonoBehaviour
{
    /// <summary>
    /// Cached from Garden.instance in Show; every position this class reads or writes belongs to
    /// this garden's anchors.
    /// </summary>
    public Garden garden;
    /// <summary>
    /// Zero-based index of the current page. It stays within 0..pages.Count-1 because UpdatePressed
    /// returns instead of sliding past the first or last page.
    /// </summary>
    public int pageIndex;

    public bool isReturn;
    public float returnTimer;
    public float returnDuration;
    public Vector3 returnOrigin;
    /// <summary>
    /// Rest position of the page anchor, captured in OnPointerDown. It is the base for the drag
    /// offset, the target of Return and the origin of the page-width step in both slide methods.
    /// </summary>
    public Vector3 returnDestination;

    //page 或者 background
    public bool isSlide;
    public float slideTimer;
    public float slideDuration;
    /// <summary>
    /// slideTransforms, slideOrigins and slideDestinations are parallel lists read by the same
    /// index in UpdateSlide. Entry 0 is the page anchor, followed by the five entries added in
    /// CalculateBackgroundSlidePosition.
    /// </summary>
    public List<Vector3> slideOrigins;
    public List<Vector3> slideDestinations;

    public List<Transform> slideTransforms;

    public bool isPressed;
    /// <summary>
    /// pressedDistance is the accumulated drag in world units, clamped to plus or minus
    /// pressedDistanceMax. pressedSpeed converts pointer pixels into that distance.
    /// </summary>
    public float pressedX, pressedDistance, pressedDistanceMax,pressedSpeed;

    /// <summary>
    /// Invoked with the already changed page index and called without a null check, so both must be
    /// assigned before a drag can reach either edge.
    /// </summary>
    public System.Action<int> onPageSlideToLeft, onPageSlideToRight;

    public void Show()
    {
        garden = Garden.instance;

        this.pageIndex = 0;

        // Drag limit in world units. Getting within 0.01 of it on either side ends the drag.
        this.pressedDistanceMax = 0.5f;

        InitAction();
    }

    public void InitAction()
    {
        for(int i=0;i< Garden.instance.pages.Count; i++)
        {
            GardenPage page = Garden.instance.pages[i];
            // Assigning rather than adding replaces any handler the page already had.
            page.onPointerDown = new System.Action(OnPointerDown);
            page.onPointerUp = new System.Action(OnPointerUp);
        }
    }

    public void Recycle()
    {
        // Removes only this component; the Garden game object it was added to remains.
        Destroy(this);
    }

    public static GardenSlider Create()
    {
        GardenSlider gardenSlider = Garden.instance.gameObject.AddComponent<GardenSlider>();
        gardenSlider.Show();
        return gardenSlider;
    }

    public void Update()
    {
        // The else-if chain gives a running slide priority over a return, and a return priority
        // over an active press.
        if (isSlide)
        {
            UpdateSlide();
        }
        else if (isReturn)
        {
            UpdateReturn();
        }
        else if(isPressed)
        {
            UpdatePressed();
        }
    }

    //更新滑动
    public void UpdateSlide()
    {
        this.slideTimer += Time.deltaTime;
        if (this.slideTimer >= this.slideDuration)
        {
            // Snapping to the exact destinations once time is up removes whatever error an uneven
            // last deltaTime would leave in the interpolation.
            for (int i = 0; i < this.slideTransforms.Count; i++)
            {
                this.slideTransforms[i].position = this.slideDestinations[i];
            }
            this.isSlide = false;
        }
        else
        {
            // Linear progress; for example, 0.25 s into a 0.5 s slide gives rate 0.5, which places
            // every transform halfway.
            float rate = this.slideTimer / this.slideDuration;
            for (int i = 0; i < this.slideTransforms.Count; i++)
            {
                this.slideTransforms[i].position = Vector3.Lerp(this.slideOrigins[i], this.slideDestinations[i], rate);
            }
        }
    }

    //更新归位
    public void UpdateReturn()
    {
        this.returnTimer += Time.deltaTime;
        if (this.returnTimer >= this.returnDuration)
        {
            this.garden.pageAnchor.transform.position = this.returnDestination;
            this.isReturn = false;
        }
        else
        {
            float rate = this.returnTimer / returnDuration;
            Vector3 position = Vector3.Lerp(this.returnOrigin, this.returnDestination, rate);
            this.garden.pageAnchor.transform.position = position;
        }
    }

    //更新按下
    public void UpdatePressed()
    {
        // Speed shrinks as the drag nears the limit. At distance 0 it is 0.001 per pixel, and at
        // 0.25 of a 0.5 limit it is 0.0005, so the page resists more near the edge.
        this.pressedSpeed = 0.001f * (1 - Mathf.Abs(this.pressedDistance / this.pressedDistanceMax));

        var newX = Input.mousePosition.x;
        // pressedX is only set on pointer down, so each frame adds the whole pointer offset since
        // the press, scaled by the current speed. Holding the pointer still away from the start
        // point keeps pushing the drag toward the limit.
        float distance = (newX - this.pressedX)* this.pressedSpeed;

        pressedDistance += distance;

        // Dragging right to the limit moves to the previous page; on the first page there is none,
        // so the anchor returns to rest instead.
        if (this.pressedDistance > this.pressedDistanceMax - 0.01f)
        {
            this.isPressed = false;

            this.pressedDistance = this.pressedDistanceMax;

            if (this.pageIndex == 0)
            {
                Return();
            }
            else
            {
                SlideToLeft();

            }
        }

        // Dragging left to the limit moves to the next page; on the last page the anchor returns
        // instead.
        if (this.pressedDistance < -this.pressedDistanceMax + 0.01f)
        {
            this.isPressed = false;

            this.pressedDistance = -this.pressedDistanceMax;

            if (this.pageIndex == this.garden.pages.Count - 1)
            {
                Return();
            }
            else
            {
                SlideToRight();

            }
        }

        // This line also runs in the frame the drag ends, so the anchor sits exactly at the
        // clamped offset when the slide or return takes its origin from it.
        this.garden.pageAnchor.transform.position = this.returnDestination + new Vector3(this.pressedDistance, 0, 0);
    }

    //向左滑动
    public void SlideToLeft()
    {
        // Decremented first so that the callback and CalculateBackgroundSlidePosition both see the
        // new index.
        this.pageIndex--;
        this.onPageSlideToLeft(this.pageIndex);

        this.slideTransforms = new List<Transform>();
        this.slideOrigins = new List<Vector3>();
        this.slideDestinations = new List<Vector3>();

        //页面滑动
        this.slideTransforms.Add(this.garden.pageAnchor);
        this.slideOrigins.Add(this.garden.pageAnchor.position);
        // The previous page lies to the left, so the page anchor moves right by one page width
        // from its rest position.
        this.slideDestinations.Add(this.returnDestination + new Vector3(GardenPageParam.width, 0, 0));

        //背景滑动
        CalculateBackgroundSlidePosition();

        this.isSlide = true;
        this.slideTimer = 0;
        this.slideDuration = 0.5f;

    }

    //向右滑动
    public void SlideToRight()
    {
        this.pageIndex++;

        this.onPageSlideToRight(this.pageIndex);

        this.slideTransforms = new List<Transform>();
        this.slideOrigins = new List<Vector3>();
        this.slideDestinations = new List<Vector3>();

        //页面滑动
        this.slideTransforms.Add(this.garden.pageAnchor);
        this.slideOrigins.Add(this.garden.pageAnchor.position);
        // The next page lies to the right, so the page anchor moves left by one page width from
        // its rest position.
        this.slideDestinations.Add(this.returnDestination - new Vector3(GardenPageParam.width, 0, 0));

        //背景滑动
        CalculateBackgroundSlidePosition();

        this.isSlide = true;
        this.slideTimer = 0;
        this.slideDuration = 0.5f;
    }

    /// <summary>
    /// Appends the player anchors and the three backgrounds to the slide lists. It relies on the
    /// caller having just created the lists and added the page anchor at index 0.
    /// </summary>
    public void CalculateBackgroundSlidePosition()
    {
        this.slideTransforms.Add(garden.playerAnchor);
        this.slideTransforms.Add(garden.visitPlayerAnchor);
        this.slideTransforms.Add(garden.background1);
        this.slideTransforms.Add(garden.background2);
        this.slideTransforms.Add(garden.background3);

        this.slideOrigins.Add(garden.playerAnchor.position);
        this.slideOrigins.Add(garden.visitPlayerAnchor.position);
        this.slideOrigins.Add(garden.background1.transform.position);
        this.slideOrigins.Add(garden.background2.transform.position);
        this.slideOrigins.Add(garden.background3.transform.position);

        //rate 从0到1变化
        float rate = this.pageIndex / (float)(garden.pages.Count-1);

        // The player anchor and the visiting player anchor use the same border pair, so both land
        // at the same point.
        this.slideDestinations.Add(Vector3.Lerp(garden.playerRightBorder.position, garden.playerLeftBorder.position, rate));
        this.slideDestinations.Add(Vector3.Lerp(garden.playerRightBorder.position, garden.playerLeftBorder.position, rate));
        this.slideDestinations.Add(Vector3.Lerp(garden.background1RightBorder.position, garden.background1LeftBorder.position, rate));
        this.slideDestinations.Add(Vector3.Lerp(garden.background2RightBorder.position, garden.background2LeftBorder.position, rate));
        this.slideDestinations.Add(Vector3.Lerp(garden.background3RightBorder.position, garden.background3LeftBorder.position, rate));

        // Each destination keeps its origin's z, so only x and y are interpolated and the draw
        // depth is unchanged.
        for (int i=0; i<this.slideDestinations.Count; i++)
        {
            Vector3 destination = this.slideDestinations[i];
            destination.z = this.slideOrigins[i].z;
            this.slideDestinations[i] = destination;
        }
    }

    //滚动归位
    public void Return()
    {
        // The return starts from wherever the anchor currently is and eases back to
        // returnDestination over 0.25 s.
        this.isReturn = true;
        this.returnOrigin = this.garden.pageAnchor.position;
        this.returnTimer = 0;
        this.returnDuration = 0.25f;
    }

    public void OnPointerDown()
    {
        // Presses are ignored while a slide or return runs, so returnDestination is never
        // recaptured from a moving anchor.
        if (this.isSlide)
        {
            return;
        }

        if (this.isReturn)
        {
            return;
        }

        this.returnDestination = this.garden.pageAnchor.transform.position;
        this.isPressed = true;
        this.pressedX = Input.mousePosition.x;
        this.pressedDistance = 0f;
    }

    public void OnPointerUp()
    {
        if (this.isSlide)
        {
            return;
        }

        if (this.isReturn)
        {
            return;
        }

        // A pointer up without an accepted press, for example one rejected during an animation, is
        // ignored.
        if (!this.isPressed)
        {
            return;
        }

        this.isPressed = false;
        Return();
    }


}
