/*
 * Flies the object it is added to from its current position to the main panel's status icon over 1
 * second, then destroys it. Create adds the component and calls Show, which captures the origin
 * and a fixed destination. The destination keeps the object's own z.
 */
using UnityEngine;

public class FlowerGoldAnim : MonoBehaviour
{
    private bool move;
    private float timer;
    private float duration;
    private Vector3 origin;
    private Vector3 destination;

    public void Show()
    {
        move = true;
        timer = 0f;
        duration = 1f;
        origin = transform.position;
        destination = MainPanel.instance.statusIcon.transform.position;
        destination.z = transform.position.z;
    }

    public void Recycle()
    {
        Destroy(gameObject);
    }

    public static FlowerGoldAnim Create(GameObject gameObject)
    {
        FlowerGoldAnim anim = gameObject.AddComponent<FlowerGoldAnim>();
        anim.Show();
        return anim;
    }

    private void Update()
    {
        if (!move)
            return;
        timer = timer + Time.deltaTime;
        if (timer >= duration)
        {
            transform.position = destination;
            Recycle();
            return;
        }
        float percent = timer / duration;
        // X is eased through EaseUtil.GetPercent while Y stays linear, so the path bends; at timer
        // 0.5 the object is exactly halfway in Y.
        float nowX = Mathf.Lerp(origin.x, destination.x, EaseUtil.GetPercent(percent));
        float nowY = Mathf.Lerp(origin.y, destination.y, percent);
        transform.position = new Vector3(nowX, nowY, transform.position.z);
    }
}
