// The game's scene and prefabs, built in code as the engine would load them (blank placeholder
// art). Every panel starts active; the panels hide themselves on the first GameHome.
using System;
using UnityEngine;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;

/// <summary>
/// Every object gets a name, because the command host finds buttons and texts by name and prints
/// those names on screen.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Distance from the tunnel axis to the wall. Every obstacle block and gem stone sits on a
    /// circle of this radius, and the ball starts on it too.
    /// </summary>
    public const float TunnelRadius = 2.5f;
    /// <summary>
    /// Positions around the wall, 30 degrees apart. Each obstacle block and each gem stone takes
    /// one slot.
    /// </summary>
    public const int Slots = 12;

    /// <summary>
    /// The same UnityAds instance goes to both ContinuePanel and Shop2Panel, because it is created
    /// before either panel. Each panel's fields point to the labels and buttons made under that
    /// panel.
    /// </summary>
    public static void Build()
    {
        new GameObject("GameController", typeof(GameController));
        new GameObject("Main Camera", typeof(MainCamera));
        new GameObject("EasyTouch", typeof(EasyTouch));
        new GameObject("GoogleAds", typeof(GoogleAds));
        UnityAds unityAds = new GameObject("UnityAds", typeof(UnityAds)).GetComponent<UnityAds>();
        AudioSource music = new GameObject("Music", typeof(AudioSource), typeof(MusicPlayer)).GetComponent<AudioSource>();
        music.clip = Clip("music");
        music.loop = true;

        GameObject tunnel = new GameObject("Tunnel");
        GameObject spawnPoint = new GameObject("SpawnPoint");
        spawnPoint.transform.parent = tunnel.transform;
        // Parented to the tunnel, so the spawn point turns with it. It sits 80 units along z, the
        // axis along which Commands.Ahead measures how far parts are.
        spawnPoint.transform.localPosition = new Vector3(0, 0, 80);

        GameObject ball = new GameObject("Ball", typeof(Renderer), typeof(Rigidbody), typeof(SphereCollider), typeof(PlayerCollision));
        // This is where slot 0 lies: Child puts slot 0 at (0, -2.5, 0), the bottom of the wall.
        ball.transform.position = new Vector3(0, -TunnelRadius, 0);
        // The ball has its own material, so Display reads the ball colour apart from the wall
        // material.
        ball.GetComponent<Renderer>().sharedMaterial = new Material { name = "ball" };

        GameObject managerObject = new GameObject("GameManager", typeof(AudioSource));
        GameManager manager = managerObject.AddComponent<GameManager>();
        manager.player = ball.transform;
        manager.wallParent = tunnel.transform;
        manager.spawnPoint = spawnPoint.transform;
        manager.wallMaterial = new Material { name = "wall" };
        manager.soundLost = Clip("lost");
        manager.soundCoin = Clip("coin");
        manager.levelObstacle = Obstacle();
        manager.levelGem = Gem();
        // Prefab leaves these objects inactive. ObjectPool clones such a prefab and activates each
        // clone on Spawn.
        manager.playerExplosion = Prefab("Explosion", typeof(ParticleSystem), typeof(PlayerExplosion));
        manager.gemEffect = Prefab("GemEffect", typeof(ParticleSystem), typeof(GemEffect));
        // Gives the effect a finite duration, so IsAlive can turn false and GemEffect hands the
        // clone back to its pool.
        manager.gemEffect.GetComponent<ParticleSystem>().duration = 0.5f;

        // Commands.InView adds up anchoredPosition over every ancestor that has a RectTransform,
        // so the canvas offset counts for every panel.
        Transform canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
        HomePanel home = BuildHome(canvas);
        HelpPanel help = Ui<HelpPanel>("HelpPanel", canvas);
        help.help1Text = Label("Help1", help.transform);
        help.help2Text = Label("Help2", help.transform);
        home.helpPanel = help.gameObject;
        // HomePanel, not HelpPanel, holds the HelpPlay button, even though that button lives on
        // the help panel.
        home.helpCloseButton = Btn("HelpPlay", help.transform);
        help.closeButton = Btn("HelpClose", help.transform);

        GamePanel game = Ui<GamePanel>("GamePanel", canvas);
        game.scoreText = Label("Score", game.transform);
        // scoreGO is the same object as the score label.
        game.scoreGO = game.scoreText.gameObject;
        CoinPanel coins = Ui<CoinPanel>("CoinPanel", canvas);
        coins.coinText = Label("Coins", coins.transform);

        ContinuePanel cont = Ui<ContinuePanel>("ContinuePanel", canvas);
        cont.unityAds = unityAds;
        // Ui<RectTransform> returns the RectTransform the object was made with, so this inner
        // panel has no other component.
        cont.mainPanel = Ui<RectTransform>("ContinueMain", cont.transform);
        cont.continueText = Label("ContinueText", cont.mainPanel);
        cont.videoPanel = Ui<RectTransform>("VideoRow", cont.mainPanel);
        cont.videoText = Label("VideoText", cont.videoPanel);
        cont.videoButton = Btn("Video", cont.videoPanel);
        cont.coinPanel = Ui<RectTransform>("CoinRow", cont.mainPanel);
        cont.coinText = Label("UseText", cont.coinPanel);
        cont.coinText2 = Label("UsePrice", cont.coinPanel);
        cont.coinButton = Btn("UseCoins", cont.coinPanel);
        cont.closeButton = Btn("ContinueClose", cont.mainPanel);

        ResultPanel result = Ui<ResultPanel>("ResultPanel", canvas);
        result.mainPanel = Ui<RectTransform>("ResultMain", result.transform);
        result.scoreText = Label("ResultScore", result.mainPanel);
        result.bestscoreText = Label("ResultBest", result.mainPanel);
        result.coinText = Label("ResultCoins", result.mainPanel);
        result.retryButton = Btn("Retry", result.mainPanel);
        result.retryText = Label("RetryText", result.retryButton.transform);
        result.moreButton = Btn("More", result.mainPanel);
        result.moreText = Label("MoreText", result.moreButton.transform);
        result.shareButton = Btn("Share", result.mainPanel);
        result.fbButton = Btn("Facebook", result.mainPanel);
        result.twitterButton = Btn("Twitter", result.mainPanel);
        result.closeButton = Btn("ResultClose", result.mainPanel);

        BonusPanel bonus = Ui<BonusPanel>("BonusPanel", canvas);
        Sound(bonus.gameObject, "bonus");
        bonus.mainPanel = Ui<RectTransform>("BonusMain", bonus.transform).gameObject;
        Transform main = bonus.mainPanel.transform;
        bonus.titleText = Label("BonusTitle", main);
        bonus.coinText = Label("BonusCoins", main);
        bonus.conditionText = Label("BonusCondition", main);
        bonus.requirementText = Label("BonusRequirement", main);
        bonus.countdownText = Label("BonusCountdown", main);
        bonus.countdown2Text = Label("NextBonusCountdown", main);
        bonus.presentIcon = Ui<Image>("Present", main).gameObject;
        bonus.ratePanel = Ui<RectTransform>("RatePanel", main).gameObject;
        bonus.rateText = Label("RateText", bonus.ratePanel.transform);
        bonus.yesButton = Btn("RateYes", bonus.ratePanel.transform);
        bonus.yesText = Label("RateYesText", bonus.yesButton.transform);
        bonus.noButton = Btn("RateNo", bonus.ratePanel.transform);
        bonus.noText = Label("RateNoText", bonus.noButton.transform);
        bonus.closeButton = Btn("BonusClose", main);

        BonusCoinPanel bonusCoin = Ui<BonusCoinPanel>("BonusCoinPanel", canvas);
        Sound(bonusCoin.gameObject, "bonus_coin");
        bonusCoin.mainPanel = Ui<RectTransform>("BonusCoinMain", bonusCoin.transform).gameObject;
        bonusCoin.coinText = Label("BonusCoinText", bonusCoin.mainPanel.transform);

        ExitPanel exit = Ui<ExitPanel>("ExitPanel", canvas);
        exit.text = Label("ExitText", exit.transform);
        exit.yesButton = Btn("ExitYes", exit.transform);
        exit.noButton = Btn("ExitNo", exit.transform);

        ShopPanel shop = Ui<ShopPanel>("ShopPanel", canvas);
        shop.mainPanel = Ui<RectTransform>("ShopMain", shop.transform);
        shop.titleText = Label("ShopTitle", shop.mainPanel);
        // Six colour buttons, each with a PlayerColorButton whose id is its index.
        shop.colorButtons = new Button[6];
        for (int i = 0; i < 6; i++)
        {
            shop.colorButtons[i] = Btn("Color" + i, shop.mainPanel);
            shop.colorButtons[i].gameObject.AddComponent<PlayerColorButton>().id = i;
            // ShopPanel finds this price label with GetComponentInChildren<Text>, so it must stay
            // the first Text under its button.
            Label("Color" + i + "Price", shop.colorButtons[i].transform);
        }
        shop.closeButton = Btn("ShopClose", shop.mainPanel);

        Shop2Panel shop2 = Ui<Shop2Panel>("Shop2Panel", canvas);
        shop2.unityAds = unityAds;
        shop2.mainPanel = Ui<RectTransform>("Shop2Main", shop2.transform);
        shop2.titleText = Label("Shop2Title", shop2.mainPanel);
        shop2.coin1Button = Btn("Coins999", shop2.mainPanel);
        shop2.coin1Text = Label("Coins999Text", shop2.coin1Button.transform);
        shop2.coin2Button = Btn("Coins4999", shop2.mainPanel);
        shop2.coin2Text = Label("Coins4999Text", shop2.coin2Button.transform);
        shop2.removeAdsButton = Btn("RemoveAds", shop2.mainPanel);
        shop2.removeAdsText = Label("RemoveAdsText", shop2.removeAdsButton.transform);
        shop2.videoButton = Btn("FreeVideo", shop2.mainPanel);
        shop2.videoText = Label("FreeVideoText", shop2.videoButton.transform);
        shop2.closeButton = Btn("Shop2Close", shop2.mainPanel);
    }

    private static HomePanel BuildHome(Transform canvas)
    {
        HomePanel home = Ui<HomePanel>("HomePanel", canvas);
        home.logo = Ui<Image>("Logo", home.transform);
        home.bestscoreText = Label("BestScore", home.transform);
        home.startButton = Btn("Start", home.transform);
        home.buttonPanel = Ui<RectTransform>("ButtonPanel", home.transform);
        // The toggles are built with Ui<Toggle> and get no Image, unlike buttons made by Btn.
        home.soundToggle = Ui<Toggle>("Sound", home.buttonPanel);
        home.musicToggle = Ui<Toggle>("MusicToggle", home.buttonPanel);
        home.shopButton = Btn("Shop", home.buttonPanel);
        home.shop2Button = Btn("Shop2", home.buttonPanel);
        home.leaderboardButton = Btn("Leaderboard", home.buttonPanel);
        home.bonusButton = Btn("Bonus", home.buttonPanel);
        return home;
    }

    /// <summary>
    /// The obstacle: 21 layouts, each a ring of blocks around the tunnel with a gap to steer into;
    /// later layouts have narrower gaps.
    /// </summary>
    private static GameObject Obstacle()
    {
        // Layout i leaves a gap of width gap slots, starting at slot gapStart, and puts a block in
        // every other slot. Example: i = 0 gives gap 4 at slot 0, so blocks fill slots 4 to 11. i
        // = 9 gives gap 3 starting at 45 % 12 = 9, so slots 9, 10 and 11 stay open. i = 20 gives
        // gap 2 starting at 100 % 12 = 4, so slots 4 and 5 stay open.
        GameObject obstacle = Prefab("Obstacle", typeof(LevelObstacle));
        for (int i = 0; i < 21; i++)
        {
            Transform layout = new GameObject("Layout" + i).transform;
            layout.parent = obstacle.transform;
            // Layouts 0 to 7 leave 4 slots (120 degrees) open, 8 to 15 leave 3 slots (90 degrees),
            // and 16 to 20 leave 2 slots (60 degrees).
            int gap = i < 8 ? 4 : i < 16 ? 3 : 2;
            // The gap moves 5 slots (150 degrees) per layout. Because 5 and 12 share no factor,
            // layouts 0 to 11 each start the gap at a different slot.
            int gapStart = i * 5 % Slots;
            for (int slot = 0; slot < Slots; slot++)
            {
                // This is the slot's forward distance from gapStart, wrapping past slot 11. Adding
                // Slots keeps it non-negative, since slot - gapStart can be as low as -11.
                // Example: with gapStart 10 and gap 4, slots 10, 11, 0 and 1 give 0, 1, 2 and 3
                // and stay empty.
                if ((slot - gapStart + Slots) % Slots >= gap)
                {
                    GameObject block = Child("Block", layout, slot, typeof(SphereCollider));
                    // Commands.Ahead finds the blocks by this tag and reads their positions as
                    // SphereColliders.
                    block.tag = "LevelObstacle";
                    block.GetComponent<SphereCollider>().radius = 0.7f;
                }
            }
        }
        return obstacle;
    }

    /// <summary>
    /// Six stones on the even slots 0, 2, ..., 10, one every 60 degrees, each tagged for
    /// Commands.Ahead.
    /// </summary>
    private static GameObject Gem()
    {
        GameObject gem = Prefab("Gem", typeof(LevelGem));
        for (int slot = 0; slot < Slots; slot += 2)
        {
            Child("GemStone", gem.transform, slot, typeof(SphereCollider)).tag = "LevelGem";
        }
        return gem;
    }

    /// <summary>A child placed at the slot's angle on the tunnel wall; slot 0 is at the bottom.</summary>
    private static GameObject Child(string name, Transform parent, int slot, params Type[] types)
    {
        GameObject go = new GameObject(name, types);
        go.transform.parent = parent;
        // Subtracting 90 degrees moves slot 0 to the bottom. Slot 3 lands at angle 0, which is
        // (2.5, 0, 0). Slot 6 lands at 90 degrees, which is (0, 2.5, 0), the top.
        double angle = (slot * 360.0 / Slots - 90) * Math.PI / 180;
        go.transform.localPosition = new Vector3((float)Math.Cos(angle) * TunnelRadius, (float)Math.Sin(angle) * TunnelRadius, 0);
        return go;
    }

    private static GameObject Prefab(string name, params Type[] types)
    {
        GameObject go = new GameObject(name, types);
        // Inactive, as prefab assets are. Only clones made from it take part in play.
        go.SetActive(false);
        return go;
    }

    private static AudioClip Clip(string name)
    {
        // A blank clip that carries only its name.
        return new AudioClip { name = name };
    }

    private static void Sound(GameObject go, string clip)
    {
        // Gives the panel its own AudioSource, loaded with the named clip.
        go.AddComponent<AudioSource>().clip = Clip(clip);
    }

    private static T Ui<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.parent = parent;
        // The object already has a RectTransform. Asking for that type returns the existing one
        // instead of adding a second; any other T is added beside it.
        return typeof(T) == typeof(RectTransform) ? go.GetComponent<T>() : go.AddComponent<T>();
    }

    private static Text Label(string name, Transform parent)
    {
        return Ui<Text>(name, parent);
    }

    private static Button Btn(string name, Transform parent)
    {
        Button button = Ui<Button>(name, parent);
        // Each button gets an Image on the same object.
        button.gameObject.AddComponent<Image>();
        return button;
    }
}
