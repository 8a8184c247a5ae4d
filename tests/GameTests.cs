/*
 * Each test drives the game's scenes through Host's simulated frame loop and then checks scene
 * objects, PlayerPrefs and singletons. The constructor gives every test the same fresh state. Open
 * waits out a scene's fade-in, and OpenGame waits until the board is filled. Timing checks call
 * Host.Run just before and just after an expected moment, so each check brackets a duration.
 * RunUntil waits on a condition, and the tests that pass it a time limit assert that the condition
 * was met in that time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs the example's scenes on the stand-in's frame loop, from a clean start.
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this reset runs before each one. Tests that
    /// need another seed reseed after it.
    /// </summary>
    public GameTests()
    {
        // Clearing prefs makes every scene see a first launch, with the defaults that the
        // level-map test checks.
        PlayerPrefs.DeleteAll();
        // With the flag false, the Title scene's login gate is active and asks again.
        HasApi.Instance.Scripts = false;
        // Seed 1 fixes the board layout, so FindSwap finds the same swaps on every run.
        UnityEngine.Random.InitState(1);
        // The Quit test sets this to false, so it has to be restored.
        Host.running = true;
        Scenes.Register();
    }

    static void Open(string scene)
    {
        Host.Load(scene);
        // 1.1 s runs past the 1 s cover fade-out, so the scene's buttons are usable and its cover
        // is hidden.
        Host.Run(1.1f);
    }

    static void OpenGame()
    {
        Host.Load("GameScence");
        // This waits on the board rather than a fixed time because a fill can be retried, as with
        // seed 5.
        Scenes.WaitForBoard();
    }

    // The cover shows at once, and the next scene loads only once its 1 s fade has ended.
    static void LoadsAfterTheCoverFadesIn(CanvasGroup cover, string scene, string next)
    {
        Assert.True(cover.gameObject.activeSelf);
        // Checking at 0.9 s and again at 1.1 s puts a 0.1 s margin either side of the 1 s mark.
        Host.Run(0.9f);
        Assert.Equal(scene, Host.scene);
        Host.Run(0.2f);
        Assert.Equal(next, Host.scene);
    }

    [Fact]
    public void Title_cover_fades_out_and_start_fades_it_back_in_then_loads_the_level_map()
    {
        Host.Load("Title");
        var title = Scenes.Find<LScene>();
        Host.Run(0.5f);
        // Halfway through the 1 s fade-out, alpha is about 0.5. The ±0.05 range absorbs frame-step
        // rounding.
        Assert.InRange(title.bg.alpha, 0.45f, 0.55f);
        // This reaches 1.02 s, just past the fade's end, when the cover is switched off.
        Host.Run(0.52f);
        Assert.False(title.bg.gameObject.activeSelf);

        // Invoking onClick directly skips the EventSystem's hit test.
        title.GetComponent<Button>().onClick.Invoke();
        LoadsAfterTheCoverFadesIn(title.bg, "Title", "GuanQia");
    }

    [Fact]
    public void Quit_ends_the_frame_loop()
    {
        Open("Title");
        GameObject.Find("Quit").GetComponent<Button>().onClick.Invoke();
        Assert.False(Host.running);
    }

    [Fact]
    public void Login_gate_asks_retries_and_hides_once_logged_in()
    {
        Host.Load("Title");
        var gate = Scenes.Find<Test>();
        // The calls list is static and the constructor does not clear it, so counts are taken
        // relative to this value.
        int asked = AndroidJavaObject.calls.Count;
        // The first frame sends exactly one login request, and the retry button stays hidden.
        Host.Frame();
        Assert.Equal(asked + 1, AndroidJavaObject.calls.Count);
        Assert.False(gate.Str.gameObject.activeSelf);

        // A "1" reply shows the retry button, and pressing it sends one more request.
        gate.gameObject.SendMessage("loginCallback", "1");
        Assert.True(gate.Str.gameObject.activeSelf);
        gate.Str.onClick.Invoke();
        Assert.Equal(asked + 2, AndroidJavaObject.calls.Count);

        // This reply sets HasApi.Instance.Scripts and hides the gate.
        gate.gameObject.SendMessage("loginCallback", "Come from:0");
        Assert.True(HasApi.Instance.Scripts);
        Assert.False(gate.gameObject.activeSelf);

        Host.Load("Title");
        gate = Scenes.Find<Test>();
        // With the flag already set, a fresh Title hides the gate without another request, so the
        // count stays at asked + 2.
        Host.Frame();
        Assert.False(gate.gameObject.activeSelf);
        Assert.Equal(asked + 2, AndroidJavaObject.calls.Count);
    }

    [Fact]
    public void Music_toggles_volumes_and_gates_sounds_and_background_clips()
    {
        Open("Title");
        var audio = AudioManager.Get;
        // Opening Title saves music as on by default.
        Assert.Equal(1, PlayerPrefs.GetInt("music"));
        audio.PlaySound("bgm");
        Assert.True(audio.soundSource.isPlaying);

        // The sound is stopped first, so that after switching off, isPlaying can only turn true if
        // PlaySound starts it again.
        audio.soundSource.Stop();
        audio.MusicIsOnChange();
        Assert.Equal((0f, 0f, 0), (audio.audioSource.volume, audio.soundSource.volume, PlayerPrefs.GetInt("music")));
        audio.PlaySound("bgm");
        Assert.False(audio.soundSource.isPlaying);
        audio.MusicIsOnChange();
        // Switching back on restores a background volume of 0.5 and a sound volume of 1.
        Assert.Equal((0.5f, 1f, 1), (audio.audioSource.volume, audio.soundSource.volume, PlayerPrefs.GetInt("music")));

        audio.PlayBgMusic("bgm");
        Assert.True(audio.audioSource.isPlaying);
        audio.StopMusic();
        Assert.False(audio.audioSource.isPlaying);
        // The same clip is left as it is, so it does not start again.
        audio.PlayBgMusic("bgm");
        Assert.False(audio.audioSource.isPlaying);
        // An unknown clip name leaves the current clip in place and plays nothing.
        audio.PlayBgMusic("missing");
        Assert.Equal("bgm", audio.audioSource.clip.name);
        Assert.False(audio.audioSource.isPlaying);
    }

    [Fact]
    public void Level_map_shows_saved_progress_and_saves_defaults_on_first_launch()
    {
        Open("GuanQia");
        var map = Scenes.Find<GuanQia>();
        // A first launch saves level 1, score 0 and head 0.
        Assert.Equal((1, 0, 0), (PlayerPrefs.GetInt("GuanQia"), PlayerPrefs.GetInt("Score"), PlayerPrefs.GetInt("HeadId")));
        Assert.Equal(("1", "1", "0"), (map.Level.text, map.Guanqia.text, map.Score.text));

        PlayerPrefs.SetInt("GuanQia", 3);
        PlayerPrefs.SetInt("Score", 250);
        PlayerPrefs.SetInt("HeadId", 2);
        Open("GuanQia");
        map = Scenes.Find<GuanQia>();
        Assert.Equal(("3", "3", "250"), (map.Level.text, map.Guanqia.text, map.Score.text));
        // HeadId 2 selects element 2 of headSprites.
        Assert.Same(map.headSprites[2], map.SelfHeadSp.sprite);
    }

    [Fact]
    public void Unlocked_level_saves_its_number_and_loads_the_game_after_the_fade()
    {
        // A saved level of 2 unlocks the first two buttons. GameStartBtn[1] is level 2, so 2 is
        // saved as Btnnum.
        PlayerPrefs.SetInt("GuanQia", 2);
        Open("GuanQia");
        var map = Scenes.Find<GuanQia>();
        map.GameStartBtn[1].onClick.Invoke();
        Assert.Equal(2, PlayerPrefs.GetInt("Btnnum"));
        LoadsAfterTheCoverFadesIn(map.bg, "GuanQia", "GameScence");
    }

    [Fact]
    public void Locked_level_is_grey_and_pops_the_hint_once_for_about_two_seconds()
    {
        Open("GuanQia");
        var map = Scenes.Find<GuanQia>();
        // With the default level of 1, the second button is locked.
        var locked = map.GameStartBtn[1];
        Assert.Equal(Color.gray, locked.GetComponent<Image>().color);
        locked.onClick.Invoke();
        Assert.True(map.tishi.activeSelf);
        Host.Run(0.5f);
        // The second press at 0.5 s must not restart the pop-in. The scale staying above 0.6 shows
        // it kept growing.
        locked.onClick.Invoke();
        Assert.True(map.tishi.transform.localScale.x > 0.6f);
        // The hint is still shown at 1.9 s and gone by 2.1 s, both counted from the first press,
        // so the second press did not extend it.
        Host.Run(1.4f);
        Assert.True(map.tishi.activeSelf);
        Host.Run(0.2f);
        Assert.False(map.tishi.activeSelf);
        Assert.Equal("GuanQia", Host.scene);
    }

    [Fact]
    public void Avatar_panel_pops_open_and_the_choice_is_shown_saved_and_closes_it()
    {
        Open("GuanQia");
        var map = Scenes.Find<GuanQia>();
        map.SelfHeadSp.GetComponent<Button>().onClick.Invoke();
        Assert.True(map.headPanel.activeSelf);
        // Within 0.8 s the panel's pop-in reaches full scale. Picking a head then closes it within
        // another 0.8 s.
        Host.Run(0.8f);
        Assert.Equal(Vector3.one, map.headPanel.transform.localScale);

        map.HeadChangeBtn[2].onClick.Invoke();
        Assert.Same(map.headSprites[2], map.SelfHeadSp.sprite);
        Assert.Equal(2, PlayerPrefs.GetInt("HeadId"));
        Host.Run(0.8f);
        Assert.False(map.headPanel.activeSelf);
    }

    [Fact]
    public void Newest_unlocked_level_pulses_over_and_over()
    {
        // With level 2 unlocked, the newest level is GameStartBtn[1].
        PlayerPrefs.SetInt("GuanQia", 2);
        Host.Load("GuanQia");
        var newest = Scenes.Find<GuanQia>().GameStartBtn[1].transform;
        // Growing to 1.3 and shrinking back to 1 twice, each within its time limit, shows that the
        // pulse loops.
        for (int i = 0; i < 2; i++)
        {
            Assert.True(Host.RunUntil(() => newest.localScale == new Vector3(1.3f, 1.3f, 1), 0.8f));
            Assert.True(Host.RunUntil(() => newest.localScale == Vector3.one, 1.1f));
        }
    }

    [Fact]
    public void Board_fills_30_cells_with_six_types_and_no_ready_made_line()
    {
        // With this seed the first two boards hold a line, so the grid has to retry.
        UnityEngine.Random.InitState(5);
        OpenGame();
        // The six-value range 0 to 5 is checked on the board read below.
        Assert.Equal(30, Scenes.Cells().Length);
        Assert.All(Scenes.Cells(), c => Assert.True(c.isHaveElement));
        var board = Scenes.Board();
        Assert.All(board, t => Assert.InRange(t, 0, 5));
        // The board must start with no line, so that the first match can only come from a player's
        // swap.
        Assert.False(Scenes.HasLine(board));
        Assert.Equal(0, Scenes.Find<ScoreManange>().currentScore);
    }

    [Fact]
    public void Swap_that_makes_no_line_moves_with_input_off_then_goes_back()
    {
        OpenGame();
        var board = Scenes.Board();
        // FindSwap(false) picks a swap that makes no line. The tile is captured first so it can be
        // followed after it changes parent.
        var (cell, drag) = Scenes.FindSwap(false);
        var tile = Scenes.Cells()[cell].GetComponentInChildren<myElement>();
        Scenes.Swap(cell, drag);
        // Right after the swap, input is off and the tile sits under another cell, away from its
        // centre.
        Assert.False(Scenes.Find<EventSystem>().enabled);
        Assert.NotSame(Scenes.Cells()[cell].transform, tile.transform.parent);
        Assert.NotEqual(Vector3.zero, tile.transform.localPosition);

        Assert.True(Host.RunUntil(Scenes.Settled));
        // Once settled, the tile is back under its first cell and the board is unchanged.
        Assert.Same(Scenes.Cells()[cell].transform, tile.transform.parent);
        Assert.Equal(board, Scenes.Board());
    }

    [Theory]
    [InlineData(24, 0, -100)]   // down from the bottom row's first cell
    [InlineData(2, 100, 60)]    // up and right from the top row
    [InlineData(26, -100, -60)] // down and left from the bottom row
    [InlineData(5, 100, 0)]     // right from the right edge
    public void Drag_off_the_board_moves_nothing_and_the_board_keeps_answering(int cell, float dx, float dy)
    {
        OpenGame();
        var board = Scenes.Board();
        Scenes.Swap(cell, new Vector3(dx, dy));
        // One frame is enough: no animation starts, so the board is already settled.
        Host.Frame();
        Assert.True(Scenes.Settled());
        Assert.Equal(board, Scenes.Board());
        Assert.True(Scenes.Cells()[cell].isHaveElement);
    }

    [Fact]
    public void Swap_that_makes_a_line_removes_it_scores_refills_and_saves_the_total()
    {
        OpenGame();
        var score = Scenes.Find<ScoreManange>();
        var tiles = Scenes.Cells().Select(c => c.GetComponentInChildren<myElement>()).ToList();
        var (cell, drag) = Scenes.FindSwap(true);
        Scenes.Swap(cell, drag);
        Host.Run(0.6f);
        // The hit text is showing 0.6 s after a matching swap.
        Assert.True(GameCrl.Instance.HitText.activeSelf);

        Assert.True(Host.RunUntil(Scenes.Settled));
        // Tiles whose objects were destroyed now compare equal to null.
        var gone = tiles.Where(t => t == null).ToList();
        // A line needs at least three tiles. CiInt is at least as large as the number of removed
        // tiles.
        Assert.True(gone.Count >= 3 && GameCrl.Instance.CiInt >= gone.Count);
        // This seed's swap makes one line of three: each of its tiles is marked once.
        Assert.All(gone, t => Assert.Equal(1, t.score));
        // Each removed tile ends at the score text's position and carries a flow(Clone) child.
        Assert.All(gone, t => Assert.True(t.transform.position == score.scoreText.transform.position && t.transform.Find("flow(Clone)") is object));
        // Each CiInt is worth at least 20 points.
        Assert.True(score.currentScore >= 20 * GameCrl.Instance.CiInt);
        Assert.Equal(score.currentScore, GameCrl.Instance.score);
        Assert.Equal(score.currentScore.ToString(), score.scoreText.text);
        Assert.Equal(score.currentScore, PlayerPrefs.GetInt("Score"));
        // The score is mirrored in GameCrl, shown in the text and saved, and no scene reload
        // happened.
        Assert.Same(score, Scenes.Find<ScoreManange>());
    }

    [Fact]
    public void Score_past_the_target_restarts_the_level()
    {
        PlayerPrefs.SetInt("Score", 100);
        OpenGame();
        var score = Scenes.Find<ScoreManange>();
        // A target of 0 means any gain passes it.
        score.targetScore = 0;
        var (cell, drag) = Scenes.FindSwap(true);
        Scenes.Swap(cell, drag);
        // The ScoreManange being destroyed marks the reload.
        Assert.True(Host.RunUntil(() => score == null));
        Assert.Equal("GameScence", Host.scene);
        Assert.Equal(0, Scenes.Find<ScoreManange>().currentScore);
        // The new scene's counter starts at 0, but the saved total kept the 100 and added this
        // swap's points.
        Assert.True(PlayerPrefs.GetInt("Score") > 100);
    }

    [Fact]
    public void Hit_text_rises_to_the_centre_hides_and_restarts_when_shown_again()
    {
        OpenGame();
        var hit = GameCrl.Instance.HitText;
        for (int i = 0; i < 2; i++)
        {
            GameCrl.Instance.hitEnemy();
            Host.Run(0.5f);
            Assert.True(hit.activeSelf);
            // At 0.5 s the text is rising from y = -200 towards the centre.
            Assert.InRange(hit.transform.localPosition.y, -150, -10);
            Assert.True(Host.RunUntil(() => !hit.activeSelf, 3));
            // Once hidden, it is reset to -200, so the second pass starts from the same place.
            Assert.Equal(new Vector3(0, -200), hit.transform.localPosition);
        }
    }

    [Fact]
    public void Windows_close_switches_panels_after_its_animation_or_at_once_without_one()
    {
        OpenGame();
        var windows = Scenes.Find<WindowsClose>();
        var button = windows.GetComponent<Button>();
        button.onClick.Invoke();
        // The close animation shows at once. The panels switch between 0.5 s and 0.62 s.
        Assert.True(windows.CloseAni.activeSelf);
        Host.Run(0.5f);
        Assert.False(windows.ShowPanel[0].activeSelf);
        Host.Run(0.12f);
        Assert.True(windows.ShowPanel[0].activeSelf);
        Assert.False(windows.HidePanel[0].activeSelf);

        windows.ShowPanel[0].SetActive(false);
        windows.HidePanel[0].SetActive(true);
        windows.CloseAni = null;
        // With no animation set, the switch happens inside Invoke itself.
        button.onClick.Invoke();
        Assert.True(windows.ShowPanel[0].activeSelf);
        Assert.False(windows.HidePanel[0].activeSelf);
    }

    [Fact]
    public void GameManager_picks_distinct_randoms_refuses_too_many_and_formats_time()
    {
        var nums = new List<int> { 10, 20, 30, 40, 50 };
        var picks = GameManager.Instance.MyRandom(nums, 3);
        Assert.Equal(3, picks.Distinct().Count());
        Assert.Subset(nums.ToHashSet(), picks.ToHashSet());
        // Asking for all five returns every number once, in some order.
        Assert.Equal(nums, GameManager.Instance.MyRandom(nums, 5).OrderBy(n => n));

        var error = new StringWriter();
        var stderr = Console.Error;
        Console.SetError(error);
        // Asking for more than the list holds returns null and writes the message checked below to
        // Console.Error, which is captured here.
        try { Assert.Null(GameManager.Instance.MyRandom(nums, 6)); }
        finally { Console.SetError(stderr); }
        Assert.Contains("要取的个数大于数组长度", error.ToString());

        // Seconds are shown as two-digit minutes and two-digit seconds: 125 s is 2 min 5 s, giving
        // "0205", and 659 s is 10 min 59 s, giving "1059".
        Assert.Equal("0205", GameManager.Instance.UpdateTime(125));
        Assert.Equal("1059", GameManager.Instance.UpdateTime(659));
    }

    [Fact]
    public void GameManager_moves_then_calls_back_and_plays_a_sound_only_when_sound_is_on()
    {
        Open("Title");
        var quit = GameObject.Find("Quit");
        bool moved = false;
        GameManager.Instance.Move(quit.transform, new Vector3(300, 100), 0.5f, () => moved = true);
        // At 0.3 s of a 0.5 s move, the callback has not fired. By 0.52 s it has fired, and the
        // object sits exactly on the target.
        Host.Run(0.3f);
        Assert.InRange(quit.transform.position.x, 179, 181);
        Assert.False(moved);
        Host.Run(0.22f);
        Assert.True(moved);
        Assert.Equal(new Vector3(300, 100), quit.transform.position);

        var source = AudioManager.Get.audioSource;
        var clip = new AudioClip();
        // Here a Sound pref of 1 only assigns the clip. A value of 0 is what makes Sound play it.
        PlayerPrefs.SetInt("Sound", 1);
        GameManager.Instance.Sound(source, clip);
        Assert.Same(clip, source.clip);
        Assert.False(source.isPlaying);
        PlayerPrefs.SetInt("Sound", 0);
        GameManager.Instance.Sound(source, clip);
        Assert.True(source.isPlaying);

        GameManager.Instance.SetActives(quit, false);
        Assert.False(quit.activeSelf);
    }
}
