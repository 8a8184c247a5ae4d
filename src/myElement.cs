/*
 * One draggable gem on a six-wide board of myGrid cells. Start takes the sprite prefix, type count
 * and effect prefabs from the GridManange above it, picks a random type and loads the matching
 * sprite from Resources. A press lifts the gem to the canvas root under the ClickBox highlight. On
 * release, Update calls MouseUp, which turns the drag into a neighbouring element through
 * CanMoveDrag and swaps parents with it, or drops the gem back into its own cell. After a swap,
 * OnIsReset asks the grid for matches and, with none, the pair swaps back through Update and
 * ResetParent. Elements flagged isRemove are scored and removed by OnDestroySelf.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class myElement : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    //消除标记
    public bool isRemove;
    //预设前缀
    private string prefixSprite = "effectBall_";
    //精灵图集总数量
    private int spriteNnmber = 5;
    //消除时爆炸的特效
    private GameObject Effectexplode;
    //消除时流星的特效
    private GameObject Effectflow;

    //精灵类型
    public int elementType;
    //当前父级对象
    public Transform currentParent;
    //返回的目标对象
    private Transform resetTarget;
    //是否需要返回原来的位置
    private bool isReset;
    //英雄素材图标(用来控制显示哪一张图片)
    private Image image;
    //拖拽偏移向量
    Vector2 offSet = Vector2.zero;
    //求和面板管理组件
    private GridManange gridManage;
    //拖拽元素方格
    private Transform clickBox;
    //拖拽元素的分数
    public int score;
    //分数管理组件
    private ScoreManange scoreManage;
    private bool isPressed;
    /// <summary>
    /// Screen positions of the press and the release; their difference is the drag that CanMoveDrag
    /// reads, and MouseUp zeroes both.
    /// </summary>
    private Vector3 releasePosition,pressPosition;
    #region
    private void Awake()
    {
        image = transform.GetComponent<Image>();
    }

    void Start()
    {
         clickBox = GameObject.Find("ClickBox").transform;
        // The search starts at the parent and goes upward, so the gem must sit in a cell that lies
        // under a GridManange.
        gridManage = transform.parent.GetComponentInParent<GridManange>();
        prefixSprite = gridManage.prefixSprite;
        spriteNnmber = gridManage.TypeNnmber;
        Effectflow = gridManage.Effectflow;

        //随机元素类型
        //第几个精灵
        elementType = Random.Range(0, spriteNnmber);
        Effectexplode = gridManage.Effectsexplode[elementType];

        //正确得到精灵素材
        image.sprite = Resources.Load<Sprite>(prefixSprite + elementType);
        //获取父级对象
        currentParent = transform.parent;
        //分数管理组件
        scoreManage =GameObject.Find("GameControl").GetComponent<ScoreManange>();
    }


    void Update()
    {
        // Raised by OnIsReset when a swap produced no match.
        if (isReset)
        {
            //返回父级对象
            ResetParent();
            // Cleared only after ResetParent returns, because SwapParent checks isReset to pick
            // the swap-back branch, which calls DaEventSystem instead of running OnIsReset again.
            isReset = false;
        }

        // isPressed is set in OnPointerDown. The release is read from Input here, not in OnPointerUp.
        if (isPressed)
        {
            if (Input.GetMouseButtonDown(0))
            {
                pressPosition = Input.mousePosition;
            }
            if (Input.GetMouseButtonUp(0))
            {
                releasePosition = Input.mousePosition;
                isPressed = false;
                MouseUp();
            }
        }



    }
    #endregion

    #region 消除条件
    public bool IsRemove
    {
        get { return isRemove; }
        set { isRemove = value; }
    }

    #endregion



    #region 摧毁自身

    public void OnDestroySelf()
    {
        if (isRemove)
        {
            // The cell is marked empty before the gem is moved to the canvas root and flown to the
            // score label.
            transform.parent.GetComponent<myGrid>().isHaveElement = false;
            transform.SetParent(transform.root);
            Tweener sca = transform.DOScale(0, 0.3f).SetEase(Ease.Linear);
            Tweener move = transform.DOMove(scoreManage.scoreText.transform.position, 0.5f).SetEase(Ease.Linear);
            // Order: explosion effect, 0.3 second shrink, trail effect, 0.5 second flight to the
            // score label, then destroy; tweens appended to a sequence play one after another.
            Sequence sequence = DOTween.Sequence();
            sequence.AppendCallback(_AddExplodeffect);
            sequence.Append(sca);
            sequence.AppendCallback(_AddEffectflow);
            sequence.Append(move);
            sequence.AppendCallback(_KillSelf);
            gridManage._isRefresh = true;
            // Int Random.Range excludes its upper bound, so the multiplier is 20 to 29; a gem
            // worth 5 adds between 100 and 145.
            int multiplier = UnityEngine.Random.Range(20, 30);
            scoreManage.currentScore += score * multiplier;
            GameCrl.Instance.score = scoreManage.currentScore;
            GameCrl.Instance.CiInt++;
            // Clearing the flag makes a second call do nothing, so one removal scores once.
            isRemove = false;
        }
    }

    void _AddExplodeffect()
    {
        GameObject effect = Instantiate(Effectexplode, gameObject.transform);
        effect.transform.localPosition = Vector3.zero;
    }
    void _AddEffectflow()
    {
        GameObject effect = Instantiate(Effectflow, gameObject.transform);
        effect.transform.localPosition = Vector3.zero;
    }

    public void _KillSelf()
    {
        Destroy(gameObject);
    }
    #endregion


    #region UGUI事件中的：鼠标按下事件
    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
        //判断当鼠标为左键时所做的事
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            // With raycastTarget off, pointer events pass through this gem while it is held;
            // MouseUp turns it back on.
            transform.GetComponent<Image>().raycastTarget = false;
            transform.SetParent(transform.root);

            //将显示的矩形框移至当前画布的最后
            clickBox.SetAsLastSibling();
            //移动到选中矩形框
            clickBox.localPosition = transform.localPosition;
        }
    }
    #endregion

    #region UGUI事件中的：鼠标进入
    public void OnPointerEnter(PointerEventData eventData)
    {

    }
    #endregion



    #region UGUI事件中的：鼠标进入拖拽事件
    public void OnBeginDrag(PointerEventData eventData)
    {

    }

    #endregion


    #region UGUI事件中的：鼠标拖拽事件
    public void OnDrag(PointerEventData eventData)
    {
        //计算鼠标从按下开始到拖拽结束的总偏移量
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            offSet += eventData.delta;
        }
    }
    #endregion


    #region UGUI事件中的：鼠标拖拽事件结束
    public void OnEndDrag(PointerEventData eventData)
    {

    }
    #endregion


    #region UGUI事件中的：鼠标弹起
    public void OnPointerUp(PointerEventData eventData)
    {
    }
    private void MouseUp()
    {
        // GuanEventSystem is called before the move, and each path below reaches DaEventSystem:
        // directly when there is no target, or through the tween and Invoke chains in SwapParent
        // and OnIsReset.
        gridManage.GuanEventSystem();
        Vector3 drag = releasePosition - pressPosition;
        Transform target = CanMoveDrag(drag);
        if (target != null)
        {
            SwapParent(target);
        }
        else
        {
            gridManage.DaEventSystem();
            // With no valid neighbour, the gem goes back into its own cell, which destroys any
            // other child there and resets its position and scale.
            currentParent.GetComponent<myGrid>().AddElement(transform);
        }
        transform.GetComponent<Image>().raycastTarget = true;
        //拖拽归零
        releasePosition = Vector3.zero; pressPosition = Vector3.zero;
        clickBox.localPosition = new Vector3(1000, 0, 0);
    }


    #endregion



    #region 是否要置回原位
    public void OnIsReset()
    {
        // SignElement decides whether the new layout counts as a match; false sets isReset, and
        // Update swaps the pair back on a later frame.
        isReset = !gridManage.SignElement();
        gridManage._isOver_back = false;
        GameCrl.Instance.DeScore(true);
        if (!isReset)
        {
            gridManage.GuanEventSystem();
            // Invoke needs a method name, so DaEvent wraps DaEventSystem for this 1.5 second
            // delay.
            Invoke("DaEvent", 1.5f);
            GameCrl.Instance.hitEnemy();
            gridManage._isOver_back = true;
        }
    }

    void DaEvent()
    {
        gridManage.DaEventSystem();
    }
    #endregion



    #region 交换父级对象
    void SwapParent(Transform target)
    {
        //假如目标对象不为空  
        if (target != null)
        {
            // Remembered so that a swap with no match can be undone with the same partner.
            resetTarget = target;
            //当前对象的父级对象为目标对象的父级对象
            transform.SetParent(target.parent);
            //目标对象的父级对象变为当前对象的父级对象
            target.SetParent(currentParent);

            //修改两个新的父级对象
            target.GetComponent<myElement>().currentParent = currentParent;
            currentParent = transform.parent;
            #region  移动效果
            if (isReset)
            {
                // Both tweens use SetUpdate(true), so they run on unscaled time and still finish
                // when Time.timeScale is zero.
                transform.DOLocalMove(Vector3.zero, 0.5f).SetUpdate(true).SetEase(Ease.Linear).OnComplete(gridManage.DaEventSystem);

                target.DOLocalMove(Vector3.zero, 0.5f).SetUpdate(true).SetEase(Ease.Linear).OnComplete(gridManage.DaEventSystem);
            }
            else
            {
                // Only this gem's tween starts the match check; the partner moves over the same
                // 0.5 seconds.
                transform.DOLocalMove(Vector3.zero, 0.5f).SetUpdate(true).SetEase(Ease.Linear).OnComplete(() => { OnIsReset(); });

                target.DOLocalMove(Vector3.zero, 0.5f).SetUpdate(true).SetEase(Ease.Linear);
            }
            #endregion
        }
    }
    #endregion


    #region 返回父级对象
    void ResetParent()
    {
        SwapParent(resetTarget);
    }

    #endregion



    #region 判断是否可以选中
    Transform CanMoveDrag(Vector3 delta)
    {
        // The cell index sits in a six-wide grid: row = cellIndex / 6, column = cellIndex % 6.
        int cellIndex = currentParent.GetSiblingIndex();
        //根据偏移量来判断当前元素鼠标拖拽的方向
        if (Mathf.Abs(delta.x) < Mathf.Abs(delta.y))
        {
            // Screen y grows upward, so a positive delta.y picks the row above, cellIndex - 6.
            if (delta.y > 0)
            {
                //越界判断
                if (cellIndex < 6)
                {
                    return null;
                }
                //向上移动
                if (delta.x < 50 && delta.x > -50)
                {
                    // The neighbour is found by the child name Elememt(Clone); an empty cell gives
                    // null, and MouseUp then treats the drag as having no target.
                    return currentParent.parent.GetChild(cellIndex - 6).Find("Elememt(Clone)");
                }
            }
            else
            {
                //越界判断
                if (cellIndex >= 24)
                {
                    return null;
                }

                //向下移动
                if (delta.x < 50 && delta.x > -50)
                {
                    return currentParent.parent.GetChild(cellIndex + 6).Find("Elememt(Clone)");
                }
            }


        }
        // A mostly vertical drag whose x is 50 or more either way also reaches here; e.g. delta
        // (60, 100) from cell 8 skips the vertical returns and picks the right-up cell 3.
        if (delta.x > 0)
        {
            //越界判断
            if (cellIndex % 6 == 5)
            {
                return null;
            }
            //向右移动
            if (delta.y < 50 && delta.y > -50)
            {
                return currentParent.parent.GetChild(cellIndex + 1).Find("Elememt(Clone)");
            }
            else if (delta.y > 50 && cellIndex >= 6)
            {
                // Diagonals: right-up is cellIndex - 5 and right-down is cellIndex + 7. For example,
                // cell 8 gives 3 or 15. A y of exactly ±50 returns null.
                return currentParent.parent.GetChild(cellIndex - 5).Find("Elememt(Clone)");
            }
            else if (delta.y < -50 && cellIndex < 24)
            {
                return currentParent.parent.GetChild(cellIndex + 7).Find("Elememt(Clone)");
            }
            else
            {
                return null;
            }
        }
        else
        {
            //越界判断
            if (cellIndex % 6 == 0)
            {
                return null;
            }
            //向左移动
            if (delta.y < 50 && delta.y > -50)
            {
                return currentParent.parent.GetChild(cellIndex - 1).Find("Elememt(Clone)");
            }
            else if (delta.y > 50 && cellIndex >= 6)
            {
                // Left-up is cellIndex - 7 and left-down is cellIndex + 5.
                return currentParent.parent.GetChild(cellIndex - 7).Find("Elememt(Clone)");
            }
            else if (delta.y < -50 && cellIndex < 24)
            {
                return currentParent.parent.GetChild(cellIndex + 5).Find("Elememt(Clone)");
            }
            else
            {
                return null;
            }
        }
    }
    #endregion



    #region 不需要返回原来位置

    //判断是否可以消除
    bool CanRemove(Transform target)
    {
        int targetIndex = target.parent.GetSiblingIndex();
        int currentIndex = transform.parent.GetSiblingIndex();

        //排除条件:
        if (Mathf.Abs(targetIndex - currentIndex) != 1 && Mathf.Abs(targetIndex - currentIndex) != 10)
        {
            return false;
        }
        return false;
    }
    #endregion
}
