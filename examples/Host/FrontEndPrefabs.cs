using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Spine;
using GALBEVIA;
using GALBEVIA.FrontEnd;

namespace Host
{
    /// <summary>
    /// Placeholder prefabs for the Resources paths the front-end scripts load: the Bull Select
    /// arena tiles, an idle bull per bull of the event data and an art piece per gear item.
    /// </summary>
    static class FrontEndPrefabs
    {
        /// <summary>
        /// Width of one Bull Select ground tile: one bull per screen.
        /// </summary>
        const float GROUND_TILE_WIDTH = 1280;

        static readonly string[] GEAR_DIRS = new string[] { "Hats", "Boots", "Gloves", "Outfits", "Chaps" };

        public static void Register()
        {
            // A ground tile per bull: its sprite gives the tile width, the bull stands in the
            // holder, the spotlight goes off for locked bulls.
            GameObject ground = EngineHost.CreatePrefab("Bull Select Env/Arena Ground");
            Scenes.SetSpriteSize(Scenes.MakeSprite("Ground Tile", ground.transform, 0, -250), GROUND_TILE_WIDTH, 200);
            Scenes.Make("Bull Holder", ground.transform, 0, -120, -1);
            Scenes.MakeSprite("Lighting", ground.transform, 0, -100, -0.5f);

            // A quad as wide as one tile, stretched over all tiles.
            GameObject backgroundTile = EngineHost.CreatePrefab("Bull Select Env/Arena BG Tile");
            backgroundTile.transform.localScale = new Vector3(GROUND_TILE_WIDTH, 720, 1);
            backgroundTile.AddComponent<MeshRenderer>();

            TextAsset eventData = Resources.Load<TextAsset>("eventData");
            foreach (KeyValuePair<string, JSONNode> bull in JSON.Parse(eventData.text)["bulls"].AsObject)
            {
                RegisterIdleBull(bull.Key);
            }

            for (int c = 0; c < GEAR_DIRS.Length; c++)
            {
                GearDB.Category category = (GearDB.Category)c;
                for (int i = 0; i < GearDB.GetGearCount(category); i++)
                {
                    string id = GearDB.GetGearInfoByIndex(category, i).id;
                    EngineHost.CreatePrefab("Pro Shop/" + GEAR_DIRS[c] + "/" + id).AddComponent<SpriteRenderer>();
                }
            }
        }

        /// <summary>
        /// "Idle Bulls/&lt;id&gt;": a Spine bull whose data asset is named "&lt;id&gt; Data", as the
        /// animation controller derives the bull's name from it, with an "idle" animation.
        /// </summary>
        static void RegisterIdleBull(string bullID)
        {
            SkeletonData data = new SkeletonData();
            data.Animations.Add(new Spine.Animation("idle", new List<Timeline>(), 2f));
            SkeletonDataAsset asset = new SkeletonDataAsset();
            asset.name = bullID + " Data";
            asset.skeletonData = data;

            GameObject bull = EngineHost.CreatePrefab("Idle Bulls/" + bullID);
            SkeletonAnimation animation = bull.AddComponent<SkeletonAnimation>();
            animation.skeletonDataAsset = asset;
            animation.animationName = "idle";
            animation.loop = true;
            bull.AddComponent<BullIdleAI>();
        }
    }
}
