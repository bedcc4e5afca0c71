// Stand-in for EnhancedUI.EnhancedScroller: the scroller asks its delegate for the cells and keeps
// every cell active (no viewport, no culling); cell views are reused by their identifier.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier;
        [System.NonSerialized] public int cellIndex;
        [System.NonSerialized] public int dataIndex;

        public virtual void RefreshCellView() { }
    }

    public class EnhancedScroller : MonoBehaviour
    {
        IEnhancedScrollerDelegate scrDelegate;
        bool bReloadData;
        readonly List<EnhancedScrollerCellView> listActive = new List<EnhancedScrollerCellView>();
        readonly List<EnhancedScrollerCellView> listRecycled = new List<EnhancedScrollerCellView>();

        /// <summary>Setting the delegate reloads the data on the next Update.</summary>
        public IEnhancedScrollerDelegate Delegate
        {
            get { return scrDelegate; }
            set { scrDelegate = value; bReloadData = true; }
        }

        /// <summary>The cell views built by the last reload, in cell order.</summary>
        public IReadOnlyList<EnhancedScrollerCellView> ActiveCellViews { get { return listActive; } }

        void Update()
        {
            if (bReloadData) ReloadData();
        }

        public void ReloadData()
        {
            bReloadData = false;
            foreach (EnhancedScrollerCellView view in listActive)
            {
                view.gameObject.SetActive(false);
                listRecycled.Add(view);
            }
            listActive.Clear();
            if (scrDelegate == null) return;
            int count = scrDelegate.GetNumberOfCells(this);
            for (int i = 0; i < count; i++)
            {
                // Sizes are asked as the real layout does; nothing is laid out.
                scrDelegate.GetCellViewSize(this, i);
                EnhancedScrollerCellView view = scrDelegate.GetCellView(this, i, i);
                view.cellIndex = i;
                view.dataIndex = i;
                listActive.Add(view);
            }
        }

        public void RefreshActiveCellViews()
        {
            foreach (EnhancedScrollerCellView view in listActive.ToList()) view.RefreshCellView();
        }

        /// <summary>A recycled view with the prefab's identifier, or a new copy of the prefab.</summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            EnhancedScrollerCellView view = listRecycled.FirstOrDefault(v => v != null && v.cellIdentifier == cellPrefab.cellIdentifier);
            if (view == null) return Instantiate(cellPrefab, transform);
            listRecycled.Remove(view);
            view.gameObject.SetActive(true);
            return view;
        }
    }
}
