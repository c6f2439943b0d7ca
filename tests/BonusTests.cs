/*
 * Drives the game scene through the player's text commands ("frames N", "call ...", "touch") and
 * checks what the pickups, the pickup spawner, the time scaler, the upgrade setups and the tower
 * menu leave behind. Each test opens its own Game, which gives it a fresh data folder, a debug
 * server and a seeded random state, and disposes it at the end. The static Level property and the
 * PickUp helper work on the level singleton of whichever scene is running. PickUp finds a pickup's
 * clone by name, moves it onto the runner and runs one frame. Every test that uses it first runs
 * 60 frames, so the clones already exist.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Beldera.Challenges;
using Beldera.Money;
using Bonusator;
using Levels;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BonusTests
    {
        /// <summary>
        /// Read through the singleton on every access rather than stored, so a test doesn't keep a
        /// level from an earlier Game.
        /// </summary>
        static Level Level { get { return Singleton<Level, DestroyOnLoad>.Instance; } }

        /// <summary>Puts the named kind's pickup on the runner, who takes it on the next frame.</summary>
        static AbstractBonusPoint PickUp(Game game, string kind)
        {
            // Single throws unless exactly one object has this name, so a missing or duplicated
            // clone fails the test here rather than at a later assertion.
            var point = Engine.AllGameObjects().Single(g => g.name == kind + "Point(Clone)").GetComponent<AbstractBonusPoint>();
            point.transform.position = Level.playerTr.position;
            // Activated only after the move, so the pickup first appears at the runner's position,
            // and the one frame run next lets the runner take it.
            point.gameObject.SetActive(true);
            game.Run("frames 1");
            return point;
        }

        [Fact]
        public void TimeScalerEasesGameTimeInRealTimeAndTerrainTimeAlone()
        {
            // Thirty frames let the scene start before the time scale is touched.
            using var game = new Game("game");
            game.Run("frames 30");
            float fixedStep = Time.fixedDeltaTime;
            var heard = new List<string>();
            LevelOperations.Instance.subscribe<TimeScaleStart>(e => heard.Add("start " + e.endTime));
            LevelOperations.Instance.subscribe<TimeScaleEnd>(() => heard.Add("end"));
            // The scale eases toward 0.5. Thirty frames in, it sits between 0.6 and 0.9, and 31
            // frames later it has landed exactly. The start event carries the 0.5 target, and the
            // end event follows once.
            game.Run("call TimeScaler.setTime 0.5 1 False", "frames 30");
            Assert.InRange(Time.timeScale, 0.6f, 0.9f);
            game.Run("frames 31");
            Assert.Equal(0.5f, Time.timeScale);
            // The fixed physics step follows the time scale, so at 0.5 it is half the step read
            // before the easing. It is compared to five decimal places to allow for float
            // rounding.
            Assert.Equal(fixedStep * 0.5f, Time.fixedDeltaTime, 5);
            Assert.Equal(new[] { "start 0.5", "end" }, heard);

            // Terrain speed is a separate scale: setting it to zero stops terrain time, while
            // Time.timeScale stays at the eased 0.5.
            TimeScaler.setTerrainSpeed(0);
            game.Run("frames 30");
            Assert.Equal(0f, TimeScaler.Instance.terrainTimeScale);
            Assert.Equal(0f, TimeScaler.terrainDeltaTime);
            Assert.Equal(0.5f, Time.timeScale);

            // Resetting eases both values back. Within 15 frames the scale is 1 again and the
            // fixed step is its value from the start.
            TimeScaler.resetToGameTime(0.2f);
            game.Run("frames 15");
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(fixedStep, Time.fixedDeltaTime, 5);
        }

        [Fact]
        public void SpawnerPutsASpawnablePickupAboveATallColumnOnTheFarHalf()
        {
            using var game = new Game("game");
            var spawner = Singleton<BonusSpawner, DestroyOnLoad>.Instance;
            // At 590 frames the spawner has not placed a pickup yet. The loop then advances one
            // frame at a time, up to 1200, and stops at the first spawn.
            game.Run("frames 590");
            Assert.False(spawner.spawned);
            for (int i = 0; i < 1200 && !spawner.spawned; i++) game.Run("frames 1");

            AbstractBonusPoint point = spawner.lastSpawnedBonus;
            Assert.True(point.gameObject.activeSelf);
            // The pickup's position is turned into an angle around the level's circle and then
            // into a terrain step index, so its height can be compared with that step's column.
            int step = CollisionResolver.getStep(CollisionResolver.getPositionAngle(point.transform.position));
            // The pickup floats half a unit above the column's top: for a column of height 7 it is
            // at y 7.5.
            Assert.Equal(Level.terrain.stayTerrain[step] + 0.5f, point.transform.position.y, 3);
            // The chosen column is among the tallest, within one of the terrain's maximum height.
            Assert.True(Level.terrain.stayTerrain[step] >= Level.terrain.maxHeight - 1);
            // The step distance from the runner, taken either way round, lies between a quarter
            // and a half of the circle. With 64 steps that is 16 to 32 steps away.
            Assert.InRange(Math.Abs(CollisionResolver.DeltaStep(Level.Mc.stepCorrected, step)), Level.circleSteps / 4, Level.circleSteps / 2);

            // With a challenge renewed, none of thirty random picks has a GetChallenge handler.
            ChallengeManager.instance.RenewChallenge();
            for (int i = 0; i < 30; i++) Assert.IsNotType<GetChallenge>(spawner.PickRandomBonus().info.handler);
            // With no challenge manager at all, the challenge pickup reports that it cannot be
            // spawned.
            ChallengeManager.instance = null;
            Assert.False(Engine.AllGameObjects().Single(g => g.name == "ChallengePoint(Clone)").GetComponent<AbstractBonusPoint>().CanBeSpawned());
        }

        [Fact]
        public void TimedPickupsRunTheirEffectAndEnd()
        {
            using var game = new Game("game");
            game.Run("frames 60");
            var mc = Level.Mc;
            var life = mc.GetComponent<LifeControl>();
            var shield = mc.GetComponent<ShieldField>();
            var flash = mc.GetComponent<FlashMode>();

            // The falling-pause pickup stops terrain generation, and the spawner's spawned flag is
            // clear afterwards.
            PickUp(game, "FallingPause");
            Assert.False(Level.terrain.generate);
            Assert.False(Singleton<BonusSpawner, DestroyOnLoad>.Instance.spawned);
            // Pause cubes bring the terrain's time scale to zero within 30 frames.
            PickUp(game, "PauseCubes");
            game.Run("frames 30");
            Assert.Equal(0f, TimeScaler.Instance.terrainTimeScale);
            // A second use during the pause holds it again and restores the speed from before it.
            PickUp(game, "PauseCubes");
            // 280 frames after the second pickup, generation is back on and terrain time runs at
            // 1.
            game.Run("frames 280");
            Assert.True(Level.terrain.generate);
            Assert.Equal(1f, TimeScaler.Instance.terrainTimeScale);

            // Time freeze stops terrain time only: the game's own scale stays at 1. The runner's
            // life control is off while it lasts, and 200 frames later both are back.
            PickUp(game, "TimeFreeze");
            game.Run("frames 30");
            Assert.Equal(0f, TimeScaler.Instance.terrainTimeScale);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(life.enabled);
            game.Run("frames 200");
            Assert.Equal(1f, TimeScaler.Instance.terrainTimeScale);
            Assert.True(life.enabled);

            // The speed before Flash is kept so the test can check that it comes back exactly once
            // the effect ends within 300 frames.
            float speed = mc.maxSpeed;
            PickUp(game, "Flash");
            Assert.True(flash.isActive);
            // While Flash is active, the maximum speed is raised to the boost speed.
            Assert.Equal(mc.maxBoostSpeed, mc.maxSpeed);
            game.Run("frames 300");
            Assert.False(flash.isActive);
            Assert.Equal(speed, mc.maxSpeed);

            PickUp(game, "Shield");
            Assert.True(shield.isShieldActive);
            // Hit in its warning, and a second one before its warning: neither delayed end reaches
            // the shield picked up after it (pieces don't hit meanwhile).
            life.enabled = false;
            // The first hit lands 150 frames into the first shield and the second 60 frames into
            // the second shield. The third shield is checked 260 frames after it is taken.
            game.Run("frames 150");
            shield.Hit();
            PickUp(game, "Shield");
            game.Run("frames 60");
            shield.Hit();
            PickUp(game, "Shield");
            game.Run("frames 260");
            life.enabled = true;
            Assert.True(shield.isShieldActive);
            // With a shield up, the first die only uses up the shield and the runner lives. The
            // second die, with no shield left, kills the runner.
            life.die();
            Assert.False(shield.isShieldActive);
            Assert.False(life.dead);
            life.die();
            Assert.True(life.dead);
            // Without particles (useParticles is off) Disable still runs through.
            shield.particles = null;
            shield.Disable();
            Assert.False(game.Logged("Exception"));
        }

        [Fact]
        public void InstantPickupsRaiseTheTerrainRenewTheChallengeOrDestroyAPiece()
        {
            using var game = new Game("game");
            game.Run("frames 60");
            // The Levels pickup raises the terrain's top floor from 0 to 1 at once, and the
            // Challenge pickup gives the player a challenge.
            PickUp(game, "Levels");
            Assert.Equal(1, Level.terrain.maxFloor);
            PickUp(game, "Challenge");
            Assert.Equal(ChallengeManager.ChallengeState.HaveChallenge, ChallengeManager.instance.State);

            // The piece is chosen before the pickup, among pieces that have finished initialising
            // and whose stay flag is off, so its collider can be touched afterwards.
            PartHandler piece = UnityEngine.Object.FindObjectsOfType<PartHandler>().First(h => h.initialized && !h.stay);
            PickUp(game, "DestroyPiece");
            game.Run("frames 20");
            // Within 20 frames, the destroy-piece pickup slows time almost to a stop while it
            // waits for a tap.
            Assert.InRange(Time.timeScale, 0f, 0.01f);
            // The collider's centre is projected to screen coordinates. Pressing there for two
            // frames and releasing removes the piece, and 30 frames later time runs at full speed.
            game.Run("touch " + Game.ScreenPoint(piece.GetComponent<MeshCollider>().bounds.center), "frames 2", "release");
            Assert.False(piece.gameObject.activeSelf);
            game.Run("frames 30");
            Assert.Equal(1f, Time.timeScale);

            var life = Level.Mc.GetComponent<LifeControl>();
            // The die pickup turns off the runner's point collisions at once, but the runner dies
            // only after a delay. By 15 frames it has died and time is slowed.
            PickUp(game, "Die");
            Assert.True(Level.Mc.GetComponent<PointCollisionController>().disablePoints);
            Assert.False(life.dead);
            game.Run("frames 15");
            Assert.True(life.dead);
            Assert.True(Time.timeScale < 1f);
            Assert.False(game.Logged("Exception"));
        }

        [Fact]
        public void UpgradesFollowTheProductLevelAndAnAffordableOneIsHintedAtTheEnd()
        {
            using var game = new Game("game");
            game.Run("frames 2");
            // Bonus id 101 is the shield setup. Its limit, its next increment and its next price
            // follow the stored count of store product 101.
            BonusSetup shield = Singleton<BonusManager, DestroyOnLoad>.Instance.getBonusById(101).bonus;
            // At level zero the values are limit 5, step 2 and price 100. After two upgrades the
            // product holds 2, the limit is 5 + 2 + 2 = 9 and the price is 400.
            Assert.Equal(new[] { 5, 2, 100 }, new[] { shield.GetLimit(), shield.GetNextDeltaIncrement(), shield.GetNextPrice() });
            shield.Upgrade();
            shield.Upgrade();
            Assert.Equal(2, Store.StoreManager.Instance.getProduct(101).storedCount);
            Assert.Equal(new[] { 9, 2, 400 }, new[] { shield.GetLimit(), shield.GetNextDeltaIncrement(), shield.GetNextPrice() });
            // Five more calls end with the setup no longer increasable and the limit at 15,
            // whatever part of the calls went unused.
            for (int i = 0; i < 5; i++) shield.Upgrade();
            Assert.False(shield.Increasable());
            Assert.Equal(15, shield.GetLimit());
            // No product for the id: level zero; no upgrade levels (maxIterations 0): full.
            var none = ScriptableObject.CreateInstance<BonusSetup>();
            none.storeId = 999;
            none.maxIterations = 4;
            Assert.Equal(0f, none.GetProgress());
            Assert.Equal(1f, Singleton<BonusManager, DestroyOnLoad>.Instance.getBonusById(106).bonus.GetProgress());

            // Before the 100 coins are added, ending the game posts no message. Afterwards the
            // next end posts exactly one BONUS_UPDATE message, and the end screen shows that
            // variant.
            LevelOperations.Instance.call(EndGame.Default);
            Assert.Empty(LevelLoader.Instance.messages);
            MoneyManager.addCoins(100, true);
            LevelOperations.Instance.call(EndGame.Default);
            Assert.Equal("BONUS_UPDATE", LevelLoader.Instance.messages.Single().key);
            Assert.Equal("BONUS_UPDATE", EndGameController.instance.variant);
        }

        [Fact]
        public void TowerMenuShowsTheSavedTowerAndSnapsBackFromALockedOne()
        {
            using var game = new Game("menu");
            // The menu shows the saved tower at once, and the strip's next slot is hidden.
            game.Run("frames 1", "call TowerSelect.ShowSelectedTowerImmediatelly");
            var name = GameObject.Find("TowerName").GetComponent<TMPro.TMP_Text>();
            Transform strip = GameObject.Find("Towers").transform;
            Assert.Equal("Tety", name.text);
            Assert.False(GameObject.Find("Towers").transform.Find("next").gameObject.activeSelf);

            // Scrolling to screen 1 shows the locked next tower. After 30 frames its name is
            // shown, the strip sits at x -10, and the first bonus button sits on the next tower's
            // first bonus place.
            game.Run("call TowerScroller.setScreen 1", "frames 30");
            Assert.Equal("Next tower", name.text);
            Assert.Equal(-10f, strip.localPosition.x, 3);
            Assert.Equal(strip.Find("next/BonusPlace1").position, GameObject.Find("BonusButton1").transform.position);

            // Confirming on a locked tower does not select it. Within one frame, the name, the
            // strip and the scroll position all return to the saved tower.
            game.Run("call TowerSelect.ConfirmSelection", "frames 1");
            Assert.Equal("Tety", name.text);
            Assert.Equal(0f, strip.localPosition.x, 3);
            Assert.Equal(0f, GameObject.Find("TowerScroller").GetComponent<UnityEngine.UI.ScrollRect>().normalizedPosition.x);
        }

        [Fact]
        public void RandomPickupRunsAnotherKind()
        {
            using var game = new Game("game");
            game.Run("frames 60");
            var mc = Level.Mc;
            // The random pickup hands over to another kind. Twenty frames later, at least one of
            // the effects the other tests check is visible, whichever kind was chosen.
            PickUp(game, "Random");
            game.Run("frames 20");
            Assert.True(!Level.terrain.generate || TimeScaler.Instance.terrainTimeScale < 1 || Time.timeScale < 1
                || mc.GetComponent<FlashMode>().isActive || mc.GetComponent<ShieldField>().isShieldActive
                || Level.terrain.maxFloor > 0 || ChallengeManager.instance.State == ChallengeManager.ChallengeState.HaveChallenge);
        }
    }
}
