using UnityEngine;
using UnityEngine.UI;
using Xunit;
namespace StackJump.Tests
{
    public class DalmevanSmokeTmp : EngineTest
    {
        [Fact]
        public void Smoke()
        {
            Dalmevan.DalmevanTestScene.Load();
            Engine.RunSeconds(1);
            System.Console.Error.WriteLine("=== CLICKS ===");
            foreach (var n in new[] { "StartGame", "FinishGame", "CustomEvent", "RestorePurchases", "Purchase", "BannerButton", "FSButton", "RVButton", "EnablePremium" })
            { System.Console.Error.WriteLine("=== " + n); GameObject.Find(n).GetComponent<Button>().onClick.Invoke(); Engine.RunSeconds(1); }
            Engine.RunSeconds(6);
        }
    }
}
