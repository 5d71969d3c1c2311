/*
 * Implements a recycling grid scroll view on top of NGUI. Init builds a soft-clipped panel, a drag
 * collider the size of the clip area and a fixed pool of slot objects covering the visible lines
 * plus mExtraLines, and Update then copies mCloneItem into the slots a few per frame. Dragging
 * moves the panel and its clip offset in opposite directions, so the content slides under a fixed
 * window, and WrapContent jumps any slot that leaves the window by whole pool lengths so it can
 * show another data index. A slot's local position alone gives its data index through
 * GetRealIndex, and onUpdateItem rebinds the item each time that index changes. LateUpdate carries
 * movement on with fading momentum after release and uses a SpringPanel to pull the content back
 * when it ends past either end.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Unity Tools NGUI
/// </summary>
public class UT_UIScrollView : MonoBehaviour {
    /// <summary>
    /// Every realIndex passed to these callbacks is the data index worked out from the item's slot
    /// position, counted line by line along the scroll direction.
    /// </summary>
    public delegate void OnUpdateItem(GameObject go, int realIndex);
    public delegate void OnClickItem(GameObject go, int realIndex);
    public delegate void OnPressItem(GameObject go, bool press, int realIndex);
    public delegate void OnLongPressItem(GameObject go, int realIndex);
    public delegate void OnSelectItem(GameObject go, bool selected, int realIndex);
    public delegate void OnDestroyGo(GameObject go);

	/// <summary>
	/// Being static, this switch is shared by every scroll view: when true, UpdateAllItems rebinds
	/// all slots at once; when false, it hides them and Update rebinds mInitPerFrame of them per
	/// frame.
	/// </summary>
	public static bool mUpdateOnce = false;

    public int mPanelDepth;         // 显示面板层次
    public int mColumn;             // 滚动列数
    public int mRow;                // 滚动行数
    public bool mHorizontal;        // 是否水平滚动
    public int mExtraLines;         // 除可见项目外,额外循环使用的项目数量
    /// <summary>
    /// Added to the clip size along the scroll axis only; it also shifts the first line's position
    /// and is subtracted from the end scroll limit in ResizeItemCount.
    /// </summary>
    public float mExtraClipSpace;   // 剪切区域额外尺寸

    /// <summary>
    /// Copied items are shifted by this amount inside their slot, leftward for horizontal lists and
    /// upward for vertical ones.
    /// </summary>
    public float mCenterOffset;     // 内容元素物件偏移中心点

    public float mItemWidth;        // 滚动元素单位宽度
    public float mItemHeight;       // 滚动元素单位高度

    /// <summary>
    /// Also the batch size when Update rebinds slots after UpdateAllItems.
    /// </summary>
    public int mInitPerFrame = 5;       // 初始化，每帧排列Item数量
    public GameObject mDefaultItemBG;   // 默认滚动子项背景

    public OnUpdateItem onUpdateItem;       // 更新滚动项目回调
    /// <summary>
    /// Click, press and long-press handlers are hooked up only when an item object is first bound,
    /// so these must be assigned before items load; setting them later does not reach items already
    /// bound.
    /// </summary>
    public OnClickItem onClickItem;         // 单击滚动项目回调
    public OnPressItem onPressItem;         // 压下滚动项目回调
    public OnLongPressItem onLongPressItem; // 长压滚动项目回调
    public OnSelectItem onSelectItem;       // 选择滚动项目回调
    public OnDestroyGo onDestoryGo;

    /// <summary>
    /// Assigning this directly skips the limit and refresh work that ResizeItemCount does.
    /// </summary>
    public int mItemCount { get; set; }
    public GameObject mCloneItem { get; set; }
    public bool mItemLoaded { get; set; }

    private UIPanel mPanel;                 // NGUI面板
    private Transform mPanelTransform;      // 面板Transform
    private Transform mDragTransform;      // 用于拖拽的Transform
    private Transform mGridTransform;       // Grid Transform

    private SpringPanel mSpringPanel;
    private Plane mPlane;
    private Vector3 mMomentum;
    /// <summary>
    /// Panel local position at the far end of scrolling, negative x for horizontal lists and
    /// positive y for vertical ones; the start is the origin.
    /// </summary>
    private Vector3 mLimitScroll = Vector3.zero;
    /// <summary>
    /// Signed length of all data lines along the scroll axis (positive x, negative y), used by
    /// WrapContent to keep slots inside the data range.
    /// </summary>
    private Vector3 mLimitItem = Vector3.zero;
    private Vector3 mLastHitPosition;
    /// <summary>
    /// Center of the first line along the scroll axis, in grid space; slot layout and index maths
    /// are relative to it.
    /// </summary>
    private Vector3 mInitItemOffset = Vector3.zero;
    private float mSlowStrength = 9.0f;
    private float mMomentumAmount = 0.4f;
    private bool mInitialized;
    public bool mNeedRefresh = false;
    private int mItemLoadCount;
    private bool mCanMove;                  // 正常是否允许移动
    private bool mDragging;                 // 是否正在拖动
    private bool mSpringMoving;             // 是否正在回弹
    private int mOutOfRange = 0;            // 移动后是否越界: 0:不越界，1:超出开始，2:超出结尾
    private float mExtent;                  // 循环元素总长度
    private int mMinIndex;
    private int mMaxIndex;
    private bool mAllItemInView;            // 是否所有元素可见
    /// <summary>
    /// Holds the empty slots until loading ends; Update then replaces each entry with the item
    /// copied into that slot, so later code reaches the slot through transform.parent.
    /// </summary>
    private GameObject[] mChildren;          // 存放所有子物体的数组
    /// <summary>
    /// Half-open range of mChildren still waiting for the batched rebind in Update; both start at
    /// zero, so nothing runs until UpdateAllItems sets them.
    /// </summary>
    private int mUpdateRangeStart;
    private int mUpdateRangeEnd;
    /// <summary>
    /// Marks item objects that already got their listeners, so rebinding the same object never adds
    /// them twice.
    /// </summary>
    private Dictionary<GameObject, bool> mInitDrag = new Dictionary<GameObject, bool>();

    /// <summary>
    /// Differences under 0.00001 count as equal; used to test whether momentum has died out.
    /// </summary>
    private bool FloatEqual(float a, float b)
    {
        float val = a - b;
        if (val > -0.00001f && val< 0.00001)
            return true;
        return false;
    }
    void Start()
    {
        Init();
    }

    /// <summary>
    /// Tells the destroy listener first, then clears every callback.
    /// </summary>
    void OnDestroy()
    {
        if (onDestoryGo != null) onDestoryGo(gameObject);
        onDestoryGo = null;

        onUpdateItem = null;
        onClickItem = null;
        onPressItem = null;
        onLongPressItem = null;
        onSelectItem = null;
    }
    /// <summary>
    /// Builds the hierarchy once; while mCloneItem is unset it returns false and builds nothing, so
    /// Update retries it each frame.
    /// </summary>
    bool Init()
    {
        if (mInitialized) return  true;
        if (mCloneItem == null) return false;
        // 创建裁切面板
        GameObject go = NGUITools.AddChild(gameObject);
        go.name = "ScrollPanel";
        mPanel = go.AddComponent<UIPanel>();
        // A depth of zero or below falls back to 1.
        mPanel.depth = mPanelDepth > 0 ? mPanelDepth : 1;
        mPanel.clipping = UIDrawCall.Clipping.SoftClip;
        mPanelTransform = go.transform;

        // 创建剪切区域矩形
        float w = mColumn * mItemWidth;
        float h = mRow * mItemHeight;
        if (mHorizontal)
        {
            w += mExtraClipSpace;
        }
        else
        {
            h += mExtraClipSpace;
        }
        mPanel.baseClipRegion = new Vector4(0, 0, w, h);
        // One full wrap cycle, the pool length along the scroll axis: 3 visible rows plus 2 extra
        // rows of height 100 give 500.
        mExtent = mHorizontal ? mItemWidth * (mColumn + mExtraLines) : mItemHeight * (mRow + mExtraLines);

        // 创建用于拖拽的Object
        GameObject go2 = NGUITools.AddChild(gameObject);
        go2.name = "DragObject";
        mDragTransform = go2.transform;
        UIWidget wid = go2.AddComponent<UIWidget>();
        BoxCollider col = go2.AddComponent<BoxCollider>();
        col.size = new Vector3(w, h);
        AddDragListener(go2, false);
        // 创建拖动恢复弹簧
        mSpringPanel = go.AddComponent<SpringPanel>();
        mSpringPanel.strength = 20f;
        mSpringPanel.onFinished += OnSpringFinished;


        // 创建Grid
        GameObject go1 = NGUITools.AddChild(go);
        go1.name = "Grid";
        mGridTransform = go1.transform;

        if (mHorizontal)
        {
            // The first line's center sits half the visible length plus half the extra space
            // before the center: 3 rows of height 100 with no extra space give y = 100, so rows
            // land at 100, 0 and -100.
            mInitItemOffset.x = -((float)(mColumn - 1) * mItemWidth + mExtraClipSpace) / 2f;
        }
        else
        {
            mInitItemOffset.y = ((float)(mRow - 1) * mItemHeight + mExtraClipSpace) / 2f;
        }
        // 创建滚动元素
        float tmp_real;
        Vector3 itemPos = Vector3.zero;
        if (mHorizontal)
        {
            itemPos = Vector3.zero;
            tmp_real = ((float)(mRow - 1) * mItemHeight) / 2f;
             // Slots are stored column by column, slot i*mRow + j being column i, row j, the same
             // order GetRealIndex uses, so each slot's starting index equals its array index.
             mChildren = new GameObject[(mColumn + mExtraLines) * mRow];
            for (int i = 0; i < mColumn + mExtraLines; i++)
            {
                int col_i = i * mRow;
                itemPos.x = ((float)i) * mItemWidth + mInitItemOffset.x;
                for (int j = 0; j < mRow; j++)
                {
                    itemPos.y = tmp_real - ((float)j) * mItemHeight;
                    // 子物体
                    GameObject child = NGUITools.AddChild(go1);
                    if (mDefaultItemBG != null) // 若存在默认背景，则添加
                        NGUITools.AddChild(child, mDefaultItemBG);
                    child.name = string.Format("hitem{0},{1}", i, j);
                    child.transform.localPosition = itemPos;
                    // 添加到物体数组
                    mChildren[col_i + j] = child;
                }
            }
        }
        else
        {
            itemPos = Vector3.zero;
            tmp_real = -((float)(mColumn - 1) * mItemWidth) / 2f;
            // Slots are stored row by row, slot i*mColumn + j being row i, column j; with 2
            // columns of width 200, tmp_real is -100, giving x of -100 and 100.
            mChildren = new GameObject[(mRow + mExtraLines) * mColumn];
            for (int i = 0; i < mRow + mExtraLines; i++)
            {
                int row_i = i * mColumn;
                itemPos.y = -((float)i) * mItemHeight + mInitItemOffset.y;
                for (int j = 0; j < mColumn; j++)
                {
                    itemPos.x = tmp_real + ((float)j) * mItemWidth;
                    // 子物体
                    GameObject child = NGUITools.AddChild(go1);
                    if (mDefaultItemBG != null) // 若存在默认背景，则添加
                        NGUITools.AddChild(child, mDefaultItemBG);
                    child.name = string.Format("vitem{0},{1}", i, j);
                    child.transform.localPosition = itemPos;
                    // 添加到物体数组
                    mChildren[row_i + j] = child;
                }
            }
        }
        // Stores scroll limits now; mInitialized is still false, so ResizeItemCount skips its move
        // and refresh part.
        ResizeItemCount(mItemCount);
        mCloneItem.SetActive(false);

        mInitialized = true;
        return true;
    }
    // 加载ScrollView的元素项
    void Update()
    {
        if (!mInitialized && !Init()) return;
        if (!mItemLoaded)
        {
            if (mItemLoadCount < mChildren.Length)
            {
                int tmp = 0;
                // The template is active while copying so the copies start active, then hidden
                // again so the template itself stays hidden.
                mCloneItem.SetActive(true);
                for (int i = mItemLoadCount; i < mChildren.Length && tmp < mInitPerFrame; tmp++, i++)
                {
                    // Each copy becomes a child of its slot and takes the slot's place in
                    // mChildren.
                    GameObject child = NGUITools.AddChild(mChildren[i], mCloneItem);
                    if (mHorizontal)
                    {
                        child.transform.localPosition = new Vector3(-mCenterOffset, 0, 0);
                    }
                    else
                    {
                        child.transform.localPosition = new Vector3(0, mCenterOffset, 0);
                    }
                    // At load time slot i is still at its starting position, so its data index is
                    // i; indices at or past mItemCount are hidden.
                    OnUpdate(child, i);
                    mChildren[i] = child;
                }
                mCloneItem.SetActive(false);
                mItemLoadCount += tmp;
            }
            else
            {
                // Loading ends on the frame after the last batch; a refresh requested during
                // loading runs now.
                mItemLoaded = true;
                if (mNeedRefresh)
                {
                    mNeedRefresh = false;
                    UpdateAllItems();
                }
            }
        }
        else if (!mUpdateOnce)
        {
            // Batched rebind after UpdateAllItems: up to mInitPerFrame slots per frame, each index
            // read from the slot's current position, and the start then advances so the next frame
            // continues.
            int realIndex = 0;
            int i = mUpdateRangeStart;
            for (; i < mUpdateRangeEnd && i < (mUpdateRangeStart + mInitPerFrame); i++)
            {
                GetRealIndex(mChildren[i].transform.parent.localPosition, out realIndex);
                OnUpdate(mChildren[i], realIndex);
            }
            mUpdateRangeStart = i;
        }
    }

    // 速度回弹或移动边界回弹
    void LateUpdate()
    {

        // Momentum keeps fading while dragging or blocked, but it only moves the content once
        // released inside the range; past an end it is dropped so the spring can take over.
        if (!FloatEqual(mMomentum.sqrMagnitude,0))
        {
            if (!mDragging && mCanMove)
            {
                if (mOutOfRange == 0)
                {
                    Vector3 offset = NGUIMath.SpringDampen(ref mMomentum, mSlowStrength, RealTime.deltaTime);
                    MoveAbsolute(offset);
                }
                else
                {
                    mMomentum = Vector3.zero;
                }
            }
            else
            {
                NGUIMath.SpringDampen(ref mMomentum, mSlowStrength, RealTime.deltaTime);
            }
        }
        // Once released, not springing, out of range and at rest, spring back to the origin
        // (before the start) or to mLimitScroll (past the end). OnMove keeps slots wrapping while
        // the spring moves the panel, and mSpringMoving stops this block from hooking it twice
        // before OnSpringFinished.
        if (!mDragging && !mSpringMoving && mOutOfRange != 0
            &&  FloatEqual(mMomentum.sqrMagnitude,0))
        {
            if (mOutOfRange == 1)
            {
                mSpringPanel.target = Vector3.zero;
            }
            else if (mOutOfRange == 2)
            {
                mSpringPanel.target = mLimitScroll;
            }
            mSpringPanel.enabled = true;
            mSpringMoving = true;
            mPanel.onClipMove += OnMove;
        }
    }
    // 移动回弹，并循环显示滚动元素
    void OnMove(UIPanel panel)
    {
        WrapContent();
    }
    void OnSpringFinished()
    {
        // Unhooks the wrap handler and clears the out-of-range state so dragging can start again.
        mPanel.onClipMove -= OnMove;
        mSpringMoving = false;
        mOutOfRange = 0;
    }
    /// <summary>
    /// Hides items whose index is at or past mItemCount. Otherwise, when onUpdateItem is set, shows
    /// and rebinds the item and, on first sight of this object, hooks drag handlers on every
    /// BoxCollider in it, inactive ones included, with click and press handlers only on the
    /// collider of the item root itself.
    /// </summary>
    void OnUpdate(GameObject go, int realIndex)
    {
        if (realIndex >= mItemCount)
        {
            if (go.activeSelf) go.SetActive(false);
        }
        else
        {
            if (onUpdateItem != null)
            {
                if (!go.activeSelf) go.SetActive(true);
                onUpdateItem(go, realIndex);
                if (!mInitDrag.ContainsKey(go))
                {
                    mInitDrag.Add(go, true);
                    // 找到所有该项目的碰撞体使其支持拖拽
                    BoxCollider mainItemCollider = go.GetComponent<BoxCollider>();
                    BoxCollider[] cols = go.GetComponentsInChildren<BoxCollider>(true);
                    if (cols != null)
                    {
                        for (int i = 0; i < cols.Length; i++)
                        {
                            AddDragListener(cols[i].gameObject, mainItemCollider == cols[i]);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Every collider forwards drag events to the view, so dragging on an item scrolls the list;
    /// click, press and long-press are added only for an item root and only for callbacks already
    /// set at this moment.
    /// </summary>
    void AddDragListener(GameObject go, bool isItemRoot)
    {
        UIEventListener.Get(go).onDragStart += OnDragStart;
        UIEventListener.Get(go).onDrag += OnDrag;
        UIEventListener.Get(go).onDragEnd += OnDragEnd;
        if (isItemRoot)
        {
            if (onClickItem != null)
            {
                UIEventListener.Get(go).onClick += OnClick;
            }
            if (onPressItem != null)
            {
                UIEventListener.Get(go).onPress += OnPress;
            }
            if (onLongPressItem != null)
            {
                UIEventListener.Get(go).onLongPress += OnLongPress;
            }
        }
    }
    void OnDragStart(GameObject go)
    {
        if (!mItemLoaded) return;
        // A drag starts only when not every item fits in view, no spring is running and the
        // content is in range; otherwise mCanMove stays false and the whole drag is ignored.
        mCanMove = !mAllItemInView && !mSpringMoving && mOutOfRange == 0;
        if (mCanMove)
        {
            mDragging = true;
            mLastHitPosition = UICamera.lastWorldPosition;
            // The drag plane passes through the first hit point, facing along the drag object's
            // back axis; later touch rays are cast onto it to get world-space movement.
            mPlane = new Plane(mDragTransform.rotation * Vector3.back, mLastHitPosition);
        }
    }
    void OnDrag(GameObject go, Vector2 delta)
    {
        if (!mCanMove || !mItemLoaded) return;
        Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
        float dist = 0;
        if (mPlane.Raycast(ray, out dist))
        {
            Vector3 hitPos = ray.GetPoint(dist);
            Vector3 offset = hitPos - mLastHitPosition;
#region 精确拖动
            // The cross axis is zeroed so only the scroll axis moves.
            if (mHorizontal) offset.y = 0;
            else offset.x = 0;
#endregion 精确拖动
            // Each step adds 0.4 of its offset to momentum, which LateUpdate may apply after
            // release.
            mMomentum += offset * mMomentumAmount;
            mLastHitPosition = hitPos;
            MoveAbsolute(offset);
        }
    }
    void OnDragEnd(GameObject go)
    {
        if (!mItemLoaded) return;
        mDragging = false;
    }
	void OnClick(GameObject go)
	{
        // Reports the clicked item with its slot's data index; dropped while loading or when that
        // index lies outside 0 to mItemCount - 1.
        if (!mItemLoaded) return;
        if (onClickItem != null)
        {
            int realIndex = 0;
            if (GetRealIndex(go.transform.parent.localPosition, out realIndex))
            {
                onClickItem(go, realIndex);
            }
        }
	}
    void OnPress(GameObject go, bool isPressed)
    {
        if (!mItemLoaded) return;
        if (onPressItem != null )
        {
            int realIndex = 0;
            if (GetRealIndex(go.transform.parent.localPosition, out realIndex))
            {
                onPressItem(go, isPressed, realIndex);
            }
        }
    }
    void OnLongPress(GameObject go)
    {
        if (!mItemLoaded) return;
        if (onLongPressItem != null)
        {
            int realIndex = 0;
            if (GetRealIndex(go.transform.parent.localPosition, out realIndex))
            {
                onLongPressItem(go, realIndex);
            }
        }
    }

    /// <summary>
    /// Horizontal lists move left to scroll forward, so x above 0 is before the start and x below
    /// mLimitScroll.x past the end; vertical lists move up, so y below 0 is before the start and
    /// above mLimitScroll.y past the end.
    /// </summary>
    void CheckOutOfRange()
    {
        if (mHorizontal)
        {
            if (mPanelTransform.localPosition.x > 0.0f) mOutOfRange = 1;
            else if (mPanelTransform.localPosition.x < mLimitScroll.x) mOutOfRange = 2;
            else mOutOfRange = 0;
        }
        else
        {
            if (mPanelTransform.localPosition.y < 0.0f) mOutOfRange = 1;
            else if (mPanelTransform.localPosition.y > mLimitScroll.y) mOutOfRange = 2;
            else mOutOfRange = 0;
        }
    }
    void MoveClip(Vector3 offset)
    {
        // Moving the panel and shifting its clip offset by the opposite amount keeps the window
        // still on screen while the grid inside it moves by offset.
        mPanelTransform.localPosition += offset;
        Vector2 co = mPanel.clipOffset;
        co.x -= offset.x;
        co.y -= offset.y;
        mPanel.clipOffset = co;
    }
    void MoveAbsolute(Vector3 offset)
    {
        // Turns a world-space offset into the drag object's local axes by transforming two points
        // and subtracting, which drops its position but keeps rotation and scale.
        offset = mDragTransform.InverseTransformPoint(offset) - mDragTransform.InverseTransformPoint(Vector3.zero);
        Move(offset);
    }
    void Move(Vector3 offset)
    {
        MoveClip(offset);
        WrapContent();
    }
    void WrapContent()
    {
        if (!mItemLoaded) return;
        CheckOutOfRange();
        // While dragging past an end, slots are left where they are.
        if (mDragging && mOutOfRange != 0) return;
        // Panel corners are brought into grid space so slot positions can be compared with the
        // window center.
        Vector3[] corners = mPanel.worldCorners;
        for (int i = 0; i < 4; i++)
        {
            Vector3 v = corners[i];
            v = mGridTransform.InverseTransformPoint(v);
            corners[i] = v;
        }
        Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
        Vector3 targetPos;
        float extents = mExtent * 0.5f;
        float itemSize = mExtent;
        int realIndex = 0;
        float difx = 0;

        Transform t;
        if (mHorizontal)
        {
            for (int i = 0, imax = mChildren.Length; i < imax; ++i)
            {
                t = mChildren[i].transform.parent;
                difx = t.localPosition.x - center.x;
                // A slot more than half a pool length from the center moves by whole pool lengths,
                // is corrected by one more length if still outside, and is then held between the
                // first data line and the mLimitItem.x bound.
                if (difx < -extents || difx > extents)
                {
                    targetPos = t.localPosition;
                    if (difx < -extents)
                    {
                        targetPos.x += Mathf.Ceil((-difx) / itemSize) * itemSize;
                    }
                    else if (difx > extents)
                    {
                        targetPos.x -= Mathf.Ceil(difx / itemSize) * itemSize;
                    }
                    difx = targetPos.x - center.x;

                    if (difx < -extents)
                    {
                        targetPos.x += itemSize;
                    }
                    else if (difx > extents)
                    {
                        targetPos.x -= itemSize;
                    }


                    if (targetPos.x > mLimitItem.x + mInitItemOffset.x)
                    {
                        targetPos.x -= itemSize;
                    }
                    else if (targetPos.x < mInitItemOffset.x)
                    {
                        targetPos.x += itemSize;
                    }
                    t.localPosition = targetPos;
                    
                    GetRealIndex(targetPos, out realIndex);
                    OnUpdate(mChildren[i], realIndex);
                }
            }
        }
        else
        {
            for (int i = 0, imax = mChildren.Length; i < imax; ++i)
            {
                t = mChildren[i].transform.parent;
                difx = t.localPosition.y - center.y;
                if (difx < -extents || difx > extents)
                {
                    targetPos = t.localPosition;
                    // Example: pool 500, half 250, center y -300, slot at 100: difx is 400, so y
                    // drops by ceil(400/500)*500 to -400, difx becomes -100, and with offset y 100
                    // and 2 columns the slot now shows row 5, indices 10 and 11.
                    if (difx < -extents)
                    {
                        targetPos.y += Mathf.Ceil((-difx) / itemSize) * itemSize;
                    }
                    else if (difx > extents)
                    {
                        targetPos.y -= Mathf.Ceil(difx / itemSize) * itemSize;
                    }
                    difx = targetPos.y - center.y;

                    if (difx < -extents)
                    {
                        targetPos.y += itemSize;
                    }
                    else if (difx > extents)
                    {
                        targetPos.y -= itemSize;
                    }


                    // Holds the slot between the first line at mInitItemOffset.y and the bound
                    // from mLimitItem.y, shifting one pool length when beyond either.
                    if (targetPos.y < mLimitItem.y - mInitItemOffset.y)
                    {
                        targetPos.y += itemSize;
                    }
                    else if (targetPos.y > mInitItemOffset.y)
                    {
                        targetPos.y -= itemSize;
                    }
                    t.localPosition = targetPos;

                    GetRealIndex(targetPos, out realIndex);
                    OnUpdate(mChildren[i], realIndex);
                }
            }
        }
    }
    bool GetRealIndex(Vector3 pos, out int realIndex)
    {
        pos -= mInitItemOffset;
        if (mHorizontal)
        {
            float cy = (mRow - 1) * mItemHeight / 2f;
            realIndex = Mathf.RoundToInt(pos.x / mItemWidth) * mRow + Mathf.RoundToInt((cy - pos.y) / mItemHeight);
        }
        else
        {
            float cx =  -(mColumn - 1) * mItemWidth / 2f;
            realIndex = Mathf.RoundToInt(-pos.y / mItemHeight) * mColumn + Mathf.RoundToInt((pos.x - cx) / mItemWidth);
        }
        
        return realIndex >= 0 && realIndex < mItemCount;
    }
    void GetRealIndexPosition(int realIndex, out Vector3 pos)
    {
        pos = mInitItemOffset;
        if(mHorizontal)
        {
            pos.x += (realIndex / mRow) * mItemWidth;
        }
        else
        {
            pos.y -= (realIndex / mColumn) * mItemHeight;
        }
    }
    /// <summary>
    /// 重置滚动，强制归位
    /// </summary>
    public void ResetPosition()
    {
        Vector3 offset = Vector3.zero;
        // Moving the panel back to its local origin returns to the start of the range, and Move
        // rewraps slots on the way.
        offset = mPanelTransform.localPosition * -1f;
        if (offset != Vector3.zero)
        {
            Move(offset);
        }
    }

    public void ResizeItemCount(int itemCount)
    {
        mItemCount = itemCount;
        // When every item fits the visible grid, drags never start and both limits use the visible
        // size.
        mAllItemInView = itemCount <= mRow * mColumn;
        if (mHorizontal)
        {
            if (mAllItemInView)
            {
                mLimitScroll.x = 0;
                mLimitItem.x = mColumn * mItemWidth;
            }
            else
            {
                // Example: 25 items, 3 rows, 4 columns, width 100, no extra space: 25/3 - 4 ≈ 4.33
                // rounds up to 5, so mLimitScroll.x is -500, and ceil(25/3) = 9 lines make
                // mLimitItem.x 900.
                mLimitScroll.x = -(Mathf.CeilToInt(((float)mItemCount / (float)mRow) - mColumn) * mItemWidth - (float)mExtraClipSpace);
                mLimitItem.x = Mathf.CeilToInt((float)mItemCount / (float)mRow) * mItemWidth;
            }
        }
        else
        {
            if (mAllItemInView)
            {
                mLimitScroll.y = 0;
                mLimitItem.y = -mRow * mItemHeight;
            }
            else
            {
                // Example: 20 items, 2 columns, 3 rows, height 100: 10 - 3 = 7 lines past the
                // view, so mLimitScroll.y is 700 and mLimitItem.y is -1000.
                mLimitScroll.y = Mathf.CeilToInt(((float)mItemCount / (float)mColumn) - mRow) * mItemHeight - (float)mExtraClipSpace;
                mLimitItem.y = -Mathf.CeilToInt((float)mItemCount / (float)mColumn) * mItemHeight;
            }
        }
        // Before Init there is no panel to move, so only the limits are stored.
        if (!mInitialized) return;
        CheckOutOfRange();
        Vector3 offset = Vector3.zero;
        if (mOutOfRange == 1)
        {
            offset = mPanelTransform.localPosition * -1f;
        }
        else if (mOutOfRange == 2)
        {
            offset = mLimitScroll - mPanelTransform.localPosition;
        }
        if (offset != Vector3.zero)
        {
            Move(offset);
        }
        UpdateAllItems();
    }
    public void UpdateAllItems()
    {
        // Before loading ends the refresh is only flagged; Update runs it after the last copy.
        if (!mItemLoaded)
        {
            mNeedRefresh = true;
            return;
        }
        if (mUpdateOnce)
        {
			int realIndex = 0;
            foreach (GameObject item in mChildren)
            {
				GetRealIndex(item.transform.parent.localPosition, out realIndex);
				OnUpdate(item, realIndex);
            }
        }
        else
        {
            // Hides every item and lets Update rebind them in batches; items with no valid index
            // stay hidden.
            mUpdateRangeStart = 0;
            mUpdateRangeEnd = mChildren.Length;
            foreach (GameObject item in mChildren)
            {
                item.SetActive(false);
            }
        }
    }
    /// <summary>
    /// 通过行列查找滚动选
    /// </summary>
    /// <param name="row">行号</param>
    /// <param name="column">列号</param>
    /// <returns></returns>
    public GameObject FindItem(int row, int column)
    {
        // Row and column count from the top-left of the visible window, not from the data: the
        // center moves by half the visible size to that corner, and each slot's offset is floored
        // by the item size, so a slot half an item in scores 0. Returns the item, not its slot, or
        // null.
        if (!mItemLoaded) return null;
        Vector3[] corners = mPanel.worldCorners;
        for (int i = 0; i < 4; i++)
        {
            Vector3 v = corners[i];
            v = mGridTransform.InverseTransformPoint(v);
            corners[i] = v;
        }
        Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
        center.x -= mItemWidth * mColumn / 2f;
        center.y += mItemHeight * mRow / 2f;
        for (int i = 0; i < mChildren.Length; i++)
        {
            Transform t = mChildren[i].transform.parent;
            float difx = t.localPosition.x - center.x;
            float dify = center.y - t.localPosition.y;
            if (Mathf.FloorToInt(difx / mItemWidth) == column && Mathf.FloorToInt(dify / mItemHeight) == row) return mChildren[i];
        }
        return null;
    }
    public GameObject FindRealItem(int realIndex)
    {
        // Searches the slots for the one now at realIndex; null when that index is outside the
        // pool's current range or invalid.
        if (!mItemLoaded || realIndex < 0) return null;
        int real = 0;
        foreach (GameObject item in mChildren)
        {
            if (GetRealIndex(item.transform.parent.localPosition, out real) && real == realIndex) return item;
        }
        return null;
    }
    public void MoveTo(int realIndex, bool spring)
    {
        // Scrolls just enough to bring the item's line into the window: the item rectangle's
        // corners are checked against the panel corners in grid space (bottom-left, top-left,
        // top-right, bottom-right) with 0.1 tolerance, and the first one outside gives the offset
        // aligning it with that panel corner.
        if (!mItemLoaded || realIndex < 0) return;
        Vector3[] corners = mPanel.worldCorners;
        for (int i = 0; i < 4; i++)
        {
            Vector3 v = corners[i];
            v = mGridTransform.InverseTransformPoint(v);
            corners[i] = v;
        }
        Vector3 pos = Vector3.zero;
        GetRealIndexPosition(realIndex, out pos);
        bool isFine = true;
        Vector3 offset = Vector3.zero;
        Vector3 corner = new Vector3(pos.x - mItemWidth / 2, pos.y - mItemHeight / 2, 0);  // 左下
        if (corners[0].x - .1f > corner.x || corners[0].y - .1f > corner.y)
        {
            offset = corners[0] - corner;
            isFine = false;
        }
        else
        {
            corner = new Vector3(pos.x - mItemWidth / 2, pos.y + mItemHeight / 2, 0);          // 左上
            if (corners[1].x - .1f > corner.x || corners[1].y + .1f < corner.y)
            {
                offset = corners[1] - corner;
                isFine = false;
            }
            else
            {
                corner = new Vector3(pos.x + mItemWidth / 2, pos.y + mItemHeight / 2, 0);      // 右上
                if (corners[2].x + .1f < corner.x || corners[2].y + .1f < corner.y)
                {
                    offset = corners[2] - corner;
                    isFine = false;
                }
                else
                {
                    corner = new Vector3(pos.x + mItemWidth / 2, pos.y - mItemHeight / 2, 0);  // 右下
                    if (corners[3].x + .1f < corner.x || corners[3].y - .1f > corner.y)
                    {
                        offset = corners[3] - corner;
                        isFine = false;
                    }
                }
            }
        }

        // Nothing moves when the item already lies fully inside.
        if (isFine)
        {
            return;
        }
        if (mHorizontal)
        {
            offset.y = 0;
        }
        else
        {
            offset.x = 0;
        }

        // With spring, the SpringPanel eases the panel to the target while OnMove wraps slots;
        // removing the handler before adding keeps it hooked once. Without spring, the move
        // happens at once.
        if (spring)
        {
            mSpringPanel.target = mPanelTransform.localPosition + offset;
            mSpringPanel.enabled = true;
            mSpringMoving = true;
            mPanel.onClipMove -= OnMove;
            mPanel.onClipMove += OnMove;
        }
        else
        {
            Move(offset);
        }
    }
}
