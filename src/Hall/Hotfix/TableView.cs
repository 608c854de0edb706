/*
 * Recycles a fixed set of item instances so a ScrollRect can show a long list in rows (vertical)
 * or columns (horizontal) of count items each. Reset sizes the content and, on its first call,
 * fills a pool of inactive clones. After that, Update compares the first visible index with
 * m_firstIdx each frame and moves items between the pool and the front or back of m_itemLst. Each
 * placed item is positioned from its data index and handed to ItemRefresh to fill in, and
 * ViewEndEvent fires when the far end is reached.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Hall.Hotfix
{
    /// <summary>
    /// 实现滑动不卡顿
    /// </summary>
    [DisallowMultipleComponent]
    public class TableView : MonoBehaviour
    {
        [SerializeField]
        private ScrollRect m_ScrollRect;
        [SerializeField]
        private GameObject m_ItemPrefab;
        /// <summary>
        /// Items per row (vertical) or per column (horizontal); it is a divisor throughout, so it
        /// must be at least 1.
        /// </summary>
        [Tooltip("默认行列")]
        public int count = 1;
        public int space = 0;
        [Tooltip("顶部填充")]
        public int paddingTop = 0;
        [Tooltip("左边填充")]
        public int paddingLeft = 0;
        public System.Action<GameObject, int> ItemRefresh;
        public System.Action ViewEndEvent;

        private int m_listSize = 0;
        private int m_showCount = 0;
        private bool m_isLimit; // 到底了

        /// <summary>
        /// Data index of m_itemLst[0]; the list holds consecutive ascending indices from here.
        /// </summary>
        private int m_firstIdx;
        private List<GameObject> m_itemLst = new List<GameObject>();
        private Queue<GameObject> m_UnUseItems = new Queue<GameObject>();

        private int GetShowCount()
        {
            RectTransform tran = (RectTransform)m_ItemPrefab.transform;
            int c = 0;
            if (m_ScrollRect.vertical)
            {
                // Viewport height 500, item height 100 and space 10 give ceil(510 / 110) = 5 rows;
                // the extra row added below covers rows cut off at both edges, giving 6 * count
                // items.
                c = Mathf.CeilToInt((m_ScrollRect.viewport.rect.height + space) / (tran.sizeDelta.y + space));
            }
            else
            {
                c = Mathf.CeilToInt((m_ScrollRect.viewport.rect.width + space) / (tran.sizeDelta.x + space));
            }

            return (c + 1) * count;
        }

        private void InitContent()
        {
            RectTransform tran = m_ScrollRect.content;
            RectTransform rect = (RectTransform)m_ItemPrefab.transform;

            if (m_ScrollRect.vertical)
            {
                // Content is pinned to the top and the prefab is anchored to the top edge with
                // pivot y 0.5, so OnRefreshItem's negative y runs down from the content top to an
                // item centre; clones made later take these settings from the prefab.
                tran.anchorMin = new Vector2(0, 1);
                tran.anchorMax = new Vector2(1, 1);
                tran.pivot = new Vector2(0.5f, 1f);


                rect.anchorMin = new Vector2(rect.anchorMin.x, 1);
                rect.anchorMax = new Vector2(rect.anchorMax.x, 1);
                rect.pivot = new Vector2(rect.pivot.x, 0.5f);
            }
            else
            {
                // Horizontally the same holds from the left edge, with pivot x 0.5.
                tran.anchorMin = new Vector2(0, 0);
                tran.anchorMax = new Vector2(0, 1);
                tran.pivot = new Vector2(0, 0.5f);

                rect.anchorMin = new Vector2(0, rect.anchorMin.y);
                rect.anchorMax = new Vector2(0, rect.anchorMax.y);
                rect.pivot = new Vector2(0.5f, rect.pivot.y);
            }
        }

        private void CreatePool()
        {
            for (int i = 0; i < m_showCount; i++)
            {

                GameObject obj = Instantiate(m_ItemPrefab);
                m_UnUseItems.Enqueue(obj);
                obj.transform.SetParent(m_ScrollRect.content.transform, false);
                obj.SetActive(false);
            }
        }

        private void CreatePool(int num)
        {
            for (int i = 0; i < num; i++)
            {
                GameObject obj = Instantiate(m_ItemPrefab);
                m_UnUseItems.Enqueue(obj);
                obj.transform.SetParent(m_ScrollRect.content.transform, false);
                obj.SetActive(false);
            }
        }

        private void RefContent()
        {
            RectTransform tran = m_ScrollRect.content;
            Vector2 itemSize = ((RectTransform)m_ItemPrefab.transform).sizeDelta;
            // 7 items with count 2 need ceil(3.5) = 4 rows; with item height 100, space 10 and no
            // padding the content becomes 430 tall, but never smaller than the viewport.
            int idx = Mathf.CeilToInt((m_listSize * 1.0f) / count);
            Vector2 size = tran.sizeDelta;

            if (m_ScrollRect.vertical)
            {
                size.y = Mathf.Max(m_ScrollRect.viewport.rect.height, (idx * itemSize.y) + (idx - 1) * space + paddingTop);

            }
            else
            {
                size.x = Mathf.Max(m_ScrollRect.viewport.rect.width, (idx * itemSize.x) + (idx - 1) * space + paddingLeft);
            }

            tran.sizeDelta = size;
        }

        //获取第一个编号
        private int GetFirstIdx()
        {
            if (m_ScrollRect == null || m_ItemPrefab == null)
            {
                return 0;
            }
            RectTransform content = m_ScrollRect.content;
            RectTransform rect = (RectTransform)m_ItemPrefab.transform;
            Vector2 itemSize = rect.sizeDelta;
            Rect viewRect = m_ScrollRect.viewport.rect;
            if (m_ScrollRect.vertical)
            {
                float start = 0;


                float end = start + (content.sizeDelta.y - viewRect.height);
                // localPosition.y grows as the content scrolls up and is clamped to 0..(content
                // height - viewport height). A position of 250 with item height 100 and space 10
                // gives row floor(2.27) = 2, which is index 2 * count.
                float posY = Mathf.Max(content.localPosition.y, start);
                return Mathf.FloorToInt((Mathf.Min(posY, end) - start) / (space + itemSize.y)) * count;
            }
            else
            {
                float start = 0;

                float end = content.sizeDelta.x - viewRect.width;
                float posX = -content.localPosition.x;
                return Mathf.FloorToInt((Mathf.Min(Mathf.Max(start, posX), end) - start) / (space + itemSize.x)) * count;
            }
        }

        /// <summary>
        /// Grows the pool by one when it is empty. The after flag picks the end or the front of
        /// m_itemLst, and callers must pick so the list stays in index order.
        /// </summary>
        public GameObject GetObj(bool after = true)
        {
            if (m_UnUseItems.Count <= 0)
            {
                CreatePool(1);
            }
            GameObject obj = m_UnUseItems.Dequeue();
            if (after)
            {
                m_itemLst.Add(obj);
            }
            else
            {
                m_itemLst.Insert(0, obj);
            }
            obj.SetActive(true);
            return obj;
        }

        public void PutObj(bool after = true)
        {
            if (m_itemLst.Count <= 0)
                return;
            // Takes the last (after) or first item back to the pool, inactive; it does nothing on
            // an empty list.
            int idx = after ? m_itemLst.Count - 1 : 0;
            GameObject obj = m_itemLst[idx];
            m_itemLst.RemoveAt(idx);
            obj.SetActive(false);
            m_UnUseItems.Enqueue(obj);
        }

        private void OnRefreshItem(GameObject obj, int index)
        {
            if (obj == null) return;
            RectTransform rect = (RectTransform)m_ItemPrefab.transform;
            Vector2 itemSize = rect.sizeDelta;
            Rect viewRect = m_ScrollRect.viewport.rect;
            Vector2 itemPivot = rect.pivot;

            int idx = index / count;
            int secIdx = index % count;
            if (m_ScrollRect.vertical)
            {
                // Index 5 with count 2 is row 2, slot 1. With viewport width 600 each slot is 300
                // wide, so x = -300 + 300 * 1.5 = 150 for pivot x 0.5, and item height 100 with
                // space 10 gives y = -250 - 20 = -270.
                float secSize = viewRect.width / count;
                (obj.transform as RectTransform).anchoredPosition = new Vector3(-viewRect.width * 0.5f + secSize * (secIdx + itemPivot.x), -itemSize.y * (idx + 0.5f) - space * idx - paddingTop, 0);
            }
            else
            {
                float secSize = viewRect.height / count;
                (obj.transform as RectTransform).anchoredPosition = new Vector3(itemSize.x * (idx + 0.5f) + space * idx + paddingLeft, viewRect.height * 0.5f - secSize * (secIdx + 1 - itemPivot.y), 0);
            }
            obj.name = index.ToString();
            OnRefreshItemAction(obj, index);
        }

        private void OnRefreshItemAction(GameObject obj, int index)
        {
            if (ItemRefresh != null)
            {
                ItemRefresh.Invoke(obj, index);
            }
        }
        private void CheckEndEvent()
        {
            RectTransform content = m_ScrollRect.content;
            Rect viewRect = m_ScrollRect.viewport.rect;
            float s = 0;
            float posY = 0;
            if (m_ScrollRect.vertical)
            {
                s = content.sizeDelta.y - viewRect.height;
                posY = Mathf.Max(content.localPosition.y, 0);
            }
            else
            {
                s = content.sizeDelta.x - viewRect.width;
                posY = Mathf.Max(0, -content.localPosition.x);
            }

            // The check s > 0 keeps a list that fits in the viewport from reporting its end;
            // m_isLimit fires the event once per arrival and rearms when the view moves back.
            if (posY >= s && s > 0)
            {
                if (!m_isLimit)
                {
                    m_isLimit = true;
                    ViewEndEvent?.Invoke();
                }
            }
            else
            {
                m_isLimit = false;
            }
        }


        public void InitItems()
        {
            m_firstIdx = GetFirstIdx();
            int maxNum = m_showCount;
            // Placed items are reused for the first num indices, surplus ones go back from the
            // end, and new ones are added up to m_showCount or the end of the list; 3 entries with
            // m_showCount 6 show 3 items.
            int num = Mathf.Min(m_itemLst.Count, m_listSize - m_firstIdx);
            for (int i = 0; i < num; i++)
            {
                OnRefreshItem(m_itemLst[i], m_firstIdx + i);
            }
            for (int i = m_itemLst.Count - 1; i >= num; i--)
            {
                PutObj(true);
            }
            for (int i = num; i < maxNum; i++)
            {
                if (m_firstIdx + i < m_listSize)
                {
                    GameObject obj = GetObj(true);
                    OnRefreshItem(obj, m_firstIdx + i);
                }
            }
        }

        private void CheckItemsRef()
        {
            int idx = GetFirstIdx();
            if (idx < 0)
            {
                return;
            }
            // When scrolling toward the start, items beyond the new window leave from the end,
            // then missing indices are inserted at the front from high to low to keep ascending
            // order. For first index 4 to 2, with m_showCount 6 and 20 entries, 9 and 8 leave,
            // then 3 and 2 come in.
            if (m_firstIdx > idx)//上移 往上加        
            {
                int num = Mathf.Min(m_firstIdx + m_showCount, m_listSize) - 1;
                int maxEnd = Mathf.Min(idx + m_showCount, m_listSize);
                for (int i = num; i >= maxEnd; i--)
                {
                    PutObj(true);
                }
                for (int i = Mathf.Min(m_firstIdx, idx + m_showCount) - 1; i >= idx; i--)
                {
                    GameObject obj = GetObj(false);
                    OnRefreshItem(obj, i);
                }
            }
            else if (m_firstIdx < idx) //下移 往下加
            {
                // When scrolling toward the end, one item leaves the front per index passed, and
                // the Max/Min bounds add only indices not already shown. From 2 to 4 with
                // m_showCount 6, 2 and 3 leave and 8 and 9 come in.
                for (int i = m_firstIdx; i < idx; i++)
                {
                    PutObj(false);
                }
                int end = Mathf.Min(m_listSize, idx + m_showCount);
                for (int i = Mathf.Max(m_firstIdx + m_showCount, idx); i < end; i++)
                {
                    GameObject obj = GetObj(true);
                    OnRefreshItem(obj, i);
                }
            }
            m_firstIdx = idx;
            CheckEndEvent();
        }

        private void Awake()
        {
            InitContent();
        }

        public void MoveToItem(int idx)
        {
            RectTransform tran = m_ScrollRect.content;
            Vector3 pos = tran.localPosition;
            Vector2 size = ((RectTransform)m_ItemPrefab.transform).sizeDelta;
            // Index 5 with count 2 is row lnum 3, so with item height 100 and space 10 the content
            // moves to y = 200 + 10 = 210; InitItems then rebuilds the window at once.
            int lnum = Mathf.CeilToInt((idx + 1) * 1f / count);
            if (m_ScrollRect.vertical)
            {
                pos.y = (lnum - 1) * size.y + Mathf.Max(0, (lnum - 2) * space);
            }
            else
            {
                pos.x = -((lnum - 1) * size.x + Mathf.Max(0, (lnum - 2) * space));
            }
            tran.localPosition = pos;
            InitItems();
        }

        /// <summary>
        /// 重置 数量
        /// </summary>
        /// <param name="count"></param>
        public void Reset(int count)
        {
            // The pool is sized from the viewport on the first call only, so the viewport needs
            // its final size by then; the parameter count, not the field, is the new entry count.
            if (m_showCount <= 0)
            {
                m_showCount = GetShowCount();
                CreatePool();
            }
            m_listSize = count;
            RefContent();
            InitItems();
            // Cancels leftover inertia so the view does not drift over the new list.
            m_ScrollRect.StopMovement();
        }
        public int GetListSize()
        {
            return m_listSize;
        }

        public List<GameObject> GetItems()
        {
            return m_itemLst;
        }

        private void Update()
        {
            if (m_listSize != 0)
            {
                CheckItemsRef();
            }
        }
    }
}
