/*
 * A popup star that either waits out a configured lifetime and then plays its save animation, or,
 * when clicked, flies toward the minigame button and shortens that button's cooldown. The click
 * reparents the star under a new empty object whose position is animated, and Recycle restores the
 * original parent. Once saving is set, both the lifetime timer and further clicks stop.
 */
using UnityEngine;

public class GardenStar : PopUpPanel
{
    bool saving;
    float saveTimer;
    float saveDuration;

    bool flying;
    float flyTimer;
    float flyDuration;
    Vector3 flyOrigin;

    Transform originParent;

    public override void Show()
    {
        base.Show();

        this.saving = false;
        this.saveTimer = 0;
        // Lifetime in seconds before an unclicked star plays its save animation.
        this.saveDuration = ValsaNor.ConfigHelper.GetManager<AwardConfigManager>().GetStarLiveTime();

        this.flying = false;
        this.flyTimer = 0;
        this.flyDuration = 0.5f;
        originParent = null;
    }

    public override void Recycle()
    {
        base.Recycle();
        if(originParent != null)
        {
            transform.SetParent(originParent);
        }
    }

    public static GardenStar Create(Transform parent,bool isLeft =false)
    {
        GardenStar star = ResourceManager.Instantiate<GardenStar>
            ("Prefab/Garden", "GardenStar", parent);
        star.Show();

        // The left variant replaces the show animation that Show may already have started on this
        // Animator.
        if(isLeft)
            star.GetComponent<Animator>().Play("PanelShowLeft");

        return star;
    }

    void Update()
    {
        if (this.flying)
        {
            this.flyTimer += Time.deltaTime;
            if (this.flyTimer >= this.flyDuration)
            {
                this.flying = false;
                this.saving = true;
                // Plays the Save state on animator layer 1 from its beginning.
                this.GetComponent<Animator>().Play("Save",1,0);
            }

            // The target is read every frame, so the star follows the button if it moves.
            Vector3 targetV = EnterMinigameButton.instance.transform.position;

            float rate = this.flyTimer / this.flyDuration;

            //平滑插值
            float fixedRate = 
                EaseUtil.GetPercent(rate);
            //当前位置 = 方式（源位置，终止位置，速率）
            float x = Mathf.Lerp(this.flyOrigin.x, targetV.x, fixedRate);
            // x uses the eased rate while y uses the linear one, so the flight path curves rather
            // than following a straight line.
            float y = Mathf.Lerp(this.flyOrigin.y, targetV.y, rate);
            float z = this.transform.position.z;

            // Moves the wrapper object created in OnClick, leaving the star's local offset under
            // it unchanged.
            this.transform.parent.position = new Vector3(x, y, z);
        }
        else
        {
            if(this.saving)
            {
                return;
            }

            this.saveTimer += Time.deltaTime;
            if (this.saveTimer < this.saveDuration)
            {
                return;
            }

            this.saving = true;
            this.GetComponent<Animator>().Play("Save", 1, 0);

        }
    }

    public void OnClick()
    {
        if (this.saving)
        {
            return;
        }

        if (this.flying)
        {
            return;
        }

        // Remembered so Recycle can move the star back out of the wrapper.
        originParent = transform.parent;

        // The wrapper starts at the star's world position and rotation, so reparenting does not
        // visibly move the star.
        GameObject go = new GameObject();
        Transform tf = go.transform;

        tf.position = transform.position;
        tf.rotation = transform.rotation;

        transform.SetParent(tf);

        this.flying = true;
        this.flyOrigin = this.transform.position;

        float starCdTime = ValsaNor.ConfigHelper.GetManager<AwardConfigManager>().GetStarCdTime();
        EnterMinigameButton.ReduceCD(starCdTime);

        SoundManager.PlayEffect("StarClip", 1f);
    }
}
