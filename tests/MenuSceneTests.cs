/*
 * Drives the menu scene through Game, which takes text commands ("frames N", "call Type.method
 * args", "scene name") in Run and is disposed when each test ends. Assertions then read scene
 * objects, the log, PersistData and MoneyManager. The tests cover the trick preview's rising cubes
 * and its animator, a preview asked for from other views, the guide's persisted step, the
 * first-level money top-up across two runs on one data path, and which clothes are worn and drawn.
 */
using System.Linq;
using Beldera.Challenges;
using Beldera.Guide;
using Beldera.Money;
using Beldera.Persist;
using Beldera.Tetrun;
using Beldera.Wearable2;
using SkillVisualiser;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MenuSceneTests
    {
        /// <summary>
        /// Collects every transform under the preview whose name starts with PreviewCube, inactive
        /// ones included (the true argument), so cubes that are hidden later are still found and
        /// can be checked with activeSelf.
        /// </summary>
        static Transform[] Cubes(TrickPreview preview)
        {
            return preview.GetComponentsInChildren<Transform>(true).Where(t => t.name.StartsWith("PreviewCube")).ToArray();
        }

        [Fact]
        public void TrickPreviewRaisesCubesPlaysTheTrickEndsAndHidesFastForAnotherTrick()
        {
            using var game = new Game("menu");
            var preview = Object.FindObjectOfType<TrickPreview>();
            var animator = preview.characterAnimator;
            // The first frame lets the scene start before the preview is asked for, and the frame
            // after the call gives the starting heights that later frames are compared against.
            game.Run("frames 1", "call TrickPreview.debugShowPreview", "frames 1");
            var lowered = Cubes(preview).ToDictionary(c => c, c => c.localPosition.y);
            game.Run("frames 20");
            // Twenty frames in, exactly three cubes stand higher than their recorded heights, so
            // the terrain rises over several frames rather than appearing at once.
            Assert.Equal(3, lowered.Count(c => c.Key.localPosition.y > c.Value));
            game.Run("frames 60");
            var cubes = Cubes(preview).Where(c => c.gameObject.activeSelf).ToArray();
            // "=1=1=2=0": columns of 1, 1, 2 and 0 cubes, the first with a run-up of 4 more to its left.
            Assert.Equal(8, cubes.Length);
            // Eight distinct local positions means no two active cubes share a place.
            Assert.Equal(8, cubes.Select(c => c.localPosition).Distinct().Count());
            Assert.Equal(-6f, cubes.Min(c => c.localPosition.x));
            // The character now plays the trick: the Backflip bool is set and the animator runs
            // the preview's own controller.
            Assert.True(animator.GetBool("Backflip"));
            Assert.Same(preview.trickPreviewController, animator.runtimeAnimatorController);

            game.Run("frames 100");
            // After 100 more frames the preview logs its end and the animator's position float has
            // passed 5.
            Assert.True(game.Logged("Trick preview ended"));
            Assert.True(animator.GetFloat("position") > 5f);
            game.Run("frames 90");
            // Ninety frames later every cube is inactive again.
            Assert.DoesNotContain(Cubes(preview), c => c.gameObject.activeSelf);

            // A second preview runs for 100 frames before Frontflip is asked for. Within ten
            // frames the guiMove effect is logged and the preview has left x = 0, and 60 frames
            // later it is back at the origin with Frontflip set.
            game.Run("call TrickPreview.debugShowPreview", "frames 100", "call TrickPreview.previewTrick Frontflip", "frames 10");
            Assert.True(game.Logged("Effect with key guiMove"));
            Assert.NotEqual(0f, preview.transform.position.x);
            game.Run("frames 60");
            Assert.Equal(Vector3.zero, preview.transform.position);
            Assert.True(game.Logged("Trick preview Frontflip"));
            Assert.True(animator.GetBool("Frontflip"));
        }

        [Fact]
        public void APreviewAskedWhileTheTerrainRisesWaitsForItsOwnTerrain()
        {
            using var game = new Game("menu");
            var preview = Object.FindObjectOfType<TrickPreview>();
            // The second request comes 13 frames after the first, while the cubes are still
            // rising. Fifty frames later no Backflip has started, and it only plays after 40 more
            // frames, on a full set of eight active cubes.
            game.Run("frames 1", "call TrickPreview.debugShowPreview", "frames 13", "call TrickPreview.debugShowPreview", "frames 50");
            Assert.False(preview.characterAnimator.GetBool("Backflip"));
            game.Run("frames 40");
            Assert.True(preview.characterAnimator.GetBool("Backflip"));
            Assert.Equal(8, Cubes(preview).Count(c => c.gameObject.activeSelf));
        }

        [Fact]
        public void PreviewFromAnywhereIgnoresTheTricksViewAndHighlightsTheChallengesTrickFromHome()
        {
            using var game = new Game("menu");
            var menu = Object.FindObjectOfType<MenuOperations>();
            var visualiser = Object.FindObjectOfType<UISkillVisualiser>();
            // RenewChallenge gives ChallengeManager an actual challenge before the tricks view
            // opens and the preview is shown from it.
            game.Run("frames 1", "call ChallengeManager.RenewChallenge", "call MenuOperations.InvokeOperation TricksShow",
                "call PreviewTrickFromAnywhere.Show", "frames 30");
            Assert.Equal("tricks", menu.viewName);
            // From the tricks view the view does not change and the visualiser gets no challenge
            // trick.
            Assert.Null(visualiser.trickNameInChallenge);

            game.Run("call MenuOperations.InvokeOperation HomeShow", "call PreviewTrickFromAnywhere.Show", "frames 30");
            string trick = ChallengeManager.GetActualChallenge().Type.GetTrickPreviewName();
            Assert.Equal("home", menu.viewName);
            Assert.Equal(trick, visualiser.trickNameInChallenge);
            // The highlighted gesture is taken from the first TrickInfo in the database whose name
            // matches the challenge's trick. First throws if there is no match, which fails the
            // test.
            Assert.Equal(Beldera.JSONBase.JSONBaseManager.getDatabase<TrickInfo>().data.Values.First(t => t.name == trick).gesture,
                visualiser.highlightedGesture);
        }

        [Fact]
        public void GuideStepsWaitForTheirConditionsMoveOnAndEndWithAGameServiceSignIn()
        {
            using var game = new Game("menu");
            game.Run("frames 2");
            Assert.True(game.Logged("Guide step welcome shown"));
            // Stepping back from step 0 leaves guide_step at 0, so the step never goes below the
            // first one.
            game.Run("call Guide.PerfowmActualBackward", "frames 2");
            Assert.Equal(0, PersistData.Instance.Get<int>("guide_step"));

            game.Run("call GuideOperations.PerfowmActual", "frames 2");
            Assert.True(game.Logged("Guide button clicked"));
            Assert.Equal(1, PersistData.Instance.Get<int>("guide_step"));
            // Step 1 is reached, but its earn step waits. It is shown only after the money is
            // forced to 700 and two frames run.
            Assert.False(game.Logged("Guide step earn shown"));
            MoneyManager.SetForceMoney(700);
            game.Run("frames 2");
            Assert.True(game.Logged("Guide step earn shown"));

            game.Run("call GuideOperations.PerformStep earn", "frames 2");
            Assert.Equal(2, PersistData.Instance.Get<int>("guide_step"));
            Assert.False(game.Logged("Guide step tricks shown"));
            MoneyManager.SetForceMoney(1000);
            // With money at 1000 the tricks step shows within two frames. The backward step that
            // follows moves guide_step from 2 to 1, and ResetGuide then returns it to 0.
            game.Run("frames 2", "call Guide.PerfowmActualBackward", "frames 2");
            Assert.True(game.Logged("Guide step tricks shown"));
            Assert.Equal(1, PersistData.Instance.Get<int>("guide_step"));
            game.Run("call Guide.ResetGuide");
            Assert.Equal(0, PersistData.Instance.Get<int>("guide_step"));

            // A reloaded menu's guide operations reach only its own guide.
            int logged = game.Log.Count;
            game.Run("scene menu", "frames 2", "call GuideOperations.PerfowmActual");
            // Exactly one log line containing " ended" follows the reload and the button press.
            Assert.Single(game.Log.Skip(logged), l => l.Contains(" ended"));

            // Signing in with GameService moves guide_step straight to 3 within five frames.
            game.Run("call LoginWindow.SignIn GameService", "frames 5");
            Assert.Equal(3, PersistData.Instance.Get<int>("guide_step"));
        }

        [Fact]
        public void FirstLevelPlayerIsToppedUpOnceAndAHigherPlayerLeftAlone()
        {
            string data;
            // The first run starts on fresh data. Its path is kept so the second Game opens the
            // same saved state.
            using (var game = new Game("menu"))
            {
                game.Run("frames 2");
                Assert.Equal(2, Info.GetLevel());
                // Two frames in, the player is at level 2 with 500 money. The money is then forced
                // down to 100 before the game is disposed.
                Assert.Equal(500, MoneyManager.GetMoneyAmount());
                MoneyManager.SetForceMoney(100);
                data = game.DataPath;
            }
            using (var again = new Game("menu", data))
            {
                again.Run("frames 2");
                // After reloading, the money stays at 100, so the top-up is not given a second
                // time, and the total score is the level-2 limit plus one.
                Assert.Equal(100, MoneyManager.GetMoneyAmount());
                Assert.Equal(Info.GetLevelScoreLimit(2) + 1, Info.GetTotalScore());
            }
        }

        [Fact]
        public void ClothingWearsTheSavedOrDefaultItemsSwapsASlotAndReloadsOnAServerChange()
        {
            using var game = new Game("menu");
            var wearer = Object.FindObjectOfType<WearableComponent>();
            game.Run("frames 1");
            // Before any change the worn items are 201 and 203, both on the component and in the
            // persisted wearedId array.
            Assert.Equal(new[] { 201, 203 }, wearer.wearedIds);
            Assert.Equal(new[] { 201, 203 }, PersistData.Instance.Get<int[]>("wearedId"));
            var texture = (RenderTexture)wearer.materialToOverwrite.mainTexture;
            // The overwritten material's texture took four blits and is the same object
            // TextureHolder holds.
            Assert.Equal(4, texture.blits);
            Assert.Same(texture, TextureHolder.texture);
            // cloth.ids maps item ids to names: 201 is listed and 101 is not.
            Assert.Equal("White shirt", wearer.cloth.ids[201]);
            Assert.False(wearer.cloth.ids.ContainsKey(101));

            game.Run("call Wearer.setItem 202 true", "call Wearer.setItem 204 true", "call Wearer.SaveCloths");
            // Adding 202 takes 201 off, so the two share a slot. 203 stays first and the new items
            // follow in the order they were set.
            Assert.Equal(new[] { 203, 202, 204 }, wearer.wearedIds);
            Assert.Equal(new[] { 203, 202, 204 }, PersistData.Instance.Get<int[]>("wearedId"));
            // Wearing 204 puts a Part somewhere under the head bone.
            Assert.NotNull(wearer.root.Find("Hips/Spine/Head").GetComponentInChildren<Beldera.Wearable2.Part>(true));
            // Each new texture releases the last; a part kept for a category that nothing worn carries stays away.
            Assert.True(texture.released);
            wearer.cloth.GetItem(204).physicsObject[0].onlyWithCategory = (Category)1;
            game.Run("call Wearer.UpdateCloths");
            Assert.Null(wearer.root.GetComponentInChildren<Beldera.Wearable2.Part>(true));
            // The texture built by that update is the live one and has not been released.
            Assert.False(((RenderTexture)wearer.materialToOverwrite.mainTexture).released);

            // A server-sourced write to wearedId changes the worn items at once, with no frame
            // run, and the Part stays gone.
            PersistData.Instance.Set("wearedId", new[] { 202 }, true, Source.Server, true);
            Assert.Equal(new[] { 202 }, wearer.wearedIds);
            Assert.Null(wearer.root.GetComponentInChildren<Beldera.Wearable2.Part>(true));
        }
    }
}
