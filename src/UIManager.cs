/*
 * Runs the game's menus and in-game panels from one MonoBehaviour that registers itself in the
 * static instance field: level selection, loading, pause, level completion scoring, game over and
 * the bike shop carousel. Awake reads the highest level reached from PlayerPrefs and hands it to
 * DataManager, Start caches tween components and sets the sound default, and Update routes Escape
 * to whichever panel is open while keeping the arrow buttons in step with the scroll and carousel
 * positions. Level loads run as coroutines that advance a loading bar or a fade, then switch
 * panels and set the static isGameStart flag. The static currentLevel and currentLevelName carry
 * the chosen level between button handlers and coroutines, and ScoreCounting reports the stars
 * earned to DataManager, which returns the new reached level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Set true once a level load or fade finishes and 0.7 s after a bike reposition; set false on
    /// level completion and at the start of a reposition.
    /// </summary>
    public static bool isGameStart;

    public UIScrollView levelScrollView;
    public UIPanel homePanel;
    public UIPanel levelPanel;
    public UIPanel mainPanel;
    public UIPanel loadingpanel;
    public UIPanel inGamePlayPanel;
    public UIPanel pausePanel;
    public UIPanel levelCompletePanel;
    public UIPanel gameOverPanel;
    public UIPanel fadepanel;
    public UIPanel bikeSelectionPanel;

    public UIPanel instructionPanel;

    public GameObject setting;
    public GameObject home;

    public UISprite checkmarkON;
    public UISprite checkmarkOFF;

    /// <summary>
    /// Level entries are indexed by currentLevel - 1, so level 3 reads element 2 of minScore and
    /// coinsPerLevel.
    /// </summary>
    public GameObject[] Levels;
    public int[] minScore;
    public int[] coinsPerLevel;
    /// <summary>
    /// Carousel items; bikeCounter is the index of the centred bike and Update hides the arrows at
    /// 0 and Bikes.Count - 1.
    /// </summary>
    public List<Transform> Bikes;

    public UILabel flipLabel;
    public UILabel levelDisplay;
    public UILabel collectedCoins;
    public UILabel scoreDisplay;


    public Transform coinImage;

    public GameObject levelScreen1;
    public GameObject levelScreen2;
    public GameObject levelScreen3;

    public UISlider loadingSlider;
    public Transform leftArrow;
    public Transform rightArrow;

    public Transform bikeLeftArrow;
    public Transform bikeRightArrow;

    public Transform play;
    public Transform settings;
    public Transform upgrades;

    public GameObject NextlevelButton;

    TweenPosition homePanelPosition;
    TweenPosition levelPanelPosition;
    TweenPosition playPosition;
    TweenPosition settingsPosition;
    TweenPosition upgradesPosition;
    /// <summary>
    /// Starts at 1 when no progress is saved, and is replaced by the value
    /// DataManager.OnLevelComplete returns.
    /// </summary>
    int reachedLevelNumber;
    /// <summary>
    /// Names follow "Level" plus a number, and Substring(5) drops the five-letter prefix, so
    /// "Level12" gives 12.
    /// </summary>
    public static string currentLevelName;
    public static int currentLevel;
    DataStore ds;
    string data;
    bool canContinueOnEscape;

    /// <summary>
    /// True while no carousel move is running; both bike arrow handlers ignore presses while it is
    /// false, so moves cannot overlap.
    /// </summary>
    public static bool isLeftOrRight;
    public int bikeCounter;
    public bool isRepositionedBike;
    public Vector3 newBikePos;

    public UISlider Temp;

    public static UIManager instance = null;

    void Awake()
    {
        print("yr");
        Application.targetFrameRate = 60;
        instance = this;
        if (PlayerPrefs.HasKey("LevelCompleted"))
        {
            reachedLevelNumber = PlayerPrefs.GetInt("LevelCompleted");
        }
        else
        {
            reachedLevelNumber = 1;
        }
        // Runs in Awake so DataManager holds the reached level before any Start method runs.
        DataManager.OnStart(reachedLevelNumber);
        isGameStart = false;
    }

    /// <summary>
    /// Static, so the count survives scene reloads; it grows once per Start that has network
    /// access.
    /// </summary>
    static int launchcaunt = 0;

    void Start()
    {

        // Ad calls happen only with network access and outside the macOS editor.
        if (Application.internetReachability != NetworkReachability.NotReachable && Application.platform != RuntimePlatform.OSXEditor)
        {
            launchcaunt++;
            print("StartApp Splash and Banner.......");
            StartApp.StartAppWrapper.showSplash();
            AdsManager.Instance.ShowBannnerAtTop();
            AdsManager.Instance.ShowUnityadd();
        }

        // Cache TweenPosition component of all the panels for later use
        homePanelPosition = homePanel.GetComponent<TweenPosition>();
        levelPanelPosition = levelPanel.GetComponent<TweenPosition>();
        playPosition = play.GetComponent<TweenPosition>();
        settingsPosition = settings.GetComponent<TweenPosition>();
        upgradesPosition = upgrades.GetComponent<TweenPosition>();
        leftArrow.gameObject.SetActive(false);

        // Sound defaults to ON the first time; OnSoundOnOff overwrites the value afterwards.
        if (!PlayerPrefs.HasKey("SOUND"))
        {
            PlayerPrefs.SetString("SOUND", "ON");
        }

        isLeftOrRight = true;
    }

    void Update()
    {
        // Update Escape
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (inGamePlayPanel.gameObject.activeSelf)
            {
                OnPause();
                print("OnPause Escape");
                // canContinueOnEscape turns true only after at least one frame, so the Escape that paused
                // cannot also pass the continue check below on the same press.
                canContinueOnEscape = false;
                StartCoroutine("AllowContinueOnEscape");
            }

            // The level panel stays active at alpha 0 while a level loads (see OnLevelSelect), so
            // this check ignores Escape during loading.
            if (levelPanel.gameObject.activeSelf && levelPanel.alpha == 1)
            {
                OnBack();
            }
            if (pausePanel.gameObject.activeSelf && canContinueOnEscape)
            {
                OnContinue();
                canContinueOnEscape = false;
            }
            if (setting.gameObject.activeSelf)
            {
                OnSettingBack();
            }
            // Scene index 0 quits the application, after the panel checks above have run for the
            // same key press.
            if (Application.loadedLevel < 1)
            {
                Application.Quit();
            }
        }

        // The score label is refreshed every frame from the static BikeController.score.
        scoreDisplay.text = BikeController.score.ToString();

        //Maintains the correct state of Left and Right arrows on Level Selection panel
        if (SpringPanel.instance.target.x > -1)
        {
            leftArrow.gameObject.SetActive(false);
            rightArrow.gameObject.SetActive(true);
        }

        else if (SpringPanel.instance.target.x < -1900)
        {
            leftArrow.gameObject.SetActive(true);
            rightArrow.gameObject.SetActive(false);
        }

        else
        {
            leftArrow.gameObject.SetActive(true);
            rightArrow.gameObject.SetActive(true);
        }

        //Maintains the correct state of Left and Right on Bike Shop panel
        if (bikeCounter == Bikes.Count - 1)
        {
            bikeRightArrow.gameObject.SetActive(false);
        }

        else
        {
            bikeRightArrow.gameObject.SetActive(true);
        }

        if (bikeCounter == 0)
        {
            bikeLeftArrow.gameObject.SetActive(false);
        }

        else
        {
            bikeLeftArrow.gameObject.SetActive(true);
        }
    }

    // Opens Bike Shop
    public void OnupGrade()
    {
        homePanel.gameObject.SetActive(false);
        bikeSelectionPanel.gameObject.SetActive(true);
        print("Bick Panel");
        AdsManager.Instance.ShowHeyzapp();
    }

    /// <summary>
    /// Even a tiny WaitForSeconds resumes no earlier than a later frame, which is what keeps the
    /// pausing Escape from also continuing.
    /// </summary>
    IEnumerator AllowContinueOnEscape()
    {
        yield return new WaitForSeconds(0.000001f);
        canContinueOnEscape = true;
    }

    // Called when you click level from level selection panel
    public void OnLevelSelect()
    {
        // There is something weird with lock symbol in sprites. Below line checks for that
        if (!UIButton.current.transform.GetChild(1).gameObject.activeSelf)
        {
            currentLevelName = UIButton.current.name; //Get current level name to be loaded
            currentLevel = int.Parse(currentLevelName.Substring(5)); //Get current level number from current level name
            loadingpanel.gameObject.SetActive(true);


            // Loads the level and all the game play stuffs
            StartCoroutine("LoadLevel");

            // Make level panel and home panel invisible using alpha property. They will reappear once next level
            // has loaded and player returns here
            levelPanel.alpha = 0;
            homePanel.alpha = 0;
        }
    }

    /// <summary>
    /// The scene load is started without checking its progress; the bar alone paces the wait,
    /// gaining on average 0.25 per second, so it fills in about 4 s. The loop ends only when the
    /// slider value equals exactly 1.
    /// </summary>
    IEnumerator LoadLevel()
    {
        levelDisplay.text = "Level " + currentLevel;
        Application.LoadLevelAsync(currentLevelName); //Load the required level
        while (loadingSlider.value != 1)
        {
            loadingSlider.value += Time.deltaTime * UnityEngine.Random.Range(0, 0.5f);
            yield return 0;
        }
        yield return new WaitForSeconds(0.5f);
        levelPanel.gameObject.SetActive(false);
        homePanel.gameObject.SetActive(false);
        loadingpanel.gameObject.SetActive(false);
        mainPanel.gameObject.SetActive(false);
        // Score and coins are cleared before the gameplay panel appears.
        BikeController.coinsCollected = 0;
        BikeController.score = 0;
        levelPanel.alpha = 1;
        homePanel.alpha = 1;
        inGamePlayPanel.gameObject.SetActive(true);
        isGameStart = true;
        SoundManger.instance.EngineSound();
        BikeController.score = 0;
        BikeController.coinsCollected = 0;
        // The coin label starts as "0/N", with N taken from coinsPerLevel for this level.
        collectedCoins.text = 0 + "/" + coinsPerLevel[currentLevel - 1];

        // The instructions appear on the first level load ever, because the saved key then stays
        // set.
        if (!PlayerPrefs.HasKey("isForFirstTime"))
        {
            instructionPanel.gameObject.SetActive(true);
            PlayerPrefs.SetInt("isForFirstTime", 1);
        }


        if (Application.internetReachability != NetworkReachability.NotReachable && Application.platform != RuntimePlatform.OSXEditor)
        {
            // Clearing this lets the next OnGameComplete enter its network branch again.
            LevelCompleteCheck = false;
        }
        print("HideBanner");

        
    }

    public void OnMoreGames()
    {
    }

    public void OnReview()
    {
    }

    /// <summary>
    /// Builds the next level name from the current one, so "Level4" becomes "Level5", then reuses
    /// LoadLevel. The slider must go back to 0 first, because LoadLevel waits until the slider
    /// reaches 1.
    /// </summary>
    public void OnNextLevel()
    {
        BikeController.score = 0;
        BikeController.coinsCollected = 0;
        ResetStars();
        loadingSlider.value = 0;
        mainPanel.gameObject.SetActive(true);
        loadingpanel.gameObject.SetActive(true);

        levelCompletePanel.alpha = 0;
        currentLevel = int.Parse(currentLevelName.Substring(5));
        currentLevel++;
        currentLevelName = "Level" + currentLevel;

        Debug.Log("OnNext");
        StartCoroutine("LoadLevel");

        // Move to next level. Initialize: Resets the scores, makes appropriate panel visible
        // Move to next level. Load this level too
    }

    /// <summary>
    /// Pause leaves timeScale near zero, so it is restored to 1 before StartScene loads.
    /// </summary>
    public void OnBack()
    {
        Time.timeScale = 1;
        ResetStars();
        Application.LoadLevel("StartScene");

        print("Back to MainMenu");
        AdsManager.Instance.ShowInterstitial();
    }

    /// <summary>
    /// Stops play, hides the ragdoll, has GameManager spawn a new bike, and lets
    /// WaitToRegenerateBike turn play back on.
    /// </summary>
    public void OnRepos()
    {
        isGameStart = false;
        BikeController.instance.characterRagdoll.SetActive(false);
        gameOverPanel.gameObject.SetActive(false);
        inGamePlayPanel.gameObject.SetActive(true);
        GameManager.instance.GenrateNewBike();
        SoundManger.instance.EngineSound();
        print("onRepos");
        AdsManager.Instance.HideBannner();
        StartCoroutine(WaitToRegenerateBike());
    }

    /// <summary>
    /// Adds up scaled Time.deltaTime, so the 0.7 s wait stretches if timeScale is below 1.
    /// </summary>
    IEnumerator WaitToRegenerateBike()
    {
        float i = 0;
        while (i < 0.7f)
        {
            i += Time.deltaTime;
            yield return 0;
        }
        isGameStart = true;
    }

    /// <summary>
    /// Reloads scene index 0, which is also the scene where Escape quits.
    /// </summary>
    public void OnReset()
    {
        Application.LoadLevel(0);
    }

    public void OnSettingBack()
    {
        home.gameObject.SetActive(true);
        setting.gameObject.SetActive(false);
        print("settingBack");

        AdsManager.Instance.ShowStartApp();
    }

    public void OnSetting()
    {
        home.gameObject.SetActive(false);
        setting.gameObject.SetActive(true);

        print("Setting Panel");
        AdsManager.Instance.ShowInterstitial();
    }

    /// <summary>
    /// Plays the menu button tweens in reverse and the panel tweens forward; it relies on the
    /// references cached in Start.
    /// </summary>
    public void OnPlay()
    {
        home.gameObject.SetActive(false);
        levelPanel.gameObject.SetActive(true);
        playPosition.PlayReverse();
        settingsPosition.PlayReverse();
        upgradesPosition.PlayReverse();
        homePanelPosition.Play();
        levelPanelPosition.Play();

        print("Level Panel");

        AdsManager.Instance.ShowInterstitial();
    }

    /// <summary>
    /// Moves alpha from home to level at half speed, so a full swap from 1 to 0 takes about 2 s.
    /// </summary>
    IEnumerator ScreenChange()
    {
        while (homePanel.alpha > 0)
        {
            homePanel.alpha -= Time.deltaTime * 0.5f;
            levelPanel.alpha += Time.deltaTime * 0.5f;
            yield return 0;
        }
    }

    /// <summary>
    /// Enabling SpringPanel lets it animate toward the new target; going from -1000 to 0 hides the
    /// left arrow.
    /// </summary>
    public void OnLeftArrow()
    {
        rightArrow.gameObject.SetActive(true);
        levelScrollView.GetComponent<SpringPanel>().enabled = true;
        SpringPanel.instance.target.x += 1000;
        if (SpringPanel.instance.target.x > -1)
        {
            leftArrow.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Going from -1000 to -2000 passes -1900 and hides the right arrow.
    /// </summary>
    public void OnRightArrow()
    {
        leftArrow.gameObject.SetActive(true);
        levelScrollView.GetComponent<SpringPanel>().enabled = true;
        SpringPanel.instance.target.x -= 1000;
        if (SpringPanel.instance.target.x < -1900)
        {
            rightArrow.gameObject.SetActive(false);
        }
    }

    public void OnPause()
    {
        // Scaled time runs at one millionth of normal speed, so deltaTime-driven coroutines and
        // physics nearly stop.
        Time.timeScale = 0.000001f;
        pausePanel.gameObject.SetActive(true);
        print("OnPause");
        AdsManager.Instance.ShowInterstitial();
        AdsManager.Instance.ShowBannnerAtTop();
        inGamePlayPanel.gameObject.SetActive(false);
    }

    public void OnContinue()
    {
        Time.timeScale = 1f;
        pausePanel.gameObject.SetActive(false);
        inGamePlayPanel.gameObject.SetActive(true);
        print("OnContinue");
        AdsManager.Instance.HideBannner();
    }

    /// <summary>
    /// Replay is reached from the pause or game over panels, so timeScale must be back at 1 before
    /// FadeInOut, whose fade advances by scaled deltaTime.
    /// </summary>
    public void OnReplay()
    {
        BikeController.score = 0;
        BikeController.coinsCollected = 0;
        ResetStars();
        gameOverPanel.gameObject.SetActive(false);
        pausePanel.gameObject.SetActive(false);
        loadingSlider.value = 0;
        Time.timeScale = 1;
        fadepanel.gameObject.SetActive(true);
        StartCoroutine(FadeInOut());
        print("OnReplay");
        AdsManager.Instance.HideBannner();
    }

    /// <summary>
    /// Fades to opaque in about 1 s, reloads the current level and waits for the load to finish,
    /// fades back out, then shows the gameplay panel.
    /// </summary>
    IEnumerator FadeInOut()
    {
        while (fadepanel.alpha != 1f)
        {
            fadepanel.alpha += Time.deltaTime;
            yield return 0;
        }
        AsyncOperation async = Application.LoadLevelAsync(currentLevelName);
        yield return async;
        while (fadepanel.alpha != 0f)
        {
            fadepanel.alpha -= Time.deltaTime;
            yield return 0;
        }
        yield return new WaitForSeconds(0.5f);
        levelPanel.gameObject.SetActive(false);
        homePanel.gameObject.SetActive(false);
        loadingpanel.gameObject.SetActive(false);
        mainPanel.gameObject.SetActive(false);
        levelPanel.alpha = 1;
        homePanel.alpha = 1;
        inGamePlayPanel.gameObject.SetActive(true);
        isGameStart = true;

        SoundManger.instance.EngineSound();
        print("hidebannerxxxxxx");
        AdsManager.Instance.HideBannner();
        if (Application.internetReachability != NetworkReachability.NotReachable && Application.platform != RuntimePlatform.OSXEditor)
        {
            LevelCompleteCheck = false;
        }
    }

    /// <summary>
    /// Does the same as OnBack: it restores time, clears the stars and returns to StartScene.
    /// </summary>
    public void OnMenu()
    {
        Time.timeScale = 1;
        ResetStars();
        Application.LoadLevel("StartScene");
        AdsManager.Instance.ShowInterstitial();
    }

    /// <summary>
    /// Grows on each OnGameComplete and is set back to 0 at 5 inside the network branch there.
    /// </summary>
    int count = 0;
    /// <summary>
    /// Set true by the first completion that has network access; LoadLevel and FadeInOut clear it
    /// again.
    /// </summary>
    bool LevelCompleteCheck;

    public void OnGameComplete()
    {
        print("Complete");
        AdsManager.Instance.ShowInterstitial();
        AdsManager.Instance.ShowBannnerAtTop();
        count++;
        if (Application.internetReachability != NetworkReachability.NotReachable && Application.platform != RuntimePlatform.OSXEditor && LevelCompleteCheck == false)
        {
            LevelCompleteCheck = true;
            if (count == 5)
            {
                count = 0;
            }
        }
        isGameStart = false;
        inGamePlayPanel.gameObject.SetActive(false);
        // At level 30 the Next button is hidden, so OnNextLevel cannot build "Level31" from this
        // panel.
        if (currentLevel == 30)
        {
            NextlevelButton.SetActive(false);
        }
        // The completion panel is shown and hidden through alpha; ResetStars sets it back to 0.
        levelCompletePanel.alpha = 1;
        StartCoroutine("ScoreCounting");
    }

    /// <summary>
    /// Only acts while the completion panel is active: it scales each star's first child to zero,
    /// so stars look unlit until ScoreCounting plays their tweens again.
    /// </summary>
    void ResetStars()
    {
        if (levelCompletePanel.gameObject.activeSelf)
        {
            //Reseting stars + Scores when going back to Main Menu....
            for (int i = 0; i < 3; i++)
            {
                LevelComplete.instance.stars[i].transform.GetChild(0).localScale = Vector3.zero;
            }
            levelCompletePanel.alpha = 0;
        }
    }

    /// <summary>
    /// Counts up 20 per frame and clamps the last step, so a score of 1050 takes 53 frames (52
    /// steps reach 1040, then 1060 clamps to 1050). A score of 0 skips the loop and reports 0
    /// stars.
    /// </summary>
    IEnumerator ScoreCounting()
    {
        int stars = 0;
        int counter = 0;
        while (counter != BikeController.score)
        {
            counter += 20;
            if (counter > BikeController.score)
            {
                counter = BikeController.score;
            }

            // Thresholds are strict: with minScore 1000, a score of 1001 gives 1 star, 1201 gives
            // 2 and 1601 gives 3. Each star lights, with its sound, once.
            if (counter > minScore[currentLevel - 1] && stars < 1)
            {
                LevelComplete.instance.stars[0].transform.GetChild(0).gameObject.SetActive(true);
                LevelComplete.instance.stars[0].transform.GetChild(0).GetComponent<TweenScale>().Play();
                SoundManger.instance.StarSound();
                stars = 1;
            }
            if (counter > minScore[currentLevel - 1] + 200 && stars < 2)
            {
                LevelComplete.instance.stars[1].transform.GetChild(0).gameObject.SetActive(true);
                LevelComplete.instance.stars[1].transform.GetChild(0).GetComponent<TweenScale>().Play();
                SoundManger.instance.StarSound();
                stars = 2;
            }
            if (counter > minScore[currentLevel - 1] + 600 && stars < 3)
            {
                LevelComplete.instance.stars[2].transform.GetChild(0).gameObject.SetActive(true);
                LevelComplete.instance.stars[2].transform.GetChild(0).GetComponent<TweenScale>().Play();
                SoundManger.instance.StarSound();
                stars = 3;
            }

            LevelComplete.instance.score.text = counter.ToString();
            yield return 0;
        }
        // Passes 0 to 3 stars with the level name; the returned reached level replaces the stored
        // one.
        reachedLevelNumber = DataManager.OnLevelComplete(reachedLevelNumber, currentLevelName, stars);
    }

    /// <summary>
    /// Swaps the gameplay panel for the game over panel; time is not paused here.
    /// </summary>
    public void OnGameOver()
    {
        inGamePlayPanel.gameObject.SetActive(false);
        gameOverPanel.gameObject.SetActive(true);
        print("Whether gameover");
        AdsManager.Instance.ShowInterstitial();
        AdsManager.Instance.ShowBannnerAtTop();
    }

    /// <summary>
    /// Reads the pressed button's name; any name other than "ON" or "OFF" leaves the setting
    /// unchanged.
    /// </summary>
    public void OnSoundOnOff()
    {
        if (UIButton.current.name.Equals("ON"))
        {
            PlayerPrefs.SetString("SOUND", "ON");
        }
        if (UIButton.current.name.Equals("OFF"))
        {
            PlayerPrefs.SetString("SOUND", "OFF");
        }
    }

    /// <summary>
    /// Moves every bike 1000 units left, each in its own coroutine; isLeftOrRight blocks further
    /// presses until a move ends.
    /// </summary>
    public void OnLeftArrowBike()
    {
        if (isLeftOrRight)
        {
            bikeCounter--;
            isLeftOrRight = false;
            foreach (Transform bike in Bikes)
            {
                StartCoroutine(moveBike(bike, bike.localPosition - new Vector3(1000, 0, 0)));
            }
        }
    }

    /// <summary>
    /// Moves every bike 1000 units right, the mirror of OnLeftArrowBike.
    /// </summary>
    public void OnRightArrowBike()
    {
        if (isLeftOrRight)
        {
            bikeCounter++;
            isLeftOrRight = false;
            foreach (Transform bike in Bikes)
            {
                StartCoroutine(moveBike(bike, bike.localPosition + new Vector3(1000, 0, 0)));
            }
        }
    }

    public void OnSelectBike()
    {
        homePanel.gameObject.SetActive(true);
        mainPanel.gameObject.SetActive(true);
        bikeSelectionPanel.gameObject.SetActive(false);
        print("Bike Back");
        AdsManager.Instance.ShowStartApp();
    }

    /// <summary>
    /// Lerps from the bike's current position each frame, so the movement eases out; once i reaches
    /// 1, Lerp's clamped t places the bike exactly at newPos. Whichever bike's coroutine finishes
    /// first re-enables the arrows.
    /// </summary>
    IEnumerator moveBike(Transform bike, Vector3 newPos)
    {
        float i = 0;
        while (i < 1)
        {
            i += Time.deltaTime;
            bike.localPosition = Vector3.Lerp(bike.localPosition, newPos, i);
            yield return 0;
        }
        isLeftOrRight = true;
    }

    void OnDisable()
    {
    }
}
