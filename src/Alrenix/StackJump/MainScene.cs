/*
 * The game's scene, built in code the way the scene file would set it up: the data assets from Data/,
 * the prefabs (blank placeholder art), every scene object with its inspector values, handed to the
 * engine's scene load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Alrenix.Framework.Inventory.Price;
using Alrenix.Framework.Menu;
using Alrenix.Framework.Progress;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using Alrenix.Module.Character;
using Alrenix.Module.Revive;
using Alrenix.StackJump.Ads;
using Alrenix.StackJump.FX;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.Level;
using Alrenix.StackJump.Themes;
using Alrenix.StackJump.UI;
using Dalmevan.Sauce;
using Dalmevan.Sauce.Internal.Ads;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Alrenix.StackJump
{
    public static partial class MainScene
    {
        /// <summary>
        /// Only instance fields declared on the exact type, public or not, are matched. Set and
        /// FillUnsetFields walk BaseType themselves to reach inherited fields.
        /// </summary>
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Passing this type to Child gives the new object a RectTransform, which UI objects under
        /// the canvas need.
        /// </summary>
        static readonly Type Rect = typeof(RectTransform);

        /// <summary>
        /// Build is not called here; it is handed to the engine's scene load as the callback that
        /// fills the scene.
        /// </summary>
        public static void Load()
        {
            Engine.LoadScene(Build);
        }

        /// <summary>
        /// The order matters. Data and prefabs come before the managers that hold them. The core
        /// objects come before the area builders that find them by type or name. FillUnsetFields
        /// runs last so it sees every component.
        /// </summary>
        static void Build()
        {
            // The SDK object first: its Awake starts the SDK.
            Add<DalmevanSauceBehaviour>("DalmevanSauce").AdUnits = new AdUnits("BANNER_AD_UNIT_ID", "INTERSTITIAL_AD_UNIT_ID", "REWARDED_VIDEO_AD_UNIT_ID");
            Add<EventSystem>("EventSystem");

            // Data assets and prefabs.
            StatsData stats = DataAssets.Load<StatsData>("StatsData");
            DataAssets.Load<PriceManager>("Prices");
            // A single material is shared by every theme and by all of their blocks.
            Material platformMaterial = new Material(Shader.Find("Standard")) { name = "Platform" };
            List<Theme> themes = LoadAll<Theme>("Theme");
            foreach (Theme theme in themes)
            {
                theme.platformMaterial = platformMaterial;
                // A theme named X gets the block prefabs XBlock1 and XBlock2 and the scenery
                // prefab XScenery.
                theme.stackObjects = new[] { Block(theme.name + "Block1", platformMaterial), Block(theme.name + "Block2", platformMaterial) };
                theme.environmentObjects = new[] { Engine.CreatePrefab(theme.name + "Scenery") };
            }

            GameObject coin = Engine.CreatePrefab("Coin");
            // The collider is a trigger, so the player passes through a coin and is reported
            // rather than stopped.
            coin.AddComponent<BoxCollider>().isTrigger = true;
            Child(coin.transform, "CoinModel", typeof(MeshRenderer));
            coin.AddComponent<CurrencyObject>().ps = Child(coin.transform, "CoinSparkle", typeof(ParticleSystem)).GetComponent<ParticleSystem>();

            GameObject perfectFx = Engine.CreatePrefab("PerfectJumpFX");
            // Index 0 is the particle system for the first tier and index 1 for the second.
            perfectFx.AddComponent<PerfectJumpParticles>().particles = new[] { Particles(perfectFx, "Tier1Particles"), Particles(perfectFx, "Tier2Particles") };
            GameObject bonusText = Engine.CreatePrefab("PerfectJumpBonusText");
            bonusText.AddComponent<TextMesh>();
            // The text rises 1 unit relative to where it spawns over 1 s. Unlike Tween's default,
            // it plays on its own.
            Tween(bonusText, "", DOTweenAnimationType.Move, Vector3.up, 1f).autoPlay = true;
            GameObject fever = Engine.CreatePrefab("FeverMode");
            Particles(fever, "FeverParticles");
            // Two perfect jumps in a row give 1 and three give 2, and both tiers use the same
            // effect prefab. This one list object is shared by every character's model.
            var tiers = new List<Player.PerfectJumpSequence>
            {
                new Player.PerfectJumpSequence { JumpCount = 2, Score = 1, newAnimation = perfectFx },
                new Player.PerfectJumpSequence { JumpCount = 3, Score = 2, newAnimation = perfectFx }
            };

            CharacterSettings characters = DataAssets.Load<CharacterSettings>("CharacterSettings");
            characters.StatsData = stats;
            characters.Characters = LoadAll<CharacterItem>("Character");
            // The first character loaded, from Character1, is the default, so at least one
            // character file is required.
            characters.DefaultCharacters = new[] { characters.Characters[0] };
            foreach (CharacterItem character in characters.Characters)
            {
                character.CharacterSettings = characters;
                character.StatSettings = stats;
                character.Model = Model(character.Name, tiers, bonusText, fever);
            }
            for (int i = 0; i < characters.Categories.Length; i++)
                characters.Categories[i].Characters = characters.Characters.FindAll(c => c.CategoryInt == i);

            // Managers.
            Set(Add<StatManager>("StatManager"), "statsData", stats);
            Add<ProgressManager>("ProgressManager");
            Add<CharacterManager>("CharacterManager").CharacterSettings = characters;
            Add<MenuScreenManager>("MenuScreenManager");

            GameManager game = Add<GameManager>("GameManager");
            game.stopOnCollision = true;
            game.currencyObject = coin;
            game.currencyRangeMin = 3;
            // The minimum is 3 and the maximum is 5.
            game.currencyRangeMax = 5;
            game.endlessLevelNumber = 10;
            // ChunksManager shares the GameManager's object, while the blocks' container "Tower"
            // is a separate root object.
            ChunksManager chunks = game.gameObject.AddComponent<ChunksManager>();
            chunks.chunksContainer = new GameObject("Tower").transform;
            chunks.lowSpeed = 150f;
            chunks.highSpeed = 220f;
            chunks.lowInterval = 1.2f;
            chunks.highInterval = 1.6f;
            chunks.lowClusterSize = 1;
            chunks.highClusterSize = 3;
            chunks.timescaleIncrease = 0.01f;
            // The flash rises from 0 to 1 by time 0.3 and falls back to 0 at time 1.
            chunks.blockFlashCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.3f, 1), new Keyframe(1, 0));

            CharacterItem selected = ES2.Exists("SelectedCharacter") ? characters.GetCharacterFromID(ES2.Load<int>("SelectedCharacter")) : null;
            // The default character is used when no saved id exists or when the lookup returns
            // null. The model spawns at z -8.7, turned 180°, which is where a block turned 180°
            // puts its box, 8.7 out.
            game.playerGO = UnityEngine.Object.Instantiate((selected ?? characters.DefaultCharacters[0]).Model, new Vector3(0, 0, -8.7f), Quaternion.Euler(0, 180, 0));

            GameObject camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            camera.transform.position = new Vector3(0, 6, -21.5f);
            camera.transform.rotation = Quaternion.Euler(15, 0, 0);
            CameraFollow follow = camera.AddComponent<CameraFollow>();
            // Both fields hold the same curve object, an ease from 0 to 1 with flat ends, so
            // editing one changes the other.
            follow.cameraMoveUpCurve = follow.finalMoveOutCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 0, 0));
            follow.cameraMoveUpTime = 0.5f;
            follow.finalMoveOutTime = 1.5f;
            follow.rotationDamping = 2f;
            // "toGameplay" moves the camera relative to its position by (0, -1, -1) over 0.6 s
            // when played.
            Tween(camera, "toGameplay", DOTweenAnimationType.Move, new Vector3(0, -1, -1), 0.6f);

            Transform environment = new GameObject("Environment").transform;
            GameObject ground = Child(environment, "Ground");
            ground.transform.localPosition = new Vector3(0, -0.5f, 0);
            // The box is centred on the Ground object, which sits at y -0.5, so its 1-unit height
            // puts the top face at y 0.
            Box(ground, Vector3.zero, new Vector3(40, 1, 40));
            Transform scenery = Child(environment, "EnvironmentContainer").transform;

            // The interface.
            Transform canvas = Child(null, "Canvas", Rect).transform;
            Text score = chunks.scoreCounter = Label(canvas, "Score", "0");
            Text scoreIndicator = Label(canvas, "ScoreIndicator", "");
            foreach (Text text in new[] { score, scoreIndicator })
            {
                text.gameObject.AddComponent<Shadow>();
                text.gameObject.AddComponent<Outline>();
            }
            // The score indicator text is built hidden.
            scoreIndicator.gameObject.SetActive(false);

            PerfectJumpCounterUI perfect = Child(canvas, "PerfectJumpCounter", Rect).AddComponent<PerfectJumpCounterUI>();
            perfect.content = Child(perfect.transform, "PerfectJumpStreak", Rect);
            perfect.counterText = Label(perfect.content.transform, "PerfectJumpStreakText", "");
            perfect.content.SetActive(false);

            LevelingManager leveling = Child(canvas, "Leveling", Rect).AddComponent<LevelingManager>();
            GameObject panel = leveling.progressBarParent = Child(leveling.transform, "LevelingPanel", Rect);
            leveling.currentLevelText = Label(panel.transform, "CurrentLevel", "");
            leveling.nextLevelText = Label(panel.transform, "NextLevel", "");
            leveling.levelSlider = Child(panel.transform, "LevelSlider", Rect, typeof(Slider)).GetComponent<Slider>();
            leveling.levelSlider.fillRect = (RectTransform)Child(leveling.levelSlider.transform, "Fill", Rect).transform;
            // The score text is the only object the leveling panel moves.
            leveling.objectsToMove = new[] { score.gameObject.AddComponent<ScoreIndicatorOffset>() };
            leveling.panelAnimation = Tween(panel, "LevelingPanel", DOTweenAnimationType.Move, new Vector3(0, -50, 0), 0.3f);
            // The level-up circle's scale changes by 0.5 on each axis, relative to its own scale,
            // over 0.5 s.
            leveling.levelupCircleAnimation = Tween(Child(panel.transform, "LevelUpCircle", Rect), "LevelUp", DOTweenAnimationType.Scale, Vector3.one * 0.5f, 0.5f);

            MainMenu menu = Child(canvas, "MainMenu", Rect).AddComponent<MainMenu>();
            menu.menuScreen = Child(menu.transform, "MainMenuScreen", Rect);
            // The Play button gets no listener here.
            menu.playButton = MakeButton(menu.menuScreen.transform, "Play", "Play", null);

            ReviveScreen revive = Child(canvas, "ReviveScreen", Rect, typeof(CanvasGroup)).AddComponent<ReviveScreen>();
            revive.menuScreen = Child(revive.transform, "ReviveMenu", Rect);
            revive.StatusText = Label(revive.menuScreen.transform, "ReviveStatus", "");
            // VideoButton is private, so the video button's object is written through Set.
            Set(revive, "VideoButton", MakeButton(revive.menuScreen.transform, "Video", "Revive", revive.OnClickVideoButton).gameObject);
            MakeButton(revive.menuScreen.transform, "NoThanks", "No thanks", revive.OnClickRefuseRevive);
            revive.countdownAnimation = Child(revive.menuScreen.transform, "Countdown", Rect);
            revive.countdownAnimation.SetActive(false);
            revive.menuScreen.SetActive(false);
            ReviveManager reviveManager = Add<ReviveManager>("ReviveManager");
            reviveManager.reviveUIInstance = revive.gameObject;
            Set(reviveManager, "reviveData", DataAssets.Load<ReviveData>("Revive"));

            LoadingIndicatorController loading = Child(canvas, "LoadingIndicator", Rect).AddComponent<LoadingIndicatorController>();
            loading.indicator = Child(loading.transform, "Spinner", Rect);
            loading.indicator.SetActive(false);

            // The character menu before the theme builder: its Start names the selected character.
            CharacterThemeMenu characterMenu = Child(canvas, "CharacterMenu", Rect).AddComponent<CharacterThemeMenu>();
            characterMenu.holder = Child(characterMenu.transform, "CharacterMenuHolder", Rect).transform;
            characterMenu.holder.gameObject.SetActive(false);
            // The first theme loaded, from Theme1, is the default.
            Add<ThemeManager>("ThemeManager").DefaultThemes = new[] { themes[0] };
            ThemeBuilder builder = Add<ThemeBuilder>("ThemeBuilder");
            builder.themes = themes.ToArray();
            builder.mainCamera = camera.GetComponent<Camera>();
            builder.scoreCounter = score;
            builder.scoreIndicator = scoreIndicator;
            builder.environmentContainer = scenery;
            // The play button's image is the only graphic the theme recolours.
            builder.uiColor = new Graphic[] { menu.playButton.GetComponent<Image>() };

            Add<VibrationManager>("VibrationManager");
            Add<SplitTestManager>("SplitTestManager");
            Add<Ad>("Ad");
            Add<CharacterUnlockStarter>("CharacterUnlockStarter");
            Add<EndGameEvent>("EndGameEvent");

            // The areas' parts of the scene (MainScene.<Area>.cs), one call each.
            BuildLevels();
            BuildCharacters();
            BuildChallenges();
            BuildMenus();

            // This must stay last so that it covers the components added by the area builders too.
            FillUnsetFields();
        }

        static GameObject Model(string name, List<Player.PerfectJumpSequence> tiers, GameObject bonusText, GameObject fever)
        {
            GameObject model = Engine.CreatePrefab(name);
            Rigidbody body = model.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false; // the jump moves the player; Death turns gravity on, a revive off again
            // The collider is centred 0.5 up from the model's origin.
            model.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            model.AddComponent<Animator>();
            Child(model.transform, "Body", typeof(SkinnedMeshRenderer));
            Player player = model.AddComponent<Player>();
            player.eyes = new[] { Child(model.transform, "EyeLeft"), Child(model.transform, "EyeRight") };
            // The eyes mirror each other at x -0.2 and 0.2, 0.7 up and 0.5 in front.
            player.eyes[0].transform.localPosition = new Vector3(-0.2f, 0.7f, -0.5f);
            player.eyes[1].transform.localPosition = new Vector3(0.2f, 0.7f, -0.5f);
            player.eyeAnimationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 0, 0));
            // The jump value rises from 0 to a peak of 1 at half time and returns to 0 at time 1.
            // The steep tangents, 4 and -4, make the start and end fast.
            player.jumpAnimationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 4), new Keyframe(0.5f, 1, 0, 0), new Keyframe(1, 0, -4, 0));
            player.jumpTransitionTime = 0.6f;
            player.PerfectJumpSequences = tiers;
            player.PerfectJumpBonusText = bonusText;
            player.FeverModeEffect = fever;
            return model;
        }

        // A tower block: its pivot on the tower axis, the block itself 8.7 out, under the player when turned 180°.
        static GameObject Block(string name, Material material)
        {
            GameObject block = Engine.CreatePrefab(name);
            block.AddComponent<Platform>();
            // The block's box is 3 × 1 × 3 centred at (0, 0.5, 8.7), so it spans z 7.2 to 10.2 and
            // y 0 to 1 in the block's own space.
            Box(block, new Vector3(0, 0.5f, 8.7f), new Vector3(3, 1, 3)).sharedMaterial = material;
            return block;
        }

        static MeshRenderer Box(GameObject go, Vector3 center, Vector3 size)
        {
            // The collider and the renderer's bounds take the same centre and size, so what is
            // drawn and what is hit match.
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            renderer.localBounds = new Bounds(center, size);
            return renderer;
        }

        static ParticleSystem Particles(GameObject parent, string name)
        {
            // The particle system lives on a new child named after it.
            return Child(parent.transform, name, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        }

        static DOTweenAnimation Tween(GameObject go, string id, DOTweenAnimationType type, Vector3 by, float duration)
        {
            // The tween is relative and does not play automatically; callers change isRelative or
            // autoPlay on the returned tween when they need otherwise.
            DOTweenAnimation tween = go.AddComponent<DOTweenAnimation>();
            tween.id = id;
            tween.animationType = type;
            tween.endValueV3 = by;
            tween.isRelative = true;
            tween.duration = duration;
            tween.autoPlay = false;
            return tween;
        }

        static Text Label(Transform parent, string name, string text)
        {
            Text label = Child(parent, name, Rect, typeof(Text)).GetComponent<Text>();
            label.text = text;
            return label;
        }

        static Button MakeButton(Transform parent, string name, string label, UnityAction onClick)
        {
            Button button = Child(parent, name, Rect, typeof(Image), typeof(Button)).GetComponent<Button>();
            // The caption is a child named name + "Label". A null callback leaves the button with
            // no listener.
            Label(button.transform, name + "Label", label);
            if (onClick != null)
                button.onClick.AddListener(onClick);
            return button;
        }

        static GameObject Child(Transform parent, string name, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            // Without a parent the object stays at the root. Passing false to SetParent keeps the
            // child's local position, rotation and scale.
            if (parent)
                go.transform.SetParent(parent, false);
            return go;
        }

        static T Add<T>(string name) where T : Component
        {
            // Each call makes a new root object holding only the requested component.
            return new GameObject(name).AddComponent<T>();
        }

        static List<T> LoadAll<T>(string prefix) where T : ScriptableObject
        {
            List<T> assets = new List<T>();
            // Numbering starts at 1 and stops at the first file missing from Data/. For example,
            // Theme1, Theme2 and Theme4 load two assets, and no Theme1 gives an empty list.
            for (int i = 1; File.Exists(Path.Combine(AppContext.BaseDirectory, "Data", prefix + i + ".json")); i++)
                assets.Add(DataAssets.Load<T>(prefix + i));
            return assets;
        }

        // A private serialized field, set as the inspector sets it.
        static void Set(object target, string field, object value)
        {
            // The search walks from the runtime type up through its bases, sets the first field
            // with that name and stops. If no type has the field, it throws.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(field, Fields) is FieldInfo f) { f.SetValue(target, value); return; }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        // As Unity's serializer leaves the game's components in a scene or prefab: a serialized array, list or
        // plain serializable object that the inspector left unset exists, empty.
        static void FillUnsetFields()
        {
            // FindObjectsOfTypeAll also returns inactive objects, so hidden menus and prefabs are
            // filled as well.
            foreach (UnityEngine.Object o in Resources.FindObjectsOfTypeAll(typeof(MonoBehaviour)))
                for (Type t = o.GetType(); t.Assembly == typeof(MainScene).Assembly; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Fields))
                    {
                        Type ft = f.FieldType;
                        // A field is skipped if it is marked NonSerialized or readonly, is private
                        // without SerializeField, or already holds a value.
                        if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(o) != null)
                            continue;
                        if (ft.IsArray)
                            f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                        else if (ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && ft.Assembly != typeof(object).Assembly && !typeof(UnityEngine.Object).IsAssignableFrom(ft)
                                 && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                            f.SetValue(o, Activator.CreateInstance(ft));
                    }
        }
    }
}
