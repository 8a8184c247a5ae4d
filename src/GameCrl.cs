using UnityEngine;

/// <summary>
/// Controller of the game scene, beside ScoreManange on "GameControl". It counts the removed tiles of
/// a move, saves the total score and shows the hit text.
/// </summary>
public class GameCrl : MonoBehaviour
{
    public static GameCrl Instance;

    //当前分数
    public int score;
    //本次移动消除的个数
    public int CiInt;
    //打击文字(TextMove)
    public GameObject HitText;
    //进入场景时的总分
    private int allScore;
    //分数管理组件
    private ScoreManange scoreManage;

    private void Awake()
    {
        Instance = this;
        allScore = PlayerPrefs.GetInt("Score");
        scoreManage = GetComponent<ScoreManange>();
    }

    // true: a swap has landed, so the count starts again. false: a refill has ended, so the total is
    // saved and the level may go up.
    public void DeScore(bool isMove)
    {
        if (isMove)
        {
            CiInt = 0;
            return;
        }
        PlayerPrefs.SetInt("Score", allScore + score);
        scoreManage.LevelUP();
    }

    public void hitEnemy()
    {
        GameManager.Instance.SetActives(HitText, true);
    }
}
