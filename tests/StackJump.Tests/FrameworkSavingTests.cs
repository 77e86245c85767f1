/*
 * Round-trips values through SaveManager across Restart, which resets the engine on the same save
 * folder. This is done once with the default controller and once with a PlayerPrefs controller. It
 * also checks that DeleteAndStopSaving wipes the data and turns every later save, load and delete
 * into a no-op that still survives a start.
 */
using Alrenix.Framework.Saving;
using Xunit;

namespace StackJump.Tests
{
    public class FrameworkSavingTests : EngineTest
    {
        [Fact]
        public void EasySaveKeepsEveryKindOfValueAcrossAStart()
        {
            // This uses the default controller, covering plain values, a 1D array, a 2D array and
            // a boxed object.
            SaveManager.Save<int>(7, "int");
            SaveManager.Save<float>(2.5f, "float");
            SaveManager.Save<bool>(true, "bool");
            SaveManager.Save<string>("jump", "string");
            SaveManager.SaveArray<int>(new[] { 1, 2, 3 }, "array");
            SaveManager.Save2DArray<int>(new[,] { { 1, 2 }, { 3, 4 } }, "grid");
            // Saved as object, the boxed 5 comes back through LoadObject.
            SaveManager.Save<object>(5, "object");
            SaveManager.Save<int>(1, "gone");
            // After a delete and a start, the key is missing: Load gives the default 0 and
            // LoadArray gives null.
            SaveManager.Delete("gone");

            Restart();
            Assert.Equal(7, SaveManager.Load<int>("int"));
            Assert.Equal(2.5f, SaveManager.Load<float>("float"));
            Assert.True(SaveManager.Load<bool>("bool"));
            Assert.Equal("jump", SaveManager.Load<string>("string"));
            Assert.Equal(new[] { 1, 2, 3 }, SaveManager.LoadArray<int>("array"));
            Assert.Equal(new[,] { { 1, 2 }, { 3, 4 } }, SaveManager.Load2DArray<int>("grid"));
            Assert.Equal(5, SaveManager.LoadObject("object"));
            Assert.False(SaveManager.Exists("gone"));
            Assert.Equal(0, SaveManager.Load<int>("gone"));
            Assert.Null(SaveManager.LoadArray<int>("gone"));
        }

        [Fact]
        public void PlayerPrefsControllerKeepsNumbersAndTextAcrossAStart()
        {
            // The controller is set here and again after Restart, before anything is read back.
            SaveManager.SetSaveController<PlayerPrefsSaveController>(new PlayerPrefsSaveController());
            SaveManager.Save<int>(7, "int");
            SaveManager.Save<float>(2.5f, "float");
            SaveManager.Save<string>("jump", "string");

            Restart();
            SaveManager.SetSaveController<PlayerPrefsSaveController>(new PlayerPrefsSaveController());
            Assert.Equal(7, SaveManager.Load<int>("int"));
            Assert.Equal(2.5f, SaveManager.Load<float>("float"));
            Assert.Equal("jump", SaveManager.Load<string>("string"));
            // LoadObject on a key saved as int returns the boxed 7.
            Assert.Equal(7, SaveManager.LoadObject("int"));
            Assert.True(SaveManager.Exists("string"));
            SaveManager.Delete("string");
            Assert.False(SaveManager.Exists("string"));
        }

        [Fact]
        public void DeleteAndStopSavingWipesAndIgnoresEveryLaterCall()
        {
            SaveManager.Save<int>(7, "int");
            // This wipes the 7 already saved; from here on, every save is dropped.
            SaveManager.DeleteAndStopSaving();

            // Neither write lands: Exists stays false and loads return the default or null.
            SaveManager.Save<int>(8, "int");
            SaveManager.SaveArray<int>(new[] { 1 }, "array");
            Assert.False(SaveManager.Exists("int"));
            Assert.Equal(0, SaveManager.Load<int>("int"));
            Assert.Null(SaveManager.LoadArray<int>("array"));
            // Loading the 2D and 3D forms of a key that never saved also gives null.
            Assert.Null(SaveManager.Load2DArray<int>("array"));
            Assert.Null(SaveManager.Load3DArray<int>("array"));
            Assert.Null(SaveManager.LoadObject("int"));
            // Delete and DeleteAll after stopping complete without throwing.
            SaveManager.Delete("int");
            SaveManager.DeleteAll();

            // The wipe outlasts a start: the 7 saved before it does not come back.
            Restart();
            Assert.False(SaveManager.Exists("int"));
        }
    }
}
