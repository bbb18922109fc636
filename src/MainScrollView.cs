/*
 * Drives a horizontal carousel of UI items that sit on five fixed anchor slots, each with its own
 * position and scale, with the middle slot largest. Every MainScrollViewItem holds an integer slot
 * index: indices 0 to 4 map to visible anchors, and any other index hides the item. MainScrollView
 * shifts all indices together. It moves by whole steps through MoveOffset on clicks, buttons or a
 * finished drag, and by a fraction of a step through MoveLerp while dragging. OriginalConfig is
 * the position-and-scale pair used for anchors and for interpolated states.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

public class MainScrollView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public OriginalConfig[] AnchorPositionArray;
    public int AnchorArrayLength;
    /// <summary>
    /// The slot the first child starts on in Init. It is also the reference slot that IsBorder and
    /// OnClickItem compare indices against, and no move changes it.
    /// </summary>
    public int FirstAnchorIndex;

    float lerpDelta = 0.01f;

    /// <summary>
    /// Off-screen slots 100 units beyond each end, at scale 0.1. MoveLerp uses them so an item
    /// slides in from, or out past, an edge instead of popping up on an end anchor.
    /// </summary>
    OriginalConfig prevAnchorPosition, postfixAnchorPosition;
    float averageAnchorSpace;

    void Start()
    {
        AnchorPositionArray = new OriginalConfig[5] {
            new OriginalConfig (new Vector3(-369, 80, 0), Vector3.one * 0.5f),
            new OriginalConfig (new Vector3(-193, -45, 0), Vector3.one * 0.7f),
            new OriginalConfig (new Vector3(0, 0, 0), Vector3.one),
            new OriginalConfig (new Vector3(193, -45, 0), Vector3.one * 0.7f),
            new OriginalConfig (new Vector3(369, 80, 0), Vector3.one * 0.5f),
        };

        AnchorArrayLength = AnchorPositionArray.Length;

        //计算平均长度;
        float totalDistance = 0;
        // The x gaps telescope to last minus first: 176 + 193 + 193 + 176 = 738, so
        // averageAnchorSpace is 738 / 4 = 184.5, the width of one drag step.
        for (int i = AnchorArrayLength - 1; i > 0; i--)
        {
            totalDistance = totalDistance + (AnchorPositionArray[i].Position.x - AnchorPositionArray[i - 1].Position.x);
        }
        averageAnchorSpace = totalDistance / (AnchorArrayLength - 1);

        prevAnchorPosition = new OriginalConfig(AnchorPositionArray[0].Position - Vector3.right * 100, Vector3.one * 0.1f);
        postfixAnchorPosition = new OriginalConfig(AnchorPositionArray[AnchorArrayLength - 1].Position + Vector3.right * 100, Vector3.one * 0.1f);

        Init();
    }

    private MainScrollViewItem[] childArray;
    private int childArrayLength;

    void Init()
    {
        childArray = GetComponentsInChildren<MainScrollViewItem>(true);
        childArrayLength = childArray.Length;

        // Children take consecutive indices starting at FirstAnchorIndex, and those that land past
        // the last anchor get a null config and are hidden. With FirstAnchorIndex 2 and six
        // children, children 0 to 2 show on slots 2, 3 and 4, while children 3 to 5 get indices 5,
        // 6 and 7 and stay hidden.
        int leftLength = AnchorArrayLength - FirstAnchorIndex;
        leftLength = leftLength > childArrayLength ? childArrayLength : leftLength;
        for (int i = 0, j = FirstAnchorIndex; i < leftLength; ++i, ++j)
        {
            childArray[i].Init(this, j, AnchorPositionArray[j]);
        }
        for (int i = leftLength; i < childArrayLength; ++i)
        {
            childArray[i].Init(this, (FirstAnchorIndex + i), null);
        }
    }


    /// <summary>
    /// Debug buttons for whole-step moves and for fractional moves. The fraction starts at 0.01,
    /// grows by 0.05 per press and wraps below 1.
    /// </summary>
    void OnGUI()
    {
        GUI.skin.button.fontSize = 32;
        if (GUILayout.Button("<---Move Left"))
        {
            MoveOffset(Direction.Left, 1);
        }
        if (GUILayout.Button("--->Move Right"))
        {
            MoveOffset(Direction.Right, 1);
        }
        if (GUILayout.Button("<---Move Lerp Left"))
        {
            MoveLerp(Direction.Left, lerpDelta);
            lerpDelta = (lerpDelta + 0.05f) % 1;
        }
        if (GUILayout.Button("--->Move Lerp Right"))
        {
            MoveLerp(Direction.Right, lerpDelta);
            lerpDelta = (lerpDelta + 0.05f) % 1;
        }
    }


    public void ResetPosition()
    {
        Init();
    }

    #region Drag Event

    Vector2 beginDragPosition;
    public void OnBeginDrag(PointerEventData InEventData)
    {
        beginDragPosition = InEventData.position;
    }

    public void OnDrag(PointerEventData InEventData)
    {
        float offset = InEventData.position.x - beginDragPosition.x;
        // Only the part of the drag within the current step counts, as a fraction in (-1, 1). For
        // a -200 drag with a spacing of 184.5, this gives -15.5, then -0.084, so it moves left by
        // 0.084.
        offset = offset % averageAnchorSpace;
        offset = offset / averageAnchorSpace;
        MoveLerp(offset < 0 ? Direction.Left : Direction.Right, Mathf.Abs(offset));
    }
    public void OnEndDrag(PointerEventData InEventData)
    {
        // Settles a drag by its remainder within the current step. The remainder is doubled and
        // compared with the step width, so more than half a step advances one slot. A -120 drag
        // gives 240 > 184.5 and moves left, while -80 gives 160 and snaps back.
        float offset = InEventData.position.x - beginDragPosition.x;
        Direction dir = offset < 0 ? Direction.Left : Direction.Right;
        offset = Mathf.Abs(offset) % averageAnchorSpace;
        offset = offset * 2;
        if (offset > averageAnchorSpace)
        {
            MoveOffset(dir);
            return;
        }
        MoveBack();
    }
    public void OnClickItem(int InIndex)
    {
        // Moves by the distance from the clicked item to FirstAnchorIndex so that the item lands
        // there. With FirstAnchorIndex 2, clicking index 4 gives -2 and moves left two slots.
        int offset = this.FirstAnchorIndex - InIndex;
        if (offset == 0)
            return;
        MoveOffset(offset < 0 ? Direction.Left : Direction.Right, Mathf.Abs(offset));
    }

    #endregion

    #region Move Logic

    enum Direction : byte
    {
        Left,
        Right,
        Max
    }
    /// <summary>
    /// Shifts every child's index by InOffset, down for Left and up for Right, then snaps each
    /// child to its new anchor or hides it. Nothing moves if IsBorder reports the limit.
    /// </summary>
    void MoveOffset(Direction InDirection, int InOffset = 1)
    {
        if (IsBorder(InDirection, InOffset) == false)
        {
            int nextIndex = 0;
            OriginalConfig nextConfig = null;
            for (int i = 0; i < childArrayLength; ++i)
            {
                GetNext(InDirection, childArray[i].Index, out nextIndex, out nextConfig, InOffset);

                childArray[i].MoveTo(nextIndex, nextConfig);
            }
        }
    }

    /// <summary>
    /// Snaps every child back onto the anchor of its unchanged index, undoing any partial lerp.
    /// </summary>
    void MoveBack()
    {
        int curIndex = 0;
        for (int i = 0; i < childArrayLength; ++i)
        {
            curIndex = childArray[i].Index;
            childArray[i].MoveTo(curIndex, GetOriginalConfig(curIndex));
        }
    }

    /// <summary>
    /// With an offset of 1, moving left is refused once the last child already sits on
    /// FirstAnchorIndex, and moving right once the first child does. Only the first and last
    /// children are checked, which holds because all indices shift together and stay in ascending
    /// order.
    /// </summary>
    bool IsBorder(Direction InDirection, int InOffset = 1)
    {
        if (InDirection == Direction.Left)
        {
            return ((childArray[childArrayLength - 1].Index - InOffset + 1) == FirstAnchorIndex);
        }
        else
        {
            return (childArray[0].Index + InOffset - 1) == FirstAnchorIndex;
        }
    }

    void GetNext(Direction InDirection, int InIndex, out int OutIndex, out OriginalConfig OutConfig, int InOffset = 1)
    {
        OutIndex = InIndex + (InDirection == Direction.Left ? -InOffset : InOffset);

        OutConfig = GetOriginalConfig(OutIndex);
    }

    /// <summary>
    /// Returns null for any index outside 0 to AnchorArrayLength - 1, and callers treat null as
    /// hidden or off-screen.
    /// </summary>
    public OriginalConfig GetOriginalConfig(int InIndex)
    {
        return InIndex > -1 && InIndex < AnchorArrayLength ? AnchorPositionArray[InIndex] : null;
    }

    /// <summary>
    /// Places every child a fraction InDelta of one step toward its next slot, where 0 is its
    /// current anchor and 1 the next one. Because it starts from the anchor and not from the
    /// current position, repeated calls with the same delta give the same pose.
    /// </summary>
    void MoveLerp(Direction InDirection, float InDelta)
    {
        if (IsBorder(InDirection, 1) == false)
        {
            int curIndex, nextIndex;
            OriginalConfig curConfig, nextConfig;
            for (int i = 0; i < childArrayLength; ++i)
            {
                curIndex = childArray[i].Index;
                curConfig = GetOriginalConfig(curIndex);
                GetNext(InDirection, curIndex, out nextIndex, out nextConfig, 1);
                if (InDirection == Direction.Left)
                {
                    //如果没有可恢复锚点则设置到默认的开始处;
                    if (curConfig == null)
                    {
                        // The item just right of the visible range starts from the right
                        // off-screen slot and is shown there, so it slides in as the others move
                        // left.
                        if (AnchorArrayLength == curIndex)
                        {
                            curConfig = postfixAnchorPosition;
                            childArray[i].SetStatus(curConfig.Position);
                        }
                    }
                    else if (nextConfig == null && nextIndex == -1)
                    {
                        //如果当前是最后一个锚点，取可见的后面一个锚点;
                        nextConfig = prevAnchorPosition;
                    }
                }
                else
                {
                    if (curConfig == null)
                    {
                        if (nextIndex == 0)
                        {
                            // Mirror of the left case: the item just left of slot 0 starts from
                            // the left off-screen slot.
                            curConfig = prevAnchorPosition;
                            childArray[i].SetStatus(curConfig.Position);
                        }
                    }
                    else if (nextConfig == null && AnchorArrayLength == nextIndex)
                    {
                        //如果当前是最后一个锚点，取可见的后面一个锚点;
                        nextConfig = postfixAnchorPosition;
                    }
                }

                // Items with no start or no target, such as those two or more slots outside the
                // visible range, are left untouched.
                if (curConfig != null && nextConfig != null)
                {
                    float curPosition = childArray[i].LocalPosition.x;
                    float lastPosition = nextConfig.Position.x;
                    if (InDirection == Direction.Left)
                    {
                        // When the item is already within one unit of its target, on the side it
                        // comes from, the step counts as done. The stored drag start shifts by the
                        // target x, MoveOffset commits the whole step, and the remaining children
                        // are skipped for this call.
                        if (curPosition > lastPosition && Mathf.Abs(lastPosition - curPosition) < 1)
                        {
                            beginDragPosition.x -= lastPosition;
                            MoveOffset(InDirection, 1);
                            return;
                        }
                    }
                    else
                    {
                        if (curPosition < lastPosition && Mathf.Abs(curPosition - lastPosition) < 1)
                        {
                            beginDragPosition.x -= lastPosition;
                            MoveOffset(InDirection, 1);
                            return;
                        }
                    }

                    childArray[i].Move(OriginalConfig.Lerp(curConfig, nextConfig, InDelta));
                }

            }
        }
    }

    #endregion


}

#region Item

public class MainScrollViewItem : MonoBehaviour, IPointerClickHandler
{
    private RectTransform rectTrans { get; set; }
    private UnityEngine.UI.Text indexText { get; set; }
    private MainScrollView parentScrollView { get; set; }

    [SerializeField]
    private int leftAnchorIndex, currentAnchorIndex, rightAnchorIndex;

    public Vector3 LocalPosition { get { return rectTrans.localPosition; } }

    public int Index { get { return currentAnchorIndex; } }

    void Awake()
    {
        rectTrans = GetComponent<RectTransform>();
#pragma warning disable CS0618 // Type or member is obsolete
        // Requires a child named Index carrying a Text component, which displays the slot index.
        indexText = rectTrans.Find("Index").GetComponent<UnityEngine.UI.Text>();
#pragma warning restore CS0618 // Type or member is obsolete
    }


    public void Init(MainScrollView InScrollView, int InIndex, OriginalConfig InConfig)
    {
        indexText.text = InIndex.ToString();
        parentScrollView = InScrollView;
        this.currentAnchorIndex = InIndex;
        if (InConfig != null)
        {
            this.gameObject.SetActive(true);
            rectTrans.localPosition = InConfig.Position;
            rectTrans.localScale = InConfig.Scale;
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public void MoveTo(int InNextIndex, OriginalConfig InConfig)
    {
        indexText.text = InNextIndex.ToString();
        currentAnchorIndex = InNextIndex;
        if (InConfig != null)
        {
            this.gameObject.SetActive(true);
            rectTrans.localPosition = InConfig.Position;
            rectTrans.localScale = InConfig.Scale;
        }
        else
        {
            this.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Sets position and scale only and keeps the index, so a fractional pose is undone by MoveBack
    /// or replaced by the next MoveLerp.
    /// </summary>
    public void Move(OriginalConfig InConfig)
    {
        rectTrans.localPosition = InConfig.Position;
        rectTrans.localScale = InConfig.Scale;
    }

    /// <summary>
    /// Moves and shows the item without changing its scale, so an item can be placed on an
    /// off-screen slot before it slides in.
    /// </summary>
    public void SetStatus(Vector3 InPositon)
    {
        rectTrans.localPosition = InPositon;
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }
    }

    public void OnPointerClick(PointerEventData InEventData)
    {
        parentScrollView.OnClickItem(currentAnchorIndex);
    }


}


[Serializable]
public class OriginalConfig
{
    public Vector3 Position, Scale;

    public OriginalConfig()
    {
        Position = Vector3.zero;
        Scale = Vector3.one;
    }

    public OriginalConfig(Vector3 InPositon, Vector3 InScale)
    {
        Position = InPositon;
        Scale = InScale;
    }

    /// <summary>
    /// Vector3.Lerp clamps the delta to 0 to 1, so values outside that range return one of the two
    /// ends.
    /// </summary>
    public static OriginalConfig Lerp(OriginalConfig InStart, OriginalConfig InEnd, float InDelta)
    {
        OriginalConfig config = new OriginalConfig();
        config.Position = Vector3.Lerp(InStart.Position, InEnd.Position, InDelta);
        config.Scale = Vector3.Lerp(InStart.Scale, InEnd.Scale, InDelta);
        return config;
    }

    public override string ToString()
    {
        return string.Format("Place: {0}, LocalScale: {1}", Position, Scale);
    }
}

#endregion
