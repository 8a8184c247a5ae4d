/*
 * Title-screen button. On Awake it fades the cover out and hooks its own Button. A click
 * reactivates the cover, fades it in and loads the GuanQia scene once the fade completes.
 * OnCloseGame quits the application.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class LScene : MonoBehaviour
{
    //加载过场界面的的名字
    public string nextScene = string.Empty;
    //在此场景加载前的场景名
    public string lastScene = string.Empty;

    private Button Btn;
    public GameObject BreakBg;

    public CanvasGroup bg;                          //淡入淡出背景图


    #region 生命周期

    private void Awake()
    {
        GameManager.Instance.Fade(bg, 0, 1, BgFalse);

        Btn = transform.GetComponent<Button>();
        Btn.onClick.AddListener(() => { StartGame(); });
    }

    public void OnCloseGame()
    {
        Application.Quit();
    }
    #endregion

    #region 游戏启动
    //启动游戏
    void StartGame()
    {
        bg.gameObject.SetActive(true);
        GameManager.Instance.Fade(bg, 1, 1, LoadGuanQia);
    }
    void LoadGuanQia()
    {
        SceneManager.LoadScene("GuanQia");
    }

    void BgFalse()
    {
        bg.gameObject.SetActive(false);
    }
    #endregion
}
