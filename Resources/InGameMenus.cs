/*
 * Builds the in-level HUD and menus from code. Each method makes a canvas with the menu component
 * through UiPrefab.Canvas, creates texts, buttons and images as its children and places each with
 * At. These are handed to the component either through public fields or through chained Set calls
 * that name a field. Buttons built by Localized take their text from a localization key and the
 * font loaded from Resources, so that font asset must be loadable when they are built. Each method
 * returns the canvas's GameObject.
 */
using System.Linq;
using Menus.InGame;
using Renbevan.LocalizationTool;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD and the menus a level opens, as MenuManager loads them from Resources "Menus/&lt;type&gt;":
/// a screen-sized canvas with the menu component and the texts, buttons and images its fields
/// name. Positions are screen points (see UiPrefab.Canvas).
/// </summary>
public static class InGameMenus
{
    /// <summary>
    /// Sets a world position with z 0 and returns the same component, so it can wrap a creation
    /// call inline.
    /// </summary>
    static T At<T>(T component, float x, float y) where T : Component
    {
        component.transform.position = new Vector3(x, y, 0f);
        return component;
    }

    // A button whose label shows a localization key's phrase, in TextMeshPro's default font.
    static Button Localized(Component parent, string name, string key)
    {
        // The label is the first TextMeshProUGUI found under the button.
        var button = UiPrefab.TmpButton(parent, name);
        var label = button.GetComponentInChildren<TMPro.TextMeshProUGUI>();
        // The font is loaded from the same Resources path that MainMenus.DefaultFont is registered
        // under.
        label.font = Resources.Load<TMPro.TMP_FontAsset>("Fonts & Materials/LiberationSans SDF");
        // From here LocalizeTMPText follows the key, for example Misc/yes.
        label.gameObject.AddComponent<LocalizeTMPText>().key = key;
        return button;
    }

    [ResourceAsset("Menus/InGameUI")]
    static Object InGameUIPrefab()
    {
        var ui = UiPrefab.Canvas<InGameUI>("InGameUI");
        // The brick count is a child image of the brick button, placed 50 right and 50 up from it
        // (1030, 170 against 980, 120).
        var brickButton = At(UiPrefab.Button(ui, "Use brick"), 980, 120);
        var brickCount = At(UiPrefab.Image(brickButton, "Brick count"), 1030, 170);
        // The life, money and bullet counters sit in a row at y 1840, 200 apart. The infinity sign
        // takes the life text's spot at x 120.
        ui.Set("lifeText", At(UiPrefab.Text(ui, "Life"), 120, 1840))
            .Set("moneyText", At(UiPrefab.Text(ui, "Money"), 320, 1840))
            .Set("bulletText", At(UiPrefab.Text(ui, "Bullets"), 520, 1840))
            .Set("infinitySignGO", At(UiPrefab.Image(ui, "Infinity sign"), 120, 1840).gameObject)
            // The model that flies to the brick button when a brick is picked up.
            .Set("brickPrefab", new GameObject("Brick model"))
            .Set("useBrickButton", brickButton)
            .Set("brickCountContainer", brickCount.gameObject)
            .Set("brickCountText", UiPrefab.Tmp(brickCount, "Count"));
        // These fields are public and set directly; the others go through Set.
        ui.usePistolButton = At(UiPrefab.Button(ui, "Use pistol"), 980, 300);
        ui.keyImage = At(UiPrefab.Image(ui, "Key"), 980, 1840);
        ui.showKeyAnimDuration = 0.3f;
        ui.togglePanoramaModeButton = At(UiPrefab.Button(ui, "Panorama"), 100, 120);
        ui.restartGameButton = At(UiPrefab.Button(ui, "Restart"), 860, 1840);
        ui.quitGameButton = At(UiPrefab.Button(ui, "Quit"), 760, 1840);
        // Covers the screen for the fades.
        var fade = UiPrefab.Image(ui, "Fade");
        // Anchors at 0 and 1 with a zero size delta make the image's rect equal to its parent's,
        // so it covers the whole canvas.
        fade.rectTransform.anchorMin = Vector2.zero;
        fade.rectTransform.anchorMax = Vector2.one;
        fade.rectTransform.sizeDelta = Vector2.zero;
        ui.Set("fadeImage", fade);
        return ui.gameObject;
    }

    [ResourceAsset("Menus/DialogMenu")]
    static Object DialogMenuPrefab()
    {
        var menu = UiPrefab.Canvas<DialogMenu>("DialogMenu");
        // The whole screen is the next button; the line shows at the bottom.
        var next = UiPrefab.Button(menu, "Next");
        // The size is read from Screen when the prefab is built, so it matches the screen at that
        // moment.
        next.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        return menu.Set("nextButton", next).Set("dialogText", At(UiPrefab.Tmp(menu, "Line"), 540, 300)).gameObject;
    }

    [ResourceAsset("Menus/YesNoDialogMenu")]
    static Object YesNoDialogMenuPrefab()
    {
        var menu = UiPrefab.Canvas<YesNoDialogMenu>("YesNoDialogMenu");
        // Yes and No sit side by side at y 800, 160 on each side of the centre line x 540.
        return menu.Set("messageText", At(UiPrefab.Tmp(menu, "Message"), 540, 1100))
            .Set("yesButton", At(Localized(menu, "Yes", "Misc/yes"), 380, 800))
            .Set("noButton", At(Localized(menu, "No", "Misc/no"), 700, 800)).gameObject;
    }

    [ResourceAsset("Menus/ErrorMenu")]
    static Object ErrorMenuPrefab()
    {
        var menu = UiPrefab.Canvas<ErrorMenu>("ErrorMenu");
        // A single OK button sits on the centre line below the message.
        return menu.Set("messageText", At(UiPrefab.Tmp(menu, "Message"), 540, 1100))
            .Set("okButton", At(Localized(menu, "Ok", "Misc/ok"), 540, 800)).gameObject;
    }

    [ResourceAsset("Menus/GameoverMenu")]
    static Object GameoverMenuPrefab()
    {
        var menu = UiPrefab.Canvas<GameoverMenu>("GameoverMenu");
        // Rewind sits above, with Restart and Quit in a row at the same spots as Yes and No.
        return menu.Set("rewindTurnButton", At(UiPrefab.Button(menu, "Rewind turn"), 540, 1100))
            .Set("restartButton", At(UiPrefab.Button(menu, "Restart"), 380, 800))
            .Set("quitButton", At(UiPrefab.Button(menu, "Quit"), 700, 800)).gameObject;
    }

    [ResourceAsset("Menus/YourLifeIsOverMenu")]
    static Object YourLifeIsOverMenuPrefab()
    {
        var menu = UiPrefab.Canvas<YourLifeIsOverMenu>("YourLifeIsOverMenu");
        // Each button is named with its field name. The coin buttons step down from y 1400 by 150,
        // and the life buttons go at 900 and 750.
        foreach (var (field, y) in new[] { ("coins1000Button", 1400), ("coins3000Button", 1250), ("coins5000Button", 1100), ("life1Button", 900), ("life3Button", 750) })
            menu.Set(field, At(UiPrefab.Button(menu, field), 540, y));
        return menu.Set("reloadButton", At(UiPrefab.Button(menu, "Reload"), 380, 400))
            .Set("homeButton", At(UiPrefab.Button(menu, "Home"), 700, 400)).gameObject;
    }

    [ResourceAsset("Menus/InGameStoreMenu")]
    static Object InGameStoreMenuPrefab()
    {
        var menu = UiPrefab.Canvas<InGameStoreMenu>("InGameStoreMenu");
        // y drops by 150 before each use, so the four buttons land at 1450, 1300, 1150 and 1000.
        var y = 1600;
        foreach (var item in new[] { "coins1000", "coins3000", "coins5000", "unlimitedLives" })
        {
            var button = At(UiPrefab.Button(menu, item + "Button"), 540, y -= 150);
            // The field names are built from the item, for example coins1000Button and
            // coins1000PriceText; each price text is a child of its button.
            menu.Set(item + "Button", button).Set(item + "PriceText", UiPrefab.Tmp(button, "Price"));
        }
        return menu.Set("life1Button", At(UiPrefab.Button(menu, "life1Button"), 380, 800))
            .Set("life3Button", At(UiPrefab.Button(menu, "life3Button"), 700, 800))
            .Set("restartButton", At(UiPrefab.Button(menu, "Restart"), 380, 400))
            .Set("closeButton", At(Localized(menu, "Close", "Misc/close"), 700, 400)).gameObject;
    }

    // No fields: the item it shows is placed in front of the main camera.
    [ResourceAsset("Menus/ItemShowOffMenu")]
    static Object ItemShowOffMenuPrefab() => UiPrefab.Canvas<ItemShowOffMenu>("ItemShowOffMenu").gameObject;

    // The heart and the bullet fly to the HUD's life and bullet counters.
    [ResourceAsset("Menus/LifeFoundMenu")]
    static Object LifeFoundMenuPrefab()
    {
        var menu = UiPrefab.Canvas<LifeFoundMenu>("LifeFoundMenu");
        // The end transform is an empty child at the HUD life counter's position (120, 1840) from
        // InGameUIPrefab.
        return menu.Set("hearthImage", UiPrefab.Image(menu, "Heart"))
            .Set("hearthEndTrasnform", At(UiPrefab.Child(menu, "Heart end").transform, 120, 1840)).gameObject;
    }

    [ResourceAsset("Menus/BulletFoundMenu")]
    static Object BulletFoundMenuPrefab()
    {
        var menu = UiPrefab.Canvas<BulletFoundMenu>("BulletFoundMenu");
        // Likewise, the bullet ends at the HUD bullet counter, (520, 1840).
        return menu.Set("bulletImage", UiPrefab.Image(menu, "Bullet"))
            .Set("bulletEndTransform", At(UiPrefab.Child(menu, "Bullet end").transform, 520, 1840)).gameObject;
    }

    [ResourceAsset("Menus/ClueFoundMenu")]
    static Object ClueFoundMenuPrefab()
    {
        var menu = UiPrefab.Canvas<ClueFoundMenu>("ClueFoundMenu");
        // The picture, title, body and close button stack downwards on the centre line.
        return menu.Set("image", At(UiPrefab.Image(menu, "Picture"), 540, 1300))
            .Set("titleText", At(UiPrefab.Tmp(menu, "Title"), 540, 900))
            .Set("bodyText", At(UiPrefab.Tmp(menu, "Body"), 540, 700))
            .Set("closeButton", At(Localized(menu, "Close", "Misc/close"), 540, 300)).gameObject;
    }

    /// <summary>
    /// The report's animation reveals a skull with its line every half second from 1 s, through
    /// the PlaySound("caveira") events; the lines start hidden.
    /// </summary>
    [ResourceAsset("Menus/StageScoreReportMenuInGame")]
    static Object StageScoreReportMenuInGamePrefab()
    {
        var menu = UiPrefab.Canvas<StageScoreReportMenuInGame>("StageScoreReportMenuInGame");
        // The controller has one 3 s state with three PlaySound events, each with the argument
        // "caveira", at 1, 1.5 and 2 s.
        var controller = new RuntimeAnimatorController("StageScoreReport").State("Report", 3f)
            .Event("Report", 1f, "PlaySound", "caveira").Event("Report", 1.5f, "PlaySound", "caveira").Event("Report", 2f, "PlaySound", "caveira");
        menu.gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;
        // Makes a report line that starts inactive.
        GameObject Line(string name, float y)
        {
            var line = At(UiPrefab.Text(menu, name), 540, y).gameObject;
            line.SetActive(false);
            return line;
        }
        // Skull i goes to x = 140 + 200 * i, which gives 340, 540 and 740. The score messages use
        // the keys "Stage Report/score 1" to "Stage Report/score 3", each skull clip lasts half a
        // second, and audios is an empty array rather than null.
        return menu.Set("skulls", Enumerable.Range(1, 3).Select(i => At(UiPrefab.Image(menu, "Skull " + i), 140 + 200 * i, 1500).gameObject).ToArray())
            .Set("scoreText", At(UiPrefab.Tmp(menu, "Score message"), 540, 1250))
            .Set("scoreMessages", Enumerable.Range(1, 3).Select(i => new LocalizedString { key = "Stage Report/score " + i }).ToArray())
            .Set("audioSource", menu.gameObject.AddComponent<AudioSource>())
            .Set("audios", new AudioSystem.AudioGroup[0])
            .Set("skullsClips", Enumerable.Range(1, 3).Select(i => AudioClip.Create("caveira " + i, 0.5f)).ToArray())
            .Set("endStageClip", AudioClip.Create("end stage", 2f))
            .Set("levelFinishLineGo", Line("Level finished", 1000))
            .Set("allEnemiesDeadLineGo", Line("All enemies dead", 900))
            .Set("clueFoundLineGo", Line("Clue found", 800))
            .Set("homeButton", At(UiPrefab.Button(menu, "Home"), 300, 400))
            .Set("restartButton", At(UiPrefab.Button(menu, "Restart"), 540, 400))
            .Set("continueButton", At(UiPrefab.Button(menu, "Continue"), 780, 400)).gameObject;
    }

    // Hardcore levels: an empty menu shown before the automatic restart, and the completion report.
    [ResourceAsset("Menus/HardcoreOutOfMovesMenu")]
    static Object HardcoreOutOfMovesMenuPrefab() => UiPrefab.Canvas<HardcoreOutOfMovesMenu>("HardcoreOutOfMovesMenu").gameObject;

    [ResourceAsset("Menus/HardcoreLevelCompletedMenu")]
    static Object HardcoreLevelCompletedMenuPrefab()
    {
        var menu = UiPrefab.Canvas<HardcoreLevelCompletedMenu>("HardcoreLevelCompletedMenu");
        // These are set directly as public fields; the bonus lines are plain texts, kept only as
        // GameObjects.
        menu.turnsText = At(UiPrefab.Tmp(menu, "Turns"), 540, 1400);
        menu.timerText = At(UiPrefab.Tmp(menu, "Time"), 540, 1300);
        menu.turnsLineGO = At(UiPrefab.Text(menu, "Turns bonus"), 540, 1100).gameObject;
        menu.timerLineGO = At(UiPrefab.Text(menu, "Time bonus"), 540, 1000).gameObject;
        // The four buttons are 200 apart, from x 240 to x 840.
        menu.homeButton = At(UiPrefab.Button(menu, "Home"), 240, 400);
        menu.shareButton = At(UiPrefab.Button(menu, "Share"), 440, 400);
        menu.restartButton = At(UiPrefab.Button(menu, "Restart"), 640, 400);
        menu.continueButton = At(UiPrefab.Button(menu, "Continue"), 840, 400);
        // audios is empty, and the two localized strings use Generic/turns and Generic/time.
        return menu.Set("source", menu.gameObject.AddComponent<AudioSource>())
            .Set("audios", new AudioSystem.Audio[0])
            .Set("turnsLocalizedString", new LocalizedString { key = "Generic/turns" })
            .Set("timeLocalizedString", new LocalizedString { key = "Generic/time" }).gameObject;
    }

    /// <summary>
    /// The hardcore level's move counter and countdown, which HardcoreContext finds in the scene.
    /// </summary>
    [ResourceAsset("Prefabs/HardcoreGameUI")]
    static Object HardcoreGameUIPrefab()
    {
        var ui = UiPrefab.Canvas<HardcoreGameUI>("HardcoreGameUI");
        // Both texts sit at the top of the screen, with the timer 80 below the moves.
        ui.moveCounterText = At(UiPrefab.Tmp(ui, "Moves"), 540, 1840);
        ui.timerText = At(UiPrefab.Tmp(ui, "Timer"), 540, 1760);
        return ui.gameObject;
    }
}
