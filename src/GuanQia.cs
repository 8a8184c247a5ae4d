/*
 * Drives the level-select screen. On Start it fades the cover image out, then loads or seeds the
 * saved level, total score and avatar index from PlayerPrefs and wires up the buttons. Buttons up
 * to the saved level start a game, later ones are greyed and only pop a hint, and avatar buttons
 * swap the portrait. Starting a game saves the clicked button's name as an int under Btnnum, fades
 * the cover back in and loads GameScence when that fade finishes. The newest unlocked button
 * pulses without end.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GuanQia : MonoBehaviour
{

    public GameObject headPanel;
    public Text Level;          //关卡----文本
    public Text Guanqia;        //关卡标题----文本
    public Text Score;          //总分----文本
    /// <summary>
    /// Starts at 1 so a first run with no saved key unlocks one button; GuanQiaBtnBig indexes
    /// GameStartBtn[GuanqiaInt - 1], so this must stay between 1 and GameStartBtn.Length.
    /// </summary>
    int GuanqiaInt = 1;         //关卡内的Int
    int AllScore;               //总分的Int
    int HeadId;                 //头像的Id
    int BtnNum;                 //所点击的关卡Id
    public Image SelfHeadSp;                          //头像图片
    public Sprite[] headSprites;                      //头像图片 
    public Button[] GameStartBtn;                     //启动游戏按钮
    public Button[] HeadChangeBtn;                    //切换头像按钮
    public GameObject tishi;                        //提示框UI

    public CanvasGroup bg;                          //淡入淡出背景图

    private void Start()
    {

        // BgFalse is passed as the callback so the cover image is deactivated once this fade ends.
        GameManager.Instance.Fade(bg, 0, 1, BgFalse);


        //检索是否存有关卡Key
        if (PlayerPrefs.HasKey("GuanQia"))
        {
            GuanqiaInt = PlayerPrefs.GetInt("GuanQia");
        }
        else
        {
            // Seeding a missing key with the default the field already holds keeps later HasKey
            // checks, such as the one in SetHeadSp, true.
            PlayerPrefs.SetInt("GuanQia", 1);
        }
        //检索是否存有所有得分Key
        if (PlayerPrefs.HasKey("Score"))
        {
            AllScore = PlayerPrefs.GetInt("Score");
        }
        else
        {
            PlayerPrefs.SetInt("Score", 0);
        }
        //检索是否存有所持有头像ID的Key
        if (PlayerPrefs.HasKey("HeadId"))
        {
            HeadId = PlayerPrefs.GetInt("HeadId");
        }
        else
        {
            PlayerPrefs.SetInt("HeadId", 0);
        }

        InitGuanQia();
    }


    private void BgFalse()
    {
        bg.gameObject.SetActive(false);
    }



    #region 关卡界面的 Init初始化

    //关卡界面的 Init初始化
    void InitGuanQia()
    {
        //设置级别文字
        Level.text = Guanqia.text = GuanqiaInt.ToString();

        //设置分数文字
        Score.text = AllScore.ToString();

        //设置更换头像的数据
        //设置头像
        SelfHeadSp.sprite = headSprites[HeadId];
        //打开头像界面
        SelfHeadSp.GetComponent<Button>().onClick.AddListener(() => { OpenHeadPanel(); });

        //首关指引
        GuanQiaBtnBig();

        //开启可用的关卡按钮监听
        for (int i = 0; i < GuanqiaInt; i++)
        {
            // Copied to a local so each lambda captures its own button rather than the shared loop
            // variable.
            Button tempBtn = GameStartBtn[i];
            GameStartBtn[i].onClick.AddListener(() => { StartGame(tempBtn.gameObject); });
        }
        //关闭不可用的关卡按钮监听
        for (int i = GuanqiaInt; i < GameStartBtn.Length; i++)
        {
            GameStartBtn[i].gameObject.GetComponent<Image>().color = Color.gray;
            GameStartBtn[i].onClick.AddListener(() => { StopGame(); });
        }

        //监听每个头像的点击事件
        for (int i = 0; i < HeadChangeBtn.Length; i++)
        {
            Button tempBtn = HeadChangeBtn[i];
            HeadChangeBtn[i].onClick.AddListener(() => { SetHeadSp(tempBtn.gameObject); });
        }
    }

    #endregion

    #region 头像界面打开

    //头像界面打开
    public void OpenHeadPanel()
    {
        //弹性出现界面
        headPanel.SetActive(true);
        headPanel.transform.GetComponent<RectTransform>().localScale = Vector3.zero;
        headPanel.transform.GetComponent<RectTransform>().DOScale(Vector3.one, 0.7f)
            .OnComplete(() => {
                headPanel.transform.GetComponent<RectTransform>().localScale = Vector3.one;
            });
    }
    #endregion

    #region 设置头像 设置头像数据
    //设置头像
    void SetHeadSp(GameObject HeadName)
    {
        //截取出头像精灵ID
        int newHeadId = int.Parse(HeadName.name);
        //设置新的Key
        if (PlayerPrefs.HasKey("HeadId"))
        {
            // After Start the key always exists, so this stores the id parsed from the button
            // name; that name must be a plain integer inside headSprites, e.g. "2" selects
            // headSprites[2], and any other name makes int.Parse throw.
            PlayerPrefs.SetInt("HeadId", newHeadId);
        }

        //替换新的精灵
        SelfHeadSp.sprite = headSprites[newHeadId];

        //隐藏头像界面
        headPanel.transform.GetComponent<RectTransform>().DOScale(Vector3.zero, 0.7f)
            .OnComplete(() => {
                headPanel.SetActive(false);
            });

    }
    #endregion

    #region 启动游戏
    //启动游戏
    void StartGame(GameObject GuanQiaName)
    {
        //检索是否存有所点击的第几个关卡
        if (PlayerPrefs.HasKey("Btnnum"))
        {
            BtnNum = PlayerPrefs.GetInt("Btnnum");
        }
        else
        {
            PlayerPrefs.SetInt("Btnnum", 0);
        }
        // The clicked button's name, parsed as an int, is saved as the chosen level, overwriting
        // whatever was read above.
        PlayerPrefs.SetInt("Btnnum", int.Parse(GuanQiaName.name));

        // The cover is reactivated before fading in because BgFalse switched it off at the end of
        // the opening fade.
        bg.gameObject.SetActive(true);
        GameManager.Instance.Fade(bg, 1, 1, LoadGame);
    }

    void LoadGame()
    {
        SceneManager.LoadScene("GameScence");
    }
    #endregion

    #region 关卡界面 提示
    //关卡界面 提示
    void StopGame()
    {
        // Returning while the hint is showing keeps repeated clicks from restarting its tween
        // chain midway.
        if (tishi.activeSelf)
        {
            return;
        }
        tishi.SetActive(true);
        tishi.transform.GetComponent<RectTransform>().localScale = Vector3.zero;
        tishi.transform.GetComponent<RectTransform>().DOScale(Vector3.one, 0.7f)
            .OnComplete(() => {
                // Tweening to the scale it already has acts as a one-second hold before the 0.3
                // second shrink.
                tishi.transform.GetComponent<RectTransform>().DOScale(Vector3.one, 1.0f)
            .OnComplete(() => {
                tishi.transform.GetComponent<RectTransform>().DOScale(Vector3.zero, 0.3f)
            .OnComplete(() => {
                tishi.SetActive(false);
            });
            });
            });
    }
    #endregion

    #region 首关指引
    //首关指引
    void GuanQiaBtnBig()
    {
        GameObject BtnObj = GameStartBtn[GuanqiaInt - 1].gameObject;

        BtnObj.transform.GetComponent<RectTransform>().DOScale(new Vector3(1.3f, 1.3f, 1.0f), 0.7f)
            .OnComplete(() =>
            {
                BtnObj.transform.GetComponent<RectTransform>().DOScale(Vector3.one, 1.0f)
            .OnComplete(() =>
            {
                // Calling itself from the completion callback repeats the 1.3x grow and shrink,
                // one cycle every 1.7 seconds.
                GuanQiaBtnBig();
            });
            });

    }

    #endregion
}
