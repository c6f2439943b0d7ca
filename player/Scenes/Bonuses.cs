/*
 * Builds the game scene's bonuses on top of objects made by an earlier part. It looks up the Level
 * and hangs camera, shield and flash components on its camera and runner, then adds the GUI and
 * service objects. It then walks Kinds in order, making one handler child under a "Bonuses" root
 * and one inactive pickup template per entry, and packs them into a Bonus array whose index i
 * matches Kinds[i]. That array goes to a BonusManager on the same root, and the spawner is added
 * last.
 */
using System;
using Beldera.Challenges;
using Bonusator;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace GamePlayer
{
    /// <summary>
    /// The game's bonuses: the catalogue (a handler, its upgrade setup from Resources/Bonuses and a
    /// pickup prefab for each kind), the spawner, the countdown and bonus counts of the GUI, the
    /// challenge and end-game services, and the runner's shield and flash.
    /// </summary>
    public class BonusesScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "game" }; } }

        /// <summary>After the ring and the runner, whose objects it adds to.</summary>
        public override int Order { get { return 10; } }

        /// <summary>
        /// Each entry gives the catalogue name, the handler component type and the
        /// Resources/Bonuses asset name. A null asset name (PauseCubes, Die, Challenge, Random)
        /// leaves the Bonus without a setup instead of loading one.
        /// </summary>
        public static readonly (string name, Type handler, string setup)[] Kinds =
        {
            ("DestroyPiece", typeof(DestroyPieceHandler), "DestroyPiece"),
            ("FallingPause", typeof(FallingPauseHandler), "FallingPause"),
            ("TimeFreeze", typeof(TimeFreezeHandler), "TimeFreeze"),
            ("PauseCubes", typeof(PauseCubes), null),
            ("Flash", typeof(ActivateFlash), "Flash"),
            ("Shield", typeof(ActivateShield), "Shield"),
            ("Die", typeof(DieBonus), null),
            ("Challenge", typeof(GetChallenge), null),
            ("Levels", typeof(LevelsAdd), "Levels"),
            ("Random", typeof(RandomBonus), null),
        };

        public override void Build()
        {
            // Needs a Level already in the scene; if no earlier part built one, level is null and
            // the next line throws.
            Level level = UnityEngine.Object.FindObjectOfType<Level>();
            level.cam.gameObject.AddComponent<CircleCamera>();

            var countdown = new GameObject("GuiCountdown").AddComponent<GuiCountdown>();
            countdown.text = countdown.gameObject.AddComponent<TMP_Text>();
            var connector = new GameObject("BonusButtonConnector").AddComponent<BonusButtonConnector>();
            // These are empty arrays rather than null, so the connector starts with no bonus ids
            // and no count labels.
            connector.bonusIds = new int[0];
            connector.counts = new TMP_Text[0];
            new GameObject("ChallengeManager").AddComponent<ChallengeManager>();
            new GameObject("EndGameController").AddComponent<EndGameController>();

            var shield = level.player.AddComponent<ShieldField>();
            shield.halos = new Behaviour[0];
            shield.particles = Child(level.player, "ShieldParticles").AddComponent<ParticleSystem>();
            shield.obj = Child(level.player, "ShieldSphere");
            var flash = level.player.AddComponent<FlashMode>();
            flash.trails = new TrailRenderer[] { Child(level.player, "FlashTrail").AddComponent<TrailRenderer>() };
            flash.objects = new GameObject[0];
            flash.mixer = new AudioMixer { name = "Music" };
            flash.mixerParameterName = "pitch";

            var catalogue = new GameObject("Bonuses");
            var bonuses = new Bonus[Kinds.Length];
            for (int i = 0; i < Kinds.Length; i++)
            {
                // AddComponent(Type) returns a Component, so the cast throws InvalidCastException
                // if a Kinds handler type does not derive from BonusHandler.
                var handler = (BonusHandler)Child(catalogue, Kinds[i].name).AddComponent(Kinds[i].handler);
                handler.graphicsToShow = new UnityEngine.UI.Graphic[0];
                var prefab = new GameObject(Kinds[i].name + "Point");
                // The template is deactivated before its components are added, so its BonusPoint
                // and Animator do not wake as a live pickup.
                prefab.SetActive(false);
                var point = prefab.AddComponent<BonusPoint>();
                point.animator = prefab.AddComponent<Animator>();
                bonuses[i] = new Bonus
                {
                    name = Kinds[i].name,
                    handler = handler,
                    inGameSpawnObject = point,
                    bonus = Kinds[i].setup == null ? null : Resources.Load<BonusSetup>("Bonuses/" + Kinds[i].setup),
                };
            }
            // This has to run after the loop, because the DestroyPiece handler only exists once
            // its child is made. The shift sets a single bit, so layer index n gives mask 2^n; for
            // example, 9 gives 512.
            catalogue.GetComponentInChildren<DestroyPieceHandler>().mask = 1 << TerrainScene.FallingLayer;
            catalogue.AddComponent<BonusManager>().bonuses = bonuses;
            // Added last, once the catalogue holds its manager; the spawner's first wait starts at
            // 10.
            new GameObject("BonusSpawner").AddComponent<BonusSpawner>().timeToNextSpawn = 10;
        }

        /// <summary>
        /// Makes an active, named child. SetParent keeps world position here, so the new object
        /// stays at the world origin rather than moving to the parent's position.
        /// </summary>
        static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }
    }
    /// <summary>
    /// The menu's tower choice: a strip of towers (the first one open, the next one locked), each
    /// with the places of the bonus buttons, scrolled by a snapping ScrollRect that reports the
    /// tower it stops on.
    /// </summary>
    public class TowerMenuScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "menu" }; } }

        public override void Build()
        {
            var strip = new GameObject("Towers");
            // Only the first tower sets selectable; the second leaves it unset.
            var towers = new[] { new Tower { name = "Tety", sceneName = "tety", selectable = true }, new Tower { name = "Next tower", sceneName = "next" } };
            for (int i = 0; i < towers.Length; i++)
            {
                towers[i].root = new GameObject(towers[i].sceneName);
                towers[i].root.transform.SetParent(strip.transform);
                // Roots sit 10 units apart on x: tower 0 at 0 and tower 1 at 10.
                towers[i].root.transform.localPosition = new Vector3(10 * i, 0, 0);
                towers[i].bonusPoisitions = new Transform[2];
                for (int b = 0; b < 2; b++)
                {
                    towers[i].bonusPoisitions[b] = new GameObject("BonusPlace" + b).transform;
                    towers[i].bonusPoisitions[b].SetParent(towers[i].root.transform);
                    // Each tower gets two bonus places, at local heights 2 and 4 (2 + 2·b for b =
                    // 0, 1).
                    towers[i].bonusPoisitions[b].localPosition = new Vector3(0, 2 + 2 * b, 0);
                }
            }

            var scroller = new GameObject("TowerScroller");
            var snap = scroller.AddComponent<ScrollRectSnapHelper>();
            snap.ScrollRect = scroller.AddComponent<ScrollRect>();
            snap.screens = towers.Length;

            var select = new GameObject("TowerSelect").AddComponent<TowerSelect>();
            select.towers = towers;
            select.snapScroller = snap;
            // The −10 on x is the negative of the roots' 10-unit spacing.
            select.scrollMultiplier = new Vector3(-10, 0, 0);
            select.scrolledObject = strip.transform;
            select.bonusesGui = new GameObject("BonusesGui");
            select.towerName = new GameObject("TowerName").AddComponent<TMP_Text>();
            select.bonuses = new[] { new GameObject("BonusButton0").AddComponent<UIBonusButton>(), new GameObject("BonusButton1").AddComponent<UIBonusButton>() };
            // Wired last, after TowerSelect has its towers and parts, so a screen change reaches a
            // fully set-up TowerSelect.
            snap.onScreenChanged.AddListener(select.TowerChanged);
        }
    }
}
