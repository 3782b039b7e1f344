/*
 * Shows the local player walking under the garden's visit anchor. Show creates the player five
 * units left of the anchor, facing right, and every three seconds Update sends it to a random
 * local x within five units of origin.
 */
using UnityEngine;
using ValsaNor;

public class VisitPlayerManager : MonoBehaviour
{
    float timer;
    float duration;

    //玩家走动范围
    private Vector3 origin;

    Player player;

    public void Show()
    {
        this.timer = 0;
        this.duration = 3f;
        // With origin at zero, walk targets are centred on the visit anchor's local origin.
        this.origin = Vector3.zero;

        this.player = Player.Create(Garden.instance.visitPlayerAnchor);

        player.Show
            (
            PlayerManager.GetInstance().playerData,
            ValsaNor.ConfigHelper.GetManager<DressManager>().currentAvatar
            );
        player.transform.localPosition = new Vector3(-5, 0, 0);
        player.dbAvatar.faceRight=true;

    }

    public void Recycle()
    {
        // The player is recycled before the component is destroyed, so no walker is left behind.
        player.Recycle();
        Destroy(this);
    }

    public static VisitPlayerManager Create()
    {
        VisitPlayerManager visitPlayerManager = Garden.instance.gameObject.AddComponent<VisitPlayerManager>();
        visitPlayerManager.Show();
        return visitPlayerManager;
    }

    void Update()
    {
        this.timer += Time.deltaTime;
        if (this.timer >= this.duration)
        {
            this.timer = 0;

            // For example, a draw of 2.5 sends the player to local (2.5, 0, 0).
            Vector3 target = this.origin + new Vector3(Random.Range(-5f,5f), 0, 0);
            player.MoveToLocal(target);
        }
    }
}
