/*
 * Builds each front-end scene in code: a root named after the scene gets the scene's script and a
 * camera, and each scene's builder fills that script's fields with the buttons, texts and sprites
 * it creates at fixed pixel positions. Small helpers make the repeated pieces: bottom-held
 * buttons, buttons with alert balloons, shop tabs, stat bars and hidden info overlays. Every scene
 * but the Main Menu ends with BuildCurrencyBar, which hangs the screen dim, the alert box and both
 * stores under the bar. Children are also found later by path (Program reads "Event Select/signs"
 * and each sign's "Sign"), so names and nesting matter as much as the field assignments.
 */
using UnityEngine;
using App;
using GALBEVIA;
using GALBEVIA.BullRide;
using GALBEVIA.FrontEnd;
using Lib.UnityUtils;

namespace Host
{
    /// <summary>
    /// The front-end scenes: "Main Menu", "Event Select", "Bull Select" and "Pro Shop", with the
    /// currency bar that carries the alert box and the stores. Each root is named after its scene
    /// and carries the scene's SceneScript; the camera looks at (0, 0) except in the Pro Shop,
    /// which pans it. Buttons sit at z -1, popups nearer the camera.
    /// </summary>
    static class FrontEndScenes
    {
        /// <summary>
        /// The order here numbers the Event Select slots: index 0 goes to slot1, so Iron Cowboy,
        /// Flint World and Brazil at indices 3 to 5 land in slot4 to slot6. The prompt's arena
        /// sprites are built in the same order. Seven entries give seven slots.
        /// </summary>
        static readonly string[] EVENT_IDS = new string[] { EventID.ROCK_BAR, EventID.RED_CLIFFS_RANCH,
            EventID.BIG_SKY, EventID.IRON_COWBOY, EventID.FLINT_WORLD, EventID.BRAZIL, EventID.WORLD_FINALS };
        /// <summary>
        /// Six stat names, used as row names in the rider stats panel and by index 0 to 5 for the
        /// item shop's fill bars, so reordering them changes which field gets which bar.
        /// </summary>
        static readonly string[] STATS = new string[] { "stamina", "recovery", "balance", "spur", "reflexes", "style" };

        /// <summary>
        /// The smallest scene: a plain SceneScript and a camera at the origin, with no currency
        /// bar.
        /// </summary>
        public static void BuildMainMenu()
        {
            GameObject root = Scenes.Make("Main Menu", null, 0, 0);
            root.AddComponent<SceneScript>();
            Scenes.MakeCamera(root.transform, 0, 0);
        }

        #region Event Select
        public static void BuildEventSelect()
        {
            GameObject root = Scenes.Make("Event Select", null, 0, 0);
            Transform r = root.transform;
            EventSelect es = root.AddComponent<EventSelect>();
            Scenes.MakeCamera(r, 0, 0);

            // Layers are stacked by z: clouds 40, hills 30, venues 20 and signs 10, with buttons
            // at -1 in front, so each layer draws over the one behind it.
            es._cloudsLayer = Scenes.Make("clouds", r, 0, 200, 40);
            es._backgroundHillsLayer = Scenes.Make("hills", r, 0, 0, 30);

            // Venue slots as the layout code spaces them (1130 apart, each 0.1 further back);
            // slot1 holds the venue that is cloned for events without one of their own, and the
            // venues with decorations wait in their events' slots.
            es._venuesLayer = Scenes.Make("venues", r, 0, -60, 20);
            // One slot per event. Slot i sits at x = i * 1130, so slot7 is at 6780 and 0.6 further
            // back.
            for (int i = 0; i < EVENT_IDS.Length; i++)
            {
                // The names are 1-based to match the "slot1" to "slot6" lookups below.
                Scenes.Make("slot" + (i + 1), es._venuesLayer.transform, i * 1130, 0, i * 0.1f);
            }
            Transform venues = es._venuesLayer.transform;
            // Rock Bar's venue is a bare sprite named by its event ID; the three venues that
            // follow have animated parts.
            Scenes.MakeSprite(EventID.ROCK_BAR, venues.Find("slot1"), 0, 0);
            BuildIronCowboyVenue(venues.Find("slot4"));
            BuildFlintWorldVenue(venues.Find("slot5"));
            BuildBrazilVenue(venues.Find("slot6"));

            // One sign in slot1, cloned for the other events.
            es._signsLayer = Scenes.Make("signs", r, 0, 130, 10);
            // This builds the path signs/slot1/<Rock Bar id>/Sign that Program follows with
            // Find(id + "/Sign").
            GameObject sign = Scenes.Make(EventID.ROCK_BAR, Scenes.Make("slot1", es._signsLayer.transform, 0, 0).transform, 0, 0);
            Transform board = Scenes.Make("Sign", sign.transform, 0, 0).transform;
            // The three board sprites overlap at the board's centre. Program reads a sign's state
            // from which of them is active.
            Transform normal = Scenes.MakeSprite("sign_normal", board, 0, 0).transform;
            // The texts sit 0.1 in front of their board so they draw over it.
            Scenes.MakeText("description", normal, 0, 30, -0.1f);
            Scenes.MakeText("progress", normal, 0, -40, -0.1f);
            Transform locked = Scenes.MakeSprite("sign_locked", board, 0, 0).transform;
            Scenes.MakeText("rank_requirement", locked, 0, -20, -0.1f);
            Scenes.MakeSprite("sign_unlocked", board, 0, 0);

            // The screen spans x ±640, so a 100-wide button at ±570 covers 520 to 620, just inside
            // each edge.
            es._prevButton = Scenes.MakeButton("prev", r, -570, 0, 100, 140, -1);
            es._nextButton = Scenes.MakeButton("next", r, 570, 0, 100, 140, -1);
            // Select and Unlock are built at the same spot, and only one of them is meant to show
            // at a time.
            es._selectButton = MakeBottomButton("select", r, 70, 260, 90);
            es._unlockButton = MakeBottomButton("unlock", r, 70, 260, 90);
            // The first event is always open: Select shows until a pan picks the button.
            es._unlockButton.gameObject.SetActive(false);
            // Only Pro Shop gets an alert balloon; Rankings is a plain button on the same row.
            es._proShopButton = MakeAlertButton("pro shop", r, 530, -290, 180, 90);
            es._rankingsButton = Scenes.MakeButton("rankings", r, -530, -290, 180, 90, -1);
            es._backButton = Scenes.MakeButton("back", r, -580, 310, 100, 80, -1);

            // The Event Select camera sits at x 0, so the bar is centred there.
            BuildCurrencyBar(r, 0);
        }

        // Venue whose two lights flicker.
        static void BuildIronCowboyVenue(Transform slot)
        {
            GameObject venue = Scenes.MakeSprite(EventID.IRON_COWBOY, slot, 0, 0);
            GameObject lights = Scenes.Make("lights", venue.transform, 0, 120, -0.1f);
            // The lights script goes on the parent, and both lights are built as its children, 60
            // to either side.
            lights.AddComponent<EventSelectIronCowboyLights>();
            Scenes.MakeSprite("light1", lights.transform, -60, 0);
            Scenes.MakeSprite("light2", lights.transform, 60, 0);
        }

        // Venue whose spotlight swings.
        static void BuildFlintWorldVenue(Transform slot)
        {
            GameObject venue = Scenes.MakeSprite(EventID.FLINT_WORLD, slot, 0, 0);
            GameObject spotlight = Scenes.Make("spotlight", venue.transform, -150, 150, -0.1f);
            // The beam hangs 100 below its spotlight object, so it moves with the spotlight.
            spotlight.AddComponent<EventSelectFlintWorldSpotlight>();
            Scenes.MakeSprite("beam", spotlight.transform, 0, -100);
        }

        // Venue whose flag waves through three frames.
        static void BuildBrazilVenue(Transform slot)
        {
            GameObject venue = Scenes.MakeSprite(EventID.BRAZIL, slot, 0, 0);
            GameObject flag = Scenes.Make("flag", venue.transform, 120, 160, -0.1f);
            EventSelectBrazilFlag flipbook = flag.AddComponent<EventSelectBrazilFlag>();
            // The three frame sprites are stacked at one spot; the array is sized to match the
            // loop below.
            flipbook.framesPerSecond = 8;
            flipbook.frames = new SpriteRenderer[3];
            for (int i = 0; i < 3; i++)
            {
                flipbook.frames[i] = Scenes.MakeSprite("frame" + (i + 1), flag.transform, 0, 0).GetComponent<SpriteRenderer>();
            }
        }

        // A button held to the bottom of the screen, pixelOffsetY above the edge.
        static Button MakeBottomButton(string name, Transform parent, float pixelOffsetY, float w, float h)
        {
            // The screen's bottom edge is at y -360, so an offset of 70 puts the button at y -290,
            // the same row as Pro Shop and Rankings. AlignToScreen keeps that 70-pixel gap from
            // the bottom when the screen size changes.
            Button button = Scenes.MakeButton(name, parent, 0, pixelOffsetY - 360, w, h, -1);
            AlignToScreen align = button.gameObject.AddComponent<AlignToScreen>();
            align.alignMode = AlignToScreen.AlignMode.BOTTOM;
            align.pixelOffset = new Vector3(0, pixelOffsetY, 0);
            return button;
        }

        // A button with an "alert" balloon child, hidden until the script shows it.
        static Button MakeAlertButton(string name, Transform parent, float x, float y, float w, float h)
        {
            Button button = Scenes.MakeButton(name, parent, x, y, w, h, -1);
            // The balloon goes in the button's top-right corner: a 180 by 90 button puts it at
            // (70, 35), 0.1 in front of the button.
            Scenes.MakeSprite("alert", button.transform, w * 0.5f - 20, h * 0.5f - 10, -0.1f).SetActive(false);
            return button;
        }
        #endregion

        #region Bull Select
        public static void BuildBullSelect()
        {
            GameObject root = Scenes.Make("Bull Select", null, 0, 0);
            Transform r = root.transform;
            BullSelect bs = root.AddComponent<BullSelect>();
            Scenes.MakeCamera(r, 0, 0);

            // OnData stretches a background tile under this holder and lays out one ground tile
            // per bull in the bulls layer (the bulls stand in the tiles' "Bull Holder").
            Scenes.Make("Background Tile", r, 0, 0, 30);
            Scenes.Make("Bulls Layer", r, 0, 0, 20);

            // Templates cloned once per bull, then destroyed.
            Transform names = Scenes.Make("Names Layer", r, 0, 0, 10).transform;
            // The name's shadow sits 3 right and 3 down, at (3, 217) against (0, 220). The name is
            // 0.1 in front of it, so the shadow peeks out below-right.
            Transform nameTemplate = Scenes.Make("template", names, 0, 0).transform;
            Scenes.MakeText("name_shadow", nameTemplate, 3, 217);
            Scenes.MakeText("name", nameTemplate, 0, 220, -0.1f);

            Transform descriptions = Scenes.Make("Descriptions Layer", r, 0, 0, 5).transform;
            // The description template is another holder named "template", under a different layer
            // from the names template.
            Transform descTemplate = Scenes.Make("template", descriptions, 0, 0).transform;
            Scenes.MakeText("description", descTemplate, -380, 120);
            Transform prize = Scenes.MakeSprite("grand_prize", descTemplate, -380, 40).transform;
            // The prize text gets the same kind of shadow, 2 right and 2 down. The shadow is at
            // -0.1 and the text at -0.2, so both draw over the prize sprite.
            Scenes.MakeText("Prize Text Shadow", prize, 2, -2, -0.1f);
            Scenes.MakeText("Prize Text", prize, 0, 0, -0.2f);
            Scenes.MakeText("score", descTemplate, -380, -30);
            // The locked sprite sits at the template's centre, over the description texts.
            Scenes.MakeSprite("locked", descTemplate, 0, 0);

            bs.backButton = Scenes.MakeButton("back", r, -580, 310, 100, 80, -1);
            bs.prevButton = Scenes.MakeButton("prev", r, -570, 0, 100, 140, -1);
            bs.nextButton = Scenes.MakeButton("next", r, 570, 0, 100, 140, -1);
            // Ride sits on the same bottom row (y -290) as Pro Shop.
            bs.rideButton = Scenes.MakeButton("ride", r, 0, -290, 260, 90, -1);
            bs.proShopButton = MakeAlertButton("pro shop", r, 530, -290, 180, 90);
            // The prompt is created here and stored on BullSelect, so it is already in the scene
            // when the script needs it.
            bs.eventUnlockPrompt = BuildEventUnlockPrompt(r);

            BuildCurrencyBar(r, 0);
        }

        // The prompt over the screen: new event (Accept / Cancel) or still locked (Continue).
        static GameObject BuildEventUnlockPrompt(Transform parent)
        {
            // At z -5 the prompt is in front of the screen's buttons at -1. Its parts sit 0.1 to
            // 0.2 further forward, so they draw over its backing sprite.
            GameObject go = Scenes.MakeSprite("Event Unlock Prompt", parent, 0, 0, -5);
            Transform t = go.transform;
            BullSelectEventUnlockPrompt prompt = go.AddComponent<BullSelectEventUnlockPrompt>();
            prompt.arenas = Scenes.Make("arenas", t, 0, 80, -0.1f).transform;
            // One arena sprite for each entry of EVENT_IDS, all stacked at the same spot under
            // "arenas" and named by the event ID.
            foreach (string eventID in EVENT_IDS)
            {
                Scenes.MakeSprite(eventID, prompt.arenas, 0, 0);
            }
            // The normal and locked headers share one spot, with the header text 0.1 in front of
            // both.
            prompt.header = Scenes.MakeSprite("header", t, 0, 220, -0.1f).GetComponent<SpriteRenderer>();
            prompt.lockedHeader = Scenes.MakeSprite("locked_header", t, 0, 220, -0.1f).GetComponent<SpriteRenderer>();
            prompt.headerText = Scenes.MakeText("header_text", t, 0, 220, -0.2f);
            prompt.message = Scenes.MakeText("message", t, 0, -60, -0.1f);
            // Accept and Cancel sit 150 to either side, and Continue takes the centre between
            // them.
            prompt.acceptButton = Scenes.MakeButton("accept", t, -150, -160, 220, 80, -0.1f);
            prompt.cancelButton = Scenes.MakeButton("cancel", t, 150, -160, 220, 80, -0.1f);
            prompt.continueButton = Scenes.MakeButton("continue", t, 0, -160, 220, 80, -0.1f);
            return go;
        }
        #endregion

        #region Pro Shop
        public static void BuildProShop()
        {
            GameObject root = Scenes.Make("Pro Shop", null, 0, 0);
            Transform r = root.transform;
            ProShop shop = root.AddComponent<ProShop>();
            // The shop pans the camera between x 300 (gear) and -230 (rider stats) and the panels
            // between -610 and 630; the rider stands between the two views.
            Camera camera = Scenes.MakeCamera(r, 300, 0);

            Transform background = Scenes.Make("background", r, 0, 0, 30).transform;
            // A 2400-wide ground tile spans x -1200 to 1200. That covers both camera stops: at
            // -230 the view runs from -870 to 410, and at 300 it runs from -340 to 940.
            Scenes.SetSpriteSize(Scenes.MakeSprite("ground_tile", background, 0, -250), 2400, 200);
            GameObject crowd = Scenes.Make("crowd", background, 0, 120, 5);
            // The crowd is only given a MeshRenderer here, 5 in front of the background holder.
            crowd.AddComponent<MeshRenderer>();

            // The rider is built before the item shop because BuildItemShop takes this holder.
            shop._riderHolder = BuildRider(r);
            // The Rider button sits under the rider at x -100, and the Pro Shop button is to its
            // right.
            shop._riderButton = Scenes.MakeButton("rider", r, -100, -290, 200, 70, -1);
            shop._proShopButton = Scenes.MakeButton("pro shop", r, 250, -290, 200, 70, -1);
            // The skin arrows flank the rider at x -100, 250 to each side.
            shop._prevRiderSkinButton = Scenes.MakeButton("prev rider", r, -350, 0, 90, 130, -1);
            shop._nextRiderSkinButton = Scenes.MakeButton("next rider", r, 150, 0, 90, 130, -1);
            // Unlock, Select and the Selected sprite share one spot. Selected is a plain sprite,
            // not a button, so it cannot be tapped.
            shop.riderUnlockButton = Scenes.MakeButton("unlock rider", r, -100, -200, 220, 70, -1);
            Scenes.MakeText("cost", shop.riderUnlockButton.transform, 40, 0, -0.1f);
            shop.riderSelectButton = Scenes.MakeButton("select rider", r, -100, -200, 220, 70, -1);
            shop.riderSelectedButton = Scenes.MakeSprite("selected rider", r, -100, -200, -1);

            // With the camera at 300, the screen's top-left corner is at (-340, 360). An offset of
            // (60, -50) from there gives (-280, 310), the same spot the button is built at, so it
            // does not jump on the first alignment.
            Button back = Scenes.MakeButton("back", r, -280, 310, 100, 80, -1);
            shop._backButton = back;
            shop._backButtonAlign = back.gameObject.AddComponent<AlignToScreen>();
            shop._backButtonAlign.alignMode = AlignToScreen.AlignMode.TOP_LEFT;
            shop._backButtonAlign.pixelOffset = new Vector3(60, -50, 0);

            // The panels start at x -610, one end of the range the shop pans them over.
            shop.panels = Scenes.Make("panels", r, -610, 0);
            BuildRiderStats(shop.panels.transform);
            shop._itemShop = BuildItemShop(shop.panels.transform, shop._riderHolder);

            // The bar is built at camera x 300 so it starts over the gear view. Its AlignToScreen
            // is kept on the shop.
            shop._currencyBarAlign = BuildCurrencyBar(r, 300).GetComponent<AlignToScreen>();

            // The tutorial pop-up rides with the camera; it hides itself when it wakes. Its
            // holder's scale turns the pop-up's small offsets (side 3, y -9) into pixels.
            GameObject holder = Scenes.Make("tutorial", camera.transform, 0, 0, 5);
            // With a scale of 20, the pop-up's side offset of 3 becomes 60 pixels and its y offset
            // of -9 becomes -180.
            holder.transform.localScale = new Vector3(20, 20, 1);
            TutorialPopup popup = Scenes.MakeSprite("tutorial popup", holder.transform, 0, 0).AddComponent<TutorialPopup>();
            // The pop-up's text is 0.1 in front of its sprite.
            popup.text = Scenes.MakeText("text", popup.transform, 0, 0, -0.1f);
        }

        static FrontEndRider BuildRider(Transform parent)
        {
            // The rider stands at (-100, -80), the x that its buttons and skin arrows are centred
            // on.
            GameObject go = Scenes.Make("idle rider", parent, -100, -80, 0);
            FrontEndRider rider = go.AddComponent<FrontEndRider>();
            return rider;
        }

        // Rider stats panel: seen with the camera at -230, left of the rider.
        static void BuildRiderStats(Transform panels)
        {
            // The stats panel sits far to the left inside the panels, opposite the item shop at
            // 1230.
            GameObject go = Scenes.Make("Rider Stats", panels, -1180, 0);
            Transform t = go.transform;
            ProShopRiderStats stats = go.AddComponent<ProShopRiderStats>();
            stats.nameText = Scenes.MakeText("name", t, 0, 250);
            stats.nameEditButton = Scenes.MakeButton("edit name", t, 200, 250, 80, 70, -1);
            stats.moreInfoButton = Scenes.MakeButton("more info", t, 250, -250, 70, 70, -1);
            // The out parameter fills the close-button field directly, together with the overlay
            // it belongs to.
            stats.infoOverlay = BuildInfoOverlay(t, out stats.infoOverlayCloseButton);

            Transform panel = Scenes.Make("panel", t, 0, 0).transform;
            // The rows are 60 apart from y 150 down: stamina at 150 and style at -150.
            for (int i = 0; i < STATS.Length; i++)
            {
                Transform stat = Scenes.Make(STATS[i], panel, 0, 150 - i * 60).transform;
                // Each row nests fill/rider_stat_fill, and the segments hang under the inner
                // object.
                Transform fill = Scenes.Make("rider_stat_fill", Scenes.Make("fill", stat, 0, 0).transform, 0, 0).transform;
                // There are 11 segments, 20 apart, from x 20 to 220 within the row.
                for (int n = 1; n <= 11; n++)
                {
                    Scenes.MakeSprite("fill" + n, fill, n * 20, 0);
                }
            }
        }

        // Gear shop panel: seen with the camera at 300, right of the rider.
        static ProShopContent BuildItemShop(Transform panels, FrontEndRider rider)
        {
            GameObject go = Scenes.Make("Item Shop", panels, 1230, 0);
            Transform t = go.transform;
            ProShopContent content = go.AddComponent<ProShopContent>();
            content._idleRider = rider;
            // A single equip sound, loaded from Resources.
            content.GearEquipSounds = new AudioClip[] { Resources.Load<AudioClip>("Audio/UI/gear_equip") };

            Transform tabs = Scenes.Make("tabs", t, 0, 200).transform;
            // Five tabs 120 apart, from -240 to 240. Each is 110 wide, which leaves 10 between
            // neighbours.
            content._hatsTab = MakeTab("hats", tabs, -240);
            content._bootsTab = MakeTab("boots", tabs, -120);
            content._glovesTab = MakeTab("gloves", tabs, 0);
            content._outfitsTab = MakeTab("outfits", tabs, 120);
            content._chapsTab = MakeTab("chaps", tabs, 240);

            content._gearName = Scenes.MakeText("gear name", t, 0, 130);
            // The gear holder is an empty object between the name and the cost.
            content._gearHolder = Scenes.Make("gear holder", t, 0, 30);
            content._gearCost = Scenes.MakeText("gear cost", t, 0, -70);
            content._prevItemButton = Scenes.MakeButton("prev item", t, -260, 30, 80, 120, -1);
            content._nextItemButton = Scenes.MakeButton("next item", t, 260, 30, 80, 120, -1);

            // The stat bars start 120 left of centre and 110 below it, under the gear cost.
            Transform stats = Scenes.Make("stats", t, -120, -110).transform;
            // STATS index and row number are the same, so stamina's bar is row 0 at y 0 and
            // style's is row 5 at y -110.
            content._staminaFill = MakeGearStat(STATS[0], stats, 0);
            content._recoveryFill = MakeGearStat(STATS[1], stats, 1);
            content._balanceFill = MakeGearStat(STATS[2], stats, 2);
            content._spurFill = MakeGearStat(STATS[3], stats, 3);
            content._reflexesFill = MakeGearStat(STATS[4], stats, 4);
            content._styleFill = MakeGearStat(STATS[5], stats, 5);

            // Buy, Equip and Equipped share one spot, so only one of them is meant to show at a
            // time.
            content._buyItemButton = Scenes.MakeButton("buy", t, 0, -280, 240, 70, -1);
            content._equipItemButton = Scenes.MakeButton("equip", t, 0, -280, 240, 70, -1);
            content._equippedItemButton = Scenes.MakeButton("equipped", t, 0, -280, 240, 70, -1);
            content._moreInfoButton = Scenes.MakeButton("more info", t, 270, -280, 70, 70, -1);
            content._infoOverlay = BuildInfoOverlay(t, out content._infoOverlayCloseButton);
            return content;
        }

        // A tab group: the tab button, its "_selected" stand-in and the alert balloon.
        static Button MakeTab(string category, Transform tabs, float x)
        {
            Transform group = Scenes.Make(category, tabs, x, 0).transform;
            // The tab button is named "tab_" plus the category; its selected sprite is built
            // hidden at the same spot.
            Button tab = Scenes.MakeButton("tab_" + category, group, 0, 0, 110, 80, -1);
            Scenes.MakeSprite("tab_" + category + "_selected", group, 0, 0, -1).SetActive(false);
            // The balloon sits at the tab's top-right, at z -1.1, in front of the tab at -1.
            Scenes.MakeSprite("alert", group, 40, 40, -1.1f).SetActive(false);
            return tab;
        }

        // A stat bar of 11 plain and 11 bright segments.
        static GameObject MakeGearStat(string stat, Transform parent, int row)
        {
            // Rows are 22 apart, so row 5 sits at y -110.
            GameObject go = Scenes.Make(stat, parent, 0, -row * 22);
            for (int n = 1; n <= 11; n++)
            {
                // 11 segment pairs, 18 apart, from x 18 to 198. The bright segment sits 0.1 in
                // front of its plain twin at the same spot.
                Scenes.MakeSprite("fill" + n, go.transform, n * 18, 0);
                Scenes.MakeSprite("brightFill" + n, go.transform, n * 18, 0, -0.1f);
            }
            return go;
        }

        // A hidden overlay with its close button; the scripts move it to the screen centre.
        static GameObject BuildInfoOverlay(Transform parent, out Button closeButton)
        {
            // At z -5 the overlay draws in front of the panel's buttons at -1.
            GameObject overlay = Scenes.MakeSprite("info overlay", parent, 0, 0, -5);
            // The close button sits in the overlay's top-right, at (250, 160).
            closeButton = Scenes.MakeButton("close", overlay.transform, 250, 160, 70, 70, -0.1f);
            // The overlay is hidden only after its close button is created, so the button starts
            // hidden with it.
            overlay.SetActive(false);
            return overlay;
        }
        #endregion

        #region Currency bar
        /// <summary>
        /// The "CurrencyBar" held to the top of the screen, with its popups (screen dim, alert
        /// box, coin and cash stores) centred on the screen below it.
        /// </summary>
        static CurrencyBar BuildCurrencyBar(Transform parent, float cameraX)
        {
            // The screen's top edge is at y 360, so y 320 is 40 below it. That matches the offset
            // of -40 the AlignToScreen keeps.
            GameObject go = Scenes.Make("CurrencyBar", parent, cameraX, 320, -2);
            Transform t = go.transform;
            AlignToScreen align = go.AddComponent<AlignToScreen>();
            align.alignMode = AlignToScreen.AlignMode.TOP;
            align.pixelOffset = new Vector3(0, -40, 0);
            CurrencyBar bar = go.AddComponent<CurrencyBar>();

            // Energy, Cash and Chips sit 280 apart, at x -200, 80 and 360. The chips texts are
            // stored in the CoinButton fields.
            bar.EnergyButton = Scenes.MakeButton("energy", t, -200, 0, 220, 60);
            // Each shadow sits 2 right and 2 down from its text. The shadow is at -0.1 and the
            // text at -0.2, so the text draws over it.
            bar.energyTextShadow = Scenes.MakeText("text_shadow", bar.EnergyButton.transform, -28, -2, -0.1f);
            bar.energyText = Scenes.MakeText("text", bar.EnergyButton.transform, -30, 0, -0.2f);
            bar.energyTimeTextShadow = Scenes.MakeText("time_shadow", bar.EnergyButton.transform, 52, -2, -0.1f);
            bar.energyTimeText = Scenes.MakeText("time", bar.EnergyButton.transform, 50, 0, -0.2f);
            bar.CashButton = Scenes.MakeButton("cash", t, 80, 0, 220, 60);
            bar.cashTextShadow = Scenes.MakeText("text_shadow", bar.CashButton.transform, 2, -2, -0.1f);
            bar.cashText = Scenes.MakeText("text", bar.CashButton.transform, 0, 0, -0.2f);
            bar.CoinButton = Scenes.MakeButton("chips", t, 360, 0, 220, 60);
            bar.chipsTextShadow = Scenes.MakeText("text_shadow", bar.CoinButton.transform, 2, -2, -0.1f);
            bar.chipsText = Scenes.MakeText("text", bar.CoinButton.transform, 0, 0, -0.2f);

            // Local y -320 under a bar at y 320 puts the dim at world y 0, the screen's centre, 3
            // in front of the bar.
            bar.ScreenDim = Scenes.MakeSprite("screen dim", t, 0, -320, -3).AddComponent<ScreenBG>();
            // The dim takes the taps meant for the screen's buttons behind a popup.
            bar.ScreenDim.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1280, 720);
            // The alert box and stores are built at z -6, in front of the dim at -3.
            bar.AlertBoxObj = BuildAlertBox(t);
            bar.CoinStore = BuildStore<IAPCoinStore>("coin store", t);
            bar.CashStore = BuildStore<IAPCashStore>("cash store", t);
            return bar;
        }

        static AlertBox BuildAlertBox(Transform bar)
        {
            // Like the dim, the box is placed at y -320 under the bar, which is the screen's
            // centre.
            GameObject go = Scenes.MakeSprite("alert box", bar, 0, -320, -6);
            Transform t = go.transform;
            AlertBox box = go.AddComponent<AlertBox>();
            // The two headers share one spot, and the Refill and Continue buttons share another.
            box.RefillHeader = Scenes.MakeSprite("refill header", t, 0, 120, -0.1f);
            box.EnergyFullHeader = Scenes.MakeSprite("energy full header", t, 0, 120, -0.1f);
            box.MessageTxt = Scenes.MakeText("message", t, 0, 40, -0.1f);
            box.ItemPriceTxt = Scenes.MakeText("price", t, 0, 20, -0.1f);
            box.RefillBtn = Scenes.MakeButton("refill", t, 0, -57, 220, 80, -0.1f);
            box.ContinueBtn = Scenes.MakeButton("continue", t, 0, -57, 220, 80, -0.1f);
            box.CloseBtn = Scenes.MakeButton("close", t, 230, 130, 70, 70, -0.1f);
            return box;
        }

        /// <summary>
        /// One builder serves both store types through the four button fields they take from
        /// IAPStore.
        /// </summary>
        static T BuildStore<T>(string name, Transform bar) where T : IAPStore
        {
            // The store is centred like the alert box: y -320 under the bar and 6 in front of it.
            T store = Scenes.MakeSprite(name, bar, 0, -320, -6).AddComponent<T>();
            Transform t = store.transform;
            store.CloseBtn = Scenes.MakeButton("close", t, 300, 170, 70, 70, -0.1f);
            store.SmallPackBtn = Scenes.MakeButton("small", t, -220, -20, 200, 160, -0.1f);
            store.MediumPackBtn = Scenes.MakeButton("medium", t, 0, -20, 200, 160, -0.1f);
            store.LargePackBtn = Scenes.MakeButton("large", t, 220, -20, 200, 160, -0.1f);
            return store;
        }
        #endregion
    }
}
