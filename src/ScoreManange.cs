/*
 * Holds the running score that myElement adds to and redraws scoreText from it every frame.
 * LevelUP reloads the current scene only when the score is strictly above targetScore, e.g. 501
 * against 500.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreManange : MonoBehaviour {

    //当前分数
    public Text scoreText;
    //分数进度条
    public Slider scoreSlider;
    //当前分数
    public int currentScore;
    //临时分数
    private int tempScore;
    //一次消除的分数
    public int increase;
    //输超级条件的目标分数
    public int targetScore = 500;

    private void Update()
    {
        UpDatemScore();
    }

    //更新用户分数
    public void UpDatemScore()
    {
        scoreText.text = currentScore.ToString();
    }

    //升级
    public void LevelUP()
    {
        if(currentScore > targetScore)
        {
            Application.LoadLevel(Application.loadedLevel);
        }
    }
}
