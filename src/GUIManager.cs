/*
 * Drives the game's menus, score effects and ad flow on top of the GameController singleton. Start
 * shows the start menu and loads ads. A death goes through ShowRespawnMenu, which either slows
 * time and runs a countdown offering a video revive, or falls through to ShowDeathMenu, which ends
 * the game, pays bonus coins and shows ads. The bonus bar in gradPlace rises through
 * ScoreGradientChange, starts frenzy when full and drains every frame from Update. Each rewarded
 * video is tagged in rewardT before it is shown, and OnRewardedVideoEvent grants the matching
 * reward when the plugin reports it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using System;
using DG.Tweening;
using admob;
using UnityEngine.Events;

public class GUIManager : MonoBehaviour {

    /// <summary>
    /// Tags which reward the next rewarded video grants; reset to NoReward when the video closes.
    /// </summary>
    private enum AdReward { NoReward, Revive, onAdX2, onAdPlus};
    
    /// <summary>
    /// Single instance set in Awake; StoreMenu reaches the video check and the ad button through
    /// it.
    /// </summary>
    public static GUIManager guiInstance;

    public GameObject controlsContrainer;
    public GameObject[] ccSelected; //0-Joystick, 1--Tap
    public GameObject[] ccImg; //0-Joystick, 1--Tap
    public GameObject ccJoystick;
    public GameObject ccTapControls;
    public GameObject startMenu;
    public GameObject secondShanceMenu;
    public GameObject deathMenu;

    public GameObject scoreContainer;
    [SerializeField]
    bool IsPaused;

    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI[] scoreAnimText;
    public TextMeshProUGUI tokenScoreText;

    public Gradient scoreGradient;
    /// <summary>
    /// Bonus bar position, kept in 0..1 by the clamp in ScoreGradientChange; it drives the bar fill
    /// and the score colour.
    /// </summary>
    float gradPlace;
    public Image bonusFill;
    /// <summary>
    /// Time.time after which AddBonusScoreGrad may act again.
    /// </summary>
    float timer;
    /// <summary>
    /// Coins paid on the death menu; the X2 video reward pays this amount again and doubles it for
    /// the label.
    /// </summary>
    int bonusToAdd;
    /// <summary>
    /// True while frenzy runs; during that time the bar only drains until it reaches zero.
    /// </summary>
    bool maxedOutBonus;

    public TextMeshProUGUI bestScore;
    public GameObject bonusCoinPanel;
    public TextMeshProUGUI bonusCoinz;

    /// <summary>
    /// Length of the revive countdown in real seconds; Update compensates for slow motion.
    /// </summary>
    public float chanceWaitTime = 5f;
    [SerializeField]
    short numberOfChances = 1;
    public Image cooldownSecondChance;
    public Image heartImage;
    public bool heartAnimCoolingDown;
    /// <summary>
    /// Divisor for the time scale and physics step during slow motion, and the factor Update uses
    /// to turn scaled delta time back into real time.
    /// </summary>
    public float slowness = 4f;
    Sequence heartSequence;

    Sequence coinSequence;


    private AdReward rewardT;

    private Admob ad;

    /// <summary>
    /// Counts death menus shown; nothing here resets it.
    /// </summary>
    private short deathCounter;

    public GameObject AdX2BonusObj;
    public GameObject AdPlusBonusObj;

    /// <summary>
    /// Set by onRewarded and cleared by onAdOpened; read on close to decide whether a skipped
    /// revive falls back to the death menu.
    /// </summary>
    bool rewarded;

    public Toggle shadowToggle;

    /// <summary>
    /// Freezes the bonus bar while the death menu is up; ShowStartMenu clears it.
    /// </summary>
    bool isGuiOnDeathMenu;

    public GameObject logoName;

    void Awake()
    {
        // The first instance becomes the singleton, and any later copy destroys its whole
        // GameObject.
        if (guiInstance == null)
        {
            guiInstance = this;
        }
        else if (guiInstance != this)
        {
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start () {

        ShowStartMenu();
        InitializeADMob();
	}
	
	// Update is called once per frame
	void Update () {
		if(heartAnimCoolingDown)
        {
            // During slow motion Time.deltaTime is scaled by 1/slowness, so multiplying by
            // slowness gives real seconds. With chanceWaitTime 5, the fill drains from 1 to 0 in
            // about 5 real seconds.
            cooldownSecondChance.fillAmount -= 1 / chanceWaitTime * Time.deltaTime * slowness;
            if (cooldownSecondChance.fillAmount <= 0f)
            {
                StopHeartMenuAnims();
                // The death menu opens only if the second-chance panel is still showing.
                if(secondShanceMenu.activeInHierarchy)
                {
                    secondShanceMenu.SetActive(false);
                    ShowDeathMenu();
                }
            }
        }

        // gradPlace stays within 0..1, so this runs every frame. Outside frenzy the bar drops by
        // 1/3 per second, so a full bar empties in 3 s.
        if (gradPlace >= 0f)
        {
            ScoreGradientChange(-3f);
        }
    }



    /// <summary>
    /// Shows a floating "+num" label using the first inactive entry in scoreAnimText. If every
    /// label is mid-animation, the popup is dropped.
    /// </summary>
    public void ScoreTextAddAnimShow(int num)
    {
        TextMeshProUGUI tmp = null;

        for (int i = 0; i < scoreAnimText.Length; i++)
        {
            if (!scoreAnimText[i].IsActive())
            {
                tmp = scoreAnimText[i];
                break;
            }
        }

        if (tmp == null) return;
        
        tmp.gameObject.SetActive(true);
        tmp.text = "+" + num;
        // Alpha and height are reset because the last use faded the label to 0 and moved it up.
        tmp.alpha = 1f;
        tmp.rectTransform.localPosition = new Vector3(tmp.rectTransform.localPosition.x, -90f);

        // The label rises 10 units while fading over 1 s, and deactivating it on completion
        // returns it to the pool.
        tmp.rectTransform.DOLocalMoveY(-80f, 1f);
        tmp.DOFade(0f, 1f).OnComplete(() =>
        {
            tmp.gameObject.SetActive(false);
        });
    }


    /// <summary>
    /// Each call moves gradPlace by Time.deltaTime / amount, so a negative amount drains the bar.
    /// Once it reaches 1, frenzy starts and later calls ignore amount and drain 1/6 per second.
    /// That gives about 6 s of frenzy before scoreMult resets and EndFrenzy runs.
    /// </summary>
    public void ScoreGradientChange(float amount)
    {
        if (isGuiOnDeathMenu)
        {
            return;
        }

        if (maxedOutBonus)
        {
            gradPlace += (-1f / 6f) * Time.deltaTime;
            
            if (gradPlace <= 0f)
            {
                maxedOutBonus = false;
                GameController.Instance.scoreMult = 0;
                GameController.Instance.EndFrenzy();
            }
        }
        else
        {
            gradPlace += (1f / amount) * Time.deltaTime;
           
            if (gradPlace >= 1)
            {
                maxedOutBonus = true;
                GameController.Instance.GoFrenzy();
            }
        }


        // This runs before the clamp, so it may see a value just outside 0..1; both thresholds
        // treat that the same as 0 or 1.
        AddBonusScoreGrad();

        gradPlace = Mathf.Clamp01(gradPlace);
        bonusFill.fillAmount = gradPlace;
        bonusFill.color = scoreGradient.Evaluate(gradPlace);
        scoreText.color = scoreGradient.Evaluate(gradPlace);
    }

    /// <summary>
    /// Only the text colour is reset here; the fill keeps its last look while the death menu blocks
    /// updates.
    /// </summary>
    void ResetGrad()
    {
        gradPlace = 0f;
        scoreText.color = scoreGradient.Evaluate(gradPlace);
    }

    /// <summary>
    /// Acts at most once per 0.6 s of scaled time. Below 0.1 the multiplier returns to 0, and above
    /// 0.3 each step raises it by one and adds score. Between 0.1 and 0.3 nothing changes.
    /// </summary>
    void AddBonusScoreGrad()
    {
        if (Time.time < timer)
        {
            return;
        }
        timer = Time.time + 0.6f;

        if (gradPlace < 0.1f)
        {
            GameController.Instance.scoreMult = 0;
        }
        else if(gradPlace > 0.3f)
        {
            GameController.Instance.scoreMult++;
            GameController.Instance.AddScoreHazardOnce(4);
        }

    }



    /// <summary>
    /// Gives the coin counter a quick 0.2 s bump, scaling it to 1.1 and back.
    /// </summary>
    public void AddCoinAnim()
    {
        coinSequence = DOTween.Sequence();

        coinSequence.Append(
            tokenScoreText.rectTransform.DOScale(new Vector3(1.1f, 1.1f, 1), .1f)
                .SetEase(Ease.OutSine))
            .Append(
            tokenScoreText.rectTransform.DOScale(new Vector3(1f, 1f, 1), .1f)
                .SetEase(Ease.OutSine));
        coinSequence.Play();
    }

    void PlaySecondChanceAnim()
    {
        // Scale and fill are reset first because an earlier sequence may have been killed
        // mid-pulse with the countdown already drained.
        heartImage.rectTransform.localScale = new Vector3(1, 1, 1);
        cooldownSecondChance.fillAmount = 1f;
        heartAnimCoolingDown = true;

        heartSequence = DOTween.Sequence();
        // Independent update makes the heartbeat ignore Time.timeScale, so it beats at normal
        // speed during slow motion.
        heartSequence.SetUpdate(true);
        heartSequence.Append(
            heartImage.rectTransform.DOScale(new Vector3(1.1f, 1.1f, 1), .2f)
                .SetEase(Ease.InBack))
            .Append(
            heartImage.rectTransform.DOScale(new Vector3(1f, 1f, 1), .35f)
                .SetEase(Ease.OutQuad));

        // One beat lasts 0.2 + 0.35 + 0.5 = 1.05 s and repeats until StopHeartMenuAnims kills it.
        heartSequence.AppendInterval(0.5f);
        heartSequence.SetLoops(-1, LoopType.Restart);
        heartSequence.Play();
    }

    void StopHeartMenuAnims()
    {
        heartAnimCoolingDown = false;
        heartSequence.Kill();
    }

    void SlowMotionStart()
    {
        // With slowness 4, time runs at 0.25 and the physics step shrinks by the same factor (0.02
        // to 0.005), so physics keeps stepping at the same real-time rate.
        Time.timeScale = 1f / slowness;
        Time.fixedDeltaTime /= slowness;
    }

    void SlowMotionStop()
    {
        Time.timeScale = 1f;
        // The step is set to an absolute 0.02 rather than multiplied back, so it returns to that
        // value however it was divided.
        Time.fixedDeltaTime = 0.02f;
    }

    public void ShowStartMenu()
    {
        startMenu.SetActive(true);
        controlsContrainer.SetActive(true);
        ResetGame();
        isGuiOnDeathMenu = false;
        bonusToAdd = 0;
        // Places the logo 15 units above the player, shifted sideways by a random amount of up to
        // 4 units either way.
        logoName.transform.position = new Vector3(GameController.Instance.player.transform.position.x + UnityEngine.Random.Range(-4f,4f), GameController.Instance.player.transform.position.y + 15f,4f);
    }

    public void ShowRespawnMenu()
    {
        // A revive is offered only when a chance is left and a video is already loaded; otherwise
        // the run ends at once.
        bool adReady = Admob.Instance().isRewardedVideoReady();
        
        if (numberOfChances > 0 && adReady)
        {
            SlowMotionStart();
            secondShanceMenu.SetActive(true);
            PlaySecondChanceAnim();
        }
        else
        {
            ShowDeathMenu();
        }
        // A missing video is requested now so that a later death can offer it.
        if(!adReady)
        {
            RequestRewardBasedVideo();
        }
    }

    public void ShowDeathMenu()
    {
        
        // On each death an interstitial is shown if one is loaded; otherwise one is requested for
        // next time.
        ShowInterstitialAd();

        numberOfChances = 1;
        SlowMotionStop();
        GameController.Instance.EndGame();
        controlsContrainer.SetActive(false);
        
        StopHeartMenuAnims();
        deathMenu.SetActive(true);
        AddBonusOnDeathMenu();
        
        // The banner request is made when the count reaches 5; the counter keeps rising, so later
        // deaths pass it.
        deathCounter++;
        if(deathCounter == 5)
        {
            RequestAndShowBannerAD();
        }

        // Set after the payout so the bar stays frozen at 0 while the menu is open.
        isGuiOnDeathMenu = true;
        ResetGrad();
        
    }

    void AddBonusOnDeathMenu()
    {
        // Integer division: a final score of 250 pays 2 coins, while 99 pays none and hides the
        // panel. Coins are saved at once, before any doubling offer.
        bonusToAdd = GameController.Instance.finalScore / 100;
        if (bonusToAdd > 0)
        {
            bonusCoinPanel.SetActive(true);
            bonusCoinz.text = "+" + bonusToAdd.ToString();
            GameController.Instance.AddTokenScore(bonusToAdd);
            GameController.Instance.SaveTokenScore();
            if (Admob.Instance().isRewardedVideoReady())
            {
                AdX2BonusObj.SetActive(true);
            }
            else
            {
                AdX2BonusObj.SetActive(false);
            }
        }
        else
        {
            AdX2BonusObj.SetActive(false);
            bonusCoinPanel.SetActive(false);
        }
    }

    public bool IsVideoAdReady()
    {
        return Admob.Instance().isRewardedVideoReady();
    }

    /// <summary>
    /// Each ad button tags rewardT before showing the video, and the button is hidden so it cannot
    /// be pressed again.
    /// </summary>
    public void OnAdX2Clicked()
    {
        rewardT = AdReward.onAdX2;
        ShowVideoAd();
        AdX2BonusObj.SetActive(false);
    }
    public void OnAdPlusClicked()
    {
        rewardT = AdReward.onAdPlus;
        ShowVideoAd();
        AdPlusBonusObj.SetActive(false);
    }

    /// <summary>
    /// Slow motion and the countdown stop before the video plays. The chance is spent whether or
    /// not the reward arrives; a skipped video leads to the death menu through
    /// OnRewardedVideoEvent.
    /// </summary>
    public void OnTakeSecondChance()
    {
        rewardT = AdReward.Revive;
        ShowVideoAd();
        
        SlowMotionStop();

        StopHeartMenuAnims();
        numberOfChances--;
    }

    public void OnBuyShield()
    {
        GameController.Instance.AddTokenScore(3733);
        GameController.Instance.SaveTokenScore();
        GameController.Instance.GivePlayerShield();
    }

    public void RateButtonPressed()
    {
        string appUrl = "com.rallerix.shippyfoes";
        Application.OpenURL("market://details?id=" + appUrl);
    }

    public void ChangeControlsJoystick()
    {
        GameController.Instance.SetInputType(GameController.InputType.Joystick);
        ccJoystick.SetActive(true);
        ccTapControls.SetActive(false);
        ccSelected[0].SetActive(true);
        ccSelected[1].SetActive(false);
        ccImg[0].SetActive(true);
        ccImg[1].SetActive(false);
    }

    public void ChangeControlsTap()
    {
        GameController.Instance.SetInputType(GameController.InputType.TapControls);
        ccJoystick.SetActive(false);
        ccTapControls.SetActive(true);
        ccSelected[0].SetActive(false);
        ccSelected[1].SetActive(true);
        ccImg[0].SetActive(false);
        ccImg[1].SetActive(true);
    }

    public void ChangeInputToggler()
    {       
        if(!GameController.Instance.inputType)
        {
            ChangeControlsTap();
        }
        else
        {
            ChangeControlsJoystick();
        }
    }

    public void ResetGame()
    {
        GameController.Instance.ClearBattlefield();
        GameController.Instance.ResetPlayer();

    }

    public void StartGameButtonPressed()
    {
        startMenu.SetActive(false);
        scoreContainer.SetActive(true);
        GameController.Instance.StartGame();
    }

    /// <summary>
    /// Unpausing sets the time scale to 1, which also ends any slow motion.
    /// </summary>
    public void GamePauseStateButton(bool state)
    {
        IsPaused = state;
        if (IsPaused)
        {
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = 1f;
        }
    }

    #region Ads

    void InitializeADMob()
    {

        // Handlers are attached before the first loads so that events from those ads reach this
        // object.
        ad = Admob.Instance();
        ad.rewardedVideoEventHandler += OnRewardedVideoEvent;

        ad.interstitialEventHandler += OnInterstitialEvent;
        ad.setIsDesignedForFamilies(true);

        string appId = "YOUR_ADMOB_INTERSTITIAL_ID"; //android
        string videoAdId = "YOUR_ADMOB_VIDEO_ID";

        Admob.Instance().initAdmob(appId, videoAdId);
        // One interstitial and one rewarded video are preloaded so the first death can use them.
        RequestInterstitial();
        RequestRewardBasedVideo();

    }

    void RequestAndShowBannerAD()
    {
        Admob.Instance().showBannerRelative(AdSize.Banner, AdPosition.BOTTOM_CENTER, 0, "defaultBanner");
    }

    void RequestInterstitial()
    {
        Admob.Instance().loadInterstitial();
    }

    void ShowInterstitialAd()
    {
        if (Admob.Instance().isInterstitialReady())
        {
            Admob.Instance().showInterstitial();
        }
        else
        {
            RequestInterstitial();
        }
    }

    /// <summary>
    /// Loads the next interstitial as soon as one is closed.
    /// </summary>
    void OnInterstitialEvent(string eventName, string msg)
    {
        if (eventName == AdmobEvent.onAdClosed)
        {
            RequestInterstitial();
        }
    }

    // Call this method to load ad
    void RequestRewardBasedVideo()
    {
        string adID = "YOUR_ADMOB_REWARDED_VIDEO_ID";
        Admob.Instance().loadRewardedVideo(adID);
    }

    // call this method to show Video Ad
    void ShowVideoAd()
    {
        if (Admob.Instance().isRewardedVideoReady())
        {
            Admob.Instance().showRewardedVideo();
        }
        else
        {
            RequestRewardBasedVideo();
        }
    }

    /// <summary>
    /// onAdOpened pauses the game, and onRewarded grants the reward tagged in rewardT. onAdClosed
    /// unpauses, falls back to the death menu for an unrewarded revive, clears the tag and loads
    /// the next video. A reward counts only if onRewarded arrives before onAdClosed, because
    /// closing resets rewardT.
    /// </summary>
    void OnRewardedVideoEvent(string eventName, string msg)
    {
        if (eventName == AdmobEvent.onAdOpened)
        {         
            GamePauseStateButton(true);
            rewarded = false;
        }
        if (eventName == AdmobEvent.onAdClosed)
        {
            // Unpausing comes before Invoke because Invoke waits in scaled time and would not fire
            // at a time scale of 0.
            GamePauseStateButton(false);
            if (!rewarded)
            {
                if(rewardT == AdReward.Revive)
                {
                    Invoke("ShowDeathMenu",0.1f);
                }              
            }
            rewardT = AdReward.NoReward;
            RequestRewardBasedVideo();
        }
        if (eventName == AdmobEvent.onRewarded)
        {
            rewarded = true;
            if (rewardT == AdReward.Revive)
            {
                GameController.Instance.ContinueGameReward();
            }
            if(rewardT == AdReward.onAdPlus)
            {
                // The store's ad button adds a flat 20 coins.
                GameController.Instance.AddTokenScore(20);
                GameController.Instance.SaveTokenScore();
            }
            // bonusToAdd was already paid once on the death menu, so paying it again doubles the
            // total. For example, 3 coins become 6 and the label shows +6.
            if (rewardT == AdReward.onAdX2)
            {
                GameController.Instance.AddTokenScore(bonusToAdd);
                GameController.Instance.SaveTokenScore();
                bonusToAdd *= 2;
                bonusCoinz.text = "+" + bonusToAdd.ToString();
            }
        }
    }

#endregion
}
