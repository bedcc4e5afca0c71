using UnityEngine;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// Feeds an EnhancedScroller from a list of ints. Each int is the index of the row's data, which
/// the cell reads itself; the notice board is the list that uses it, so its cells are notice cells.
/// </summary>
public class EScrController : MonoBehaviour, IEnhancedScrollerDelegate
{
    public EnhancedScroller scroller;
    [SerializeField] NoticeCell prfCell;
    [SerializeField] float fCellSize = 100f;

    SmallList<int> datas;

    /// <summary>
    /// The list is kept, not copied: callers that change it afterwards reload or refresh the
    /// scroller themselves.
    /// </summary>
    public void LoadDatas(SmallList<int> list)
    {
        datas = list;
        if (scroller.Delegate != this)
            scroller.Delegate = this;
        scroller.ReloadData();
    }

    public int GetNumberOfCells(EnhancedScroller scr)
    {
        return datas == null ? 0 : datas.Count;
    }

    public float GetCellViewSize(EnhancedScroller scr, int dataIndex)
    {
        return fCellSize;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scr, int dataIndex, int cellIndex)
    {
        NoticeCell cell = scr.GetCellView(prfCell) as NoticeCell;
        cell.SetData(datas[dataIndex]);
        return cell;
    }
}
