/*
 * A pickup that, after SetDrop, waits briefly at its drop point, then flies toward a target
 * transform and, on arrival, adds its goods through DataHandler.AddGoods and hides itself.
 * CancelDrop hides it with nothing added, and IsDrop tells whether a flight is still running.
 */
using IVDataFormat;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class DropItemObject : MonoBehaviour
{
    /// <summary>
    /// Seconds the item stays still at the drop point before it starts to fly.
    /// </summary>
    private const float F_Wait = 0.5f;
    private const float F_Speed = 15f;

    private nGoods goods;
    private Transform trfTarget;
    private float fWait;
    private bool bDrop;

    public void SetDrop(nGoods dropgoods, Vector3 pos, Transform trftarget)
    {
        goods = dropgoods;
        trfTarget = trftarget;
        fWait = F_Wait;
        transform.position = pos;
        bDrop = true;
        gameObject.SetActive(true);
    }

    public bool IsDrop()
    {
        return bDrop;
    }

    public void CancelDrop()
    {
        bDrop = false;
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (!bDrop)
            return;
        if (fWait > 0f)
        {
            fWait -= Time.deltaTime;
            return;
        }
        // MoveTowards never overshoots, so the last step lands on the target. At 15 units per
        // second and 60 frames per second, each step is 0.25.
        transform.position = Vector3.MoveTowards(transform.position, trfTarget.position, F_Speed * Time.deltaTime);
        if (Vector3.Distance(transform.position, trfTarget.position) > 0.1f)
            return;
        bDrop = false;
        DataHandler.AddGoods(new nGoods[] { goods }, DataHandler.Goods, false);
        gameObject.SetActive(false);
    }
}
