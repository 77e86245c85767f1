/*
 * Checks pooled particle effects against a scene built in code, and a currency sound against the
 * loaded game scene. The first test builds a pool manager that holds a pool of Spark prefabs, a
 * finder that names that pool, and an inactive trigger that takes an instance from the pool when
 * enabled. The second test destroys the currency sound trigger before a currency change.
 */
using Alrenix.Framework;
using Alrenix.Framework.Events;
using UnityEngine;
using Xunit;

namespace StackJump.Tests
{
    public class AudioFxTests : EngineTest
    {
        [Fact]
        public void PooledParticleSpawnsAtItsTargetAndIsReused()
        {
            ObjectPool pool = null;
            ParticlePoolFinder finder = null;
            GameObject target = null, trigger = null;
            Engine.LoadScene(() =>
            {
                GameObject spark = Engine.CreatePrefab("Spark");
                spark.AddComponent<ParticleSystem>();
                spark.AddComponent<AutoDeactivateGameObject>().activateAfterSeconds = 0.5f;
                Transform manager = new GameObject("ParticlePoolManager").AddComponent<ParticlePoolManager>().transform;
                // A child of the manager that has no ObjectPool, added before the Sparks pool.
                new GameObject("NotAPool").transform.SetParent(manager);
                pool = new GameObject("Sparks").AddComponent<ObjectPool>();
                pool.pooledObject = spark;
                pool.transform.SetParent(manager);
                finder = new GameObject("Finder").AddComponent<ParticlePoolFinder>();
                finder.particleName = "Sparks";
                target = new GameObject("Target");
                target.transform.position = new Vector3(3, 4, 0);
                trigger = new GameObject("Trigger");
                trigger.transform.position = new Vector3(-1, 2, 0);
                trigger.AddComponent<OnEnableParticleInstantiate>().particlePool = pool;
                // Kept inactive so that it takes an instance only when the test enables it.
                trigger.SetActive(false);
            });
            Engine.RunSeconds(0.1f);

            finder.Spawn(target);
            // The empty pool makes one instance as its child, placed at the target and playing.
            Assert.Equal(1, pool.transform.childCount);
            GameObject spawned = pool.transform.GetChild(0).gameObject;
            Assert.True(spawned.activeInHierarchy);
            Assert.True(spawned.GetComponent<ParticleSystem>().isPlaying);
            Assert.Equal(new Vector3(3, 4, 0), spawned.transform.position);

            Engine.RunSeconds(0.6f);
            // AutoDeactivateGameObject has switched the spark off after its 0.5 s.
            Assert.False(spawned.activeSelf);
            trigger.SetActive(true);
            // Enabling the trigger reuses the inactive instance rather than adding a second child,
            // and moves it to the trigger's position.
            Assert.Equal(1, pool.transform.childCount);
            Assert.True(spawned.activeSelf);
            Assert.Equal(new Vector3(-1, 2, 0), spawned.transform.position);
            // hiding the pool a moment keeps the particle's own switch on
            pool.gameObject.SetActive(false);
            pool.gameObject.SetActive(true);
            // Hiding and showing the pool keeps the instance's own active flag, so it is active in
            // the hierarchy again with its parent.
            Assert.True(spawned.activeInHierarchy);
        }

        [Fact]
        public void ADestroyedCurrencyDisplayPlaysNoCurrencySound()
        {
            RoundTests.Load();
            Object.Destroy(Object.FindObjectOfType<AudioStatEventTrigger>().gameObject);
            // Object.Destroy takes effect at the end of the frame, so one frame must pass before
            // the event is sent.
            Engine.Frame();
            GameEventManager.Instance.Notify("UpdateCurrency", new GameEventArgs(5));
            // With the trigger gone, a currency change of 5 must play no CurrencyReward sound.
            Assert.False(AudioController.IsPlaying("CurrencyReward"));
        }
    }
}
