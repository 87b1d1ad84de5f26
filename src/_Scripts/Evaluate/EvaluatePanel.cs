/*
 * Shows the end-of-round evaluation dialog for a game page: guests served, hearts earned, the gold
 * reward and progress toward rating stars. Show spawns the prefab and stores the page, guest count
 * and callback. Unity then runs Awake, which finds the widgets and hides most of them, and Start,
 * which works out the hearts and opens the dialog. After that, tween callbacks and Invoke delays
 * run DisplayHearts, DisplayGold, EnterStarBox, DisplayStars and CompleteDisplay in that order.
 * The last step waits for a skip click or five seconds, then raises OnDisplayOver with whether the
 * rating went up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class EvaluatePanel : MonoBehaviour 
{
    /// <summary>
    /// Receives true when this round's experience raised the page's star rating.
    /// </summary>
    public delegate void EventDisplayOver(bool isupgrade);
    public event EventDisplayOver OnDisplayOver;

    public PageNumber GamePage;
    /// <summary>
    /// Guests served this round; together with the page's maximum it decides the heart count.
    /// </summary>
    public int GuestNum;

    protected UISprite mBlackBackground;
    /// <summary>
    /// Hearts and stars are indexed 0 to 2, matching the three children whose names end in 01 to
    /// 03.
    /// </summary>
    protected List<GameObject> mHeartList;
    protected List<UISprite> mStarList; 

    protected UILabel mGuestCount;
    protected JumpyNumber mGold;
    protected UILabel mGoldEffect;

    protected UIWidget mLight;
    protected UISlider mEvaluateSlider;
    protected UIWidget mEvaluateBox;

    protected GameObject mGoldposition;

    /// <summary>
    /// Hearts earned, 0 to 3. Set once in Start and read by the heart, gold and star steps.
    /// </summary>
    protected int mHeartCount;
    /// <summary>
    /// Set only when DisplayStars sees the rating rise; passed to OnDisplayOver.
    /// </summary>
    protected bool mIsUpgrade;

    protected UIButton mSkipButton;


    /// <summary>
    /// Builds the dialog under "UI Root/Screen_Center" with an identity local transform and the
    /// root's layer. Awake runs during Instantiate and Start only runs later, so the values set
    /// below are in place when Start reads them.
    /// </summary>
    public static void Show(PageNumber gamePage, int receiveGuest, EventDisplayOver callback)
    {
        GameObject root = GameObject.Find("UI Root/Screen_Center");
        GameObject go = Instantiate(Resources.Load("UI/Common/Prefabs/evaluation")) as GameObject;
        Transform goTrans = go.transform;
        goTrans.parent = root.transform;
        goTrans.localPosition = Vector3.zero;
        goTrans.localRotation = Quaternion.identity;
        goTrans.localScale = Vector3.one;
        go.layer = root.layer;

        EvaluatePanel evaluate = go.GetComponent<EvaluatePanel>();
        if (evaluate == null)
        {
            evaluate = go.AddComponent<EvaluatePanel>();
        }

        evaluate.GuestNum = receiveGuest;
        evaluate.GamePage = gamePage;
        // The callback is added rather than assigned, so it joins any handlers already on the
        // instance.
        evaluate.OnDisplayOver += callback;
        WJUtils.HideAds();
    }

    private void Awake()
    {
        mGoldEffect = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "goldeffect").GetComponent<UILabel>();
        mLight = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "evaluationLight").GetComponent<UIWidget>();
        mGuestCount = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "guestcount").GetComponent<UILabel>();
        mBlackBackground = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "bg").GetComponent<UISprite>();
        // A JumpyNumber is added at runtime to animate the gold count; InitLabel and DisplayGold
        // set its values.
        mGold = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "gold").AddComponent<JumpyNumber>();

        mEvaluateSlider = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "evaluatebar").GetComponent<UISlider>();
        mEvaluateBox = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "starBar").GetComponent<UIWidget>();

        mGoldposition = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "goldposition");
        mSkipButton = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "skip").GetComponent<UIButton>();

        mHeartList = new List<GameObject>();
        mStarList = new List<UISprite>();

        UISprite starsprite;
        UIWidget starSlotBar = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "slotwith").GetComponent<UIWidget>();
        // Places each star and its empty slot at the same x along the slot bar: the bar width
        // times the rating's ratio for that star. For example, a 300-wide bar and a ratio of 0.5
        // put star 2 at x = 150. Stars start almost invisible, and InitStarBox reveals the ones
        // already earned.
        for (int i = 1; i <= 3; i++)
        {
            starsprite = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "star0" + i).GetComponent<UISprite>();
            starsprite.alpha = 0.01f;
            mStarList.Add(starsprite);
            Vector3 v3 = starsprite.transform.localPosition;
            v3.x  = starSlotBar.width * Singleton<GameRating>.Instance.GetRatio(i);
            starsprite.transform.localPosition = v3;

            starsprite = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "starslot0" + i).GetComponent<UISprite>();
            v3 = starsprite.transform.localPosition;
            v3.x = starSlotBar.width * Singleton<GameRating>.Instance.GetRatio(i);
            starsprite.transform.localPosition = v3;

        }

        for (int i = 1; i <= 3; i++)
        {
            mHeartList.Add(WJUtils.FindGameObjectByNameInAllChildren(gameObject, "heart0" + i));
        }

        // These widgets start near-transparent; later steps fade them in.
        mLight.alpha = 0.01f;
        mBlackBackground.alpha = 0.01f;
        mEvaluateBox.alpha = 0.01f;
        mGoldEffect.alpha = 0.01f;
    }

    /// <summary>
    /// The heart count is fixed before any animation reads it. InitStarBox shows the rating as it
    /// stood before this round, because experience is only added later in DisplayStars.
    /// </summary>
    private void Start()
    {
        InitHeartCount();
        InitLabel();
        InitStarBox();

        Common.PlaySoundEffect("general:003");
        Common.PlaySoundEffect("general:twinkle");

        // Once the dialog has scaled in, the light fades in over 0.6 s after a 0.3 s delay and the
        // background dims to half alpha. The hearts start 0.6 s later.
        WJAction.ActionShowDialog(gameObject, WJAction.DialogAnimationType.ScaleEaseBack, delegate(GameObject go)
        {
            HOTween.To(mLight, 0.6f, "alpha", 1f, false, EaseType.Linear, 0.3f);

            HOTween.To(mBlackBackground, 0.3f, "alpha", 0.5f);

            Invoke("DisplayHearts", 0.6f);
        });
    }

    /// <summary>
    /// Each heart tweens to its own current position, so the tween works as a timer of 0.4 * i
    /// seconds. When it completes, it plays a sound, puts the heart one render queue below the
    /// Gold_Information label and plays its aniGet animation. With 3 hearts these fire at 0, 0.4
    /// and 0.8 s, and DisplayGold is invoked at 1.2 s.
    /// </summary>
    protected void DisplayHearts()
    {
        for (int i = 0; i < mHeartCount;i ++)
        {
            GameObject heart = mHeartList[i];
            TweenParms parms = new TweenParms();
            parms.Prop("localPosition", mHeartList[i].transform.localPosition);
            parms.OnComplete(delegate()
            {
                UIWidget gold = WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find("Gold_Information"), "label").GetComponent<UIWidget>();
            
                Common.PlaySoundEffect("general:008");
                heart.GetComponent<RenderQueueAdjust>().RenderQueue = gold.drawCall.renderQueue - 1;
                heart.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "aniGet", false);
            });
            HOTween.To(mHeartList[i].transform, 0.4f * i, parms);

            // Only the last heart schedules DisplayGold, 0.4 s after that heart's own timer.
            if(i == mHeartCount - 1)
            {
                Invoke("DisplayGold", 0.4f * (i + 1));
            }
           
        }

        // With no hearts the loop schedules nothing, so the gold step is called directly.
        if (mHeartCount == 0)
        {
            DisplayGold();
        }
    }

    /// <summary>
    /// The "+ N" label fades in and rises 40 units, then fades out while doubling in size. When
    /// that ends, the star box enters and the gold is credited through PBase.Getgold with 2 +
    /// reward / 100 (integer division), so 60 gold gives 2 and 250 gives 4. A zero reward, which
    /// happens whenever there are no hearts, skips the label and goes straight to the star box.
    /// </summary>
    protected void DisplayGold()
    {
        mGoldEffect.text = "+ " + CalcGoldReward().ToString();

        if (CalcGoldReward() > 0)
        {
            TweenParms parms = new TweenParms();
            parms.Prop("alpha", 1f);
            HOTween.To(mGoldEffect, 0.3f, parms);

            parms = new TweenParms();
            parms.Prop("localPosition", mGoldEffect.transform.localPosition + new Vector3(0, 40, 0));
            parms.Ease(EaseType.EaseInOutBack);
            parms.OnComplete(delegate()
            {
                // The captured parms variable is reused for the follow-up tweens inside the
                // callback.
                parms = new TweenParms();
                parms.Prop("alpha", 0.01f);
                HOTween.To(mGoldEffect, 0.3f, parms);

                parms = new TweenParms();
                parms.Prop("localScale", Vector3.one * 2);

                parms.OnComplete(delegate()
                {
                    Common.PlaySoundEffect("general:011");
                    EnterStarBox();

                    // Recomputed here, the reward still uses the pre-round rating: DisplayStars,
                    // which adds experience, only runs after EnterStarBox's 0.6 s tween.
                    mGold.ResultValue = CalcGoldReward();
                    GameObject.Find("PBase").GetComponent<PBase>().Getgold(mGoldposition, 2 + mGold.ResultValue / 100, mGold.ResultValue);
                });

                HOTween.To(mGoldEffect.transform, 0.2f, parms);
            });


            HOTween.To(mGoldEffect.transform, 0.3f, parms);
        }
        else
        {
            Common.PlaySoundEffect("general:010");
            EnterStarBox();
        }

    }

    /// <summary>
    /// Reads the rating before and after adding one experience point per heart. If the starting
    /// rating is not 3 and hearts were earned, the slider tweens to the new fill, one floating
    /// label per heart rises and is destroyed, and each newly gained star pops in. In every other
    /// case, including when no star is gained, CompleteDisplay is invoked after 1 s.
    /// </summary>
    protected void DisplayStars()
    {
        GameRating rating = Singleton<GameRating>.Instance;
        int level = rating.QueryRating(GamePage);
        rating.AddExperience(GamePage, mHeartCount);
        float currentExp = rating.QueryCurrentExperience(GamePage);
        float maxExp = rating.QueryMaxExperience(GamePage);
        float ratio = currentExp / maxExp;
        int currentLevel = rating.QueryRating(GamePage);

        if (level != 3 && mHeartCount != 0)
        {
            TweenParms parms = new TweenParms();
            parms.Prop("value", ratio);
            HOTween.To(mEvaluateSlider, 1f, parms);

            UILabel explabel = WJUtils.FindGameObjectByNameInAllChildren(gameObject, "explabel").GetComponent<UILabel>();

            // Copies appear 0.15 s apart after a 0.3 s delay and rise 41 to 79 units (the int
            // overload of Random.Range excludes 40). They then fade while scaling to 2 and destroy
            // themselves.
            for (int i = 0; i < mHeartCount; i++)
            {
                UILabel expCopy = (Instantiate(explabel.gameObject) as GameObject).GetComponent<UILabel>();
                expCopy.transform.parent = explabel.transform.parent;
                expCopy.transform.localPosition = explabel.transform.localPosition;
                parms = new TweenParms();
                parms.Prop("alpha", 1f);
                parms.Delay(i * 0.15f + 0.3f);
                HOTween.To(expCopy, 0.15f, parms);

                parms = new TweenParms();
                parms.Prop("localPosition", explabel.transform.localPosition + new Vector3(0, 40 + UnityEngine.Random.Range(1, 40), 0));
                parms.Ease(EaseType.Linear);
                parms.Delay(i * 0.15f + 0.3f);
                parms.OnComplete(delegate()
                {
                    parms = new TweenParms();
                    parms.Prop("alpha", 0.01f);
                    HOTween.To(expCopy, 0.3f, parms);

                    parms = new TweenParms();
                    parms.Prop("localScale", Vector3.one * 2);

                    parms.OnComplete(delegate()
                    {
                        Destroy(expCopy.gameObject);
                    });
                    HOTween.To(expCopy.transform, 0.3f, parms);
                });
                HOTween.To(expCopy.transform, 0.3f, parms);
            }

            if (currentLevel > level)
            {
                mIsUpgrade = true;
                // Indexes from level to currentLevel - 1 are the newly gained stars; for example,
                // going from rating 1 to 2 animates only mStarList[1], delayed 0.5 s. Each star's
                // scale grows from 0.01 to 1 along with its alpha. The sprite is passed as the
                // OnComplete parameter so the particle effect spawns at that star.
                for (int i = level; i < currentLevel; i++)
                {
                    Common.UmengEvent(Common.UmengEventType.starGet, string.Empty, GamePage);
                    mStarList[i].transform.localScale = Vector3.one * 0.01f;
                    parms = new TweenParms();
                    parms.Prop("alpha", 1f);
                    parms.Delay(0.5f * i);
                    parms.Ease(EaseType.EaseInOutBack);
                    parms.OnComplete(delegate(TweenEvent t)
                    {
                        AutoDestructParticleSystem.Generate(
                            "Particles/StarEffect/EvaStarEffect",
                            ((t.parms as object[])[0] as UISprite).transform.position);
                        Common.PlaySoundEffect("general:heart1");
                    }, mStarList[i]);
                    HOTween.To(mStarList[i], 0.5f, parms);

                    parms = new TweenParms();
                    parms.Prop("localScale", Vector3.one);
                    parms.Ease(EaseType.EaseInOutBack);
                    // Only the last new star's scale tween schedules CompleteDisplay, 1 s after it
                    // finishes.
                    if (i == currentLevel - 1)
                    {
                        parms.OnComplete(delegate()
                        {
                            Invoke("CompleteDisplay", 1f);
                        });
                    }
                    parms.Delay(0.5f * i);
                    HOTween.To(mStarList[i].transform, 0.5f, parms);
                }
            }
            else
            {
                Invoke("CompleteDisplay", 1f);
            }
        }
        else
        {
            Invoke("CompleteDisplay", 1f);
        }


       
    }

    /// <summary>
    /// Counts the play, then attaches the skip handler; it is added only here, after all
    /// animations. Hide also runs on its own after 5 s.
    /// </summary>
    protected void CompleteDisplay()
    {
        Singleton<GameRating>.Instance.AddPlayedTimes(GamePage);
        mSkipButton.onClick.Add(new EventDelegate(this, "OnClickSkip"));
        Invoke("Hide", 5f);
    }

    protected void InitLabel()
    {
        // The label shows served/maximum, e.g. "7/10". The gold counter starts at 0 and ticks
        // every 0.03 s.
        int maxGuest = Singleton<GameRating>.Instance.QueryMaxGuest(GamePage);
        mGold.ResultValue = 0;
        mGuestCount.text = GuestNum.ToString() + "/" + maxGuest.ToString();

        mGold.TickTime = 0.03f;
    }

    protected void InitHeartCount()
    {
        // Maps served/maximum to hearts: up to 0.33 gives 0, up to 0.66 gives 1, below 1 gives 2,
        // and 1 or more gives 3. So 5 of 10 (0.5) gives one heart, 9 of 10 gives two and 10 of 10
        // gives three. A maximum of 0 yields Infinity or NaN, and both fall through to 3.
        float ratio = (float)GuestNum / (float)Singleton<GameRating>.Instance.QueryMaxGuest(GamePage);

        if (ratio <= 0.33f)
        {
            mHeartCount = 0;
        }
        else if(ratio <= 0.66f)
        {
            mHeartCount = 1;
        }
        else if(ratio < 1f)
        {
            mHeartCount = 2;
        }
        else
        {
            mHeartCount = 3;
        }
    }

    protected void InitStarBox()
    {
        // Shows the experience fill and the stars held before this round; DisplayStars later
        // animates from this state.
        float exp = Singleton<GameRating>.Instance.QueryCurrentExperience(GamePage);
        float maxExp = Singleton<GameRating>.Instance.QueryMaxExperience(GamePage);
        mEvaluateSlider.value = exp / maxExp;

        for (int i = 0; i < Singleton<GameRating>.Instance.QueryRating(GamePage); i++)
        {
            mStarList[i].alpha = 1f;
        }
    }

    /// <summary>
    /// The box fades in while it is moved 150 units up and tweened back down to where it was.
    /// DisplayStars starts only after it lands.
    /// </summary>
    protected void EnterStarBox()
    {
        Transform trans = mEvaluateBox.transform;
        HOTween.To(mEvaluateBox, 0.3f, "alpha", 1f);
        trans.localPosition += new Vector3(0, 150, 0);
        TweenParms parms = new TweenParms();
        parms.Prop("localPosition", trans.localPosition - new Vector3(0,150,0));
        parms.Ease(EaseType.EaseInOutBack);
        parms.OnComplete(delegate()
        {
            DisplayStars();
        });
        HOTween.To(trans, 0.6f, parms);
    }

    /// <summary>
    /// Cancels the pending automatic Hide so the callback is not raised a second time.
    /// </summary>
    protected void OnClickSkip()
    {
        CancelInvoke("Hide");
        Hide();
    }

    protected void Hide()
    {
        // Clearing the handlers stops further skip clicks from hiding again; listeners receive
        // mIsUpgrade.
        mSkipButton.onClick.Clear();
        if (OnDisplayOver != null)
        {
            OnDisplayOver(mIsUpgrade);
        }
    }

    /// <summary>
    /// Works out to hearts * 10 * (rating + guest reward), using the current rating. For example,
    /// rating 1, guest reward 2 and 2 hearts give 20 + 40 = 60. Zero hearts always give 0.
    /// </summary>
    protected int CalcGoldReward()
    {
        GameRating rating = Singleton<GameRating>.Instance;
        return rating.QueryRating(GamePage) * mHeartCount * 10 + GameInfoTemplate.Tem(GamePage).GuestRewards * mHeartCount * 10;
    }
}
