using Alrenix.Framework;
using Alrenix.Framework.Menu;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace StackJump.Tests
{
    public class AudioTests : EngineTest
    {
        AudioMixer mixer;
        MenuSettings settings;

        void Build()
        {
            mixer = new AudioMixer("Master");
            mixer.SetFloat("SFXVolume", 0);
            mixer.SetFloat("MusicVolume", -5);
            Engine.LoadScene(() =>
            {
                MenuTests.Manager();
                new GameObject("AudioMixerGroupSettingsManager").AddComponent<AudioMixerGroupSettingsManager>();
                settings = MenuTests.Screen<MenuSettings>("Settings", 0.3f);
                settings.SFX_mixerGroupSettings = Group(new AudioMixerGroup(mixer, "SFX"));
                settings.Music_mixerGroupSettings = Group(new AudioMixerGroup(mixer, "Music"));
                settings.SFX_toggle = new GameObject("SFXToggle").AddComponent<Toggle>();
                settings.Music_toggle = new GameObject("MusicToggle").AddComponent<Toggle>();
            });
            Engine.Frame();
        }

        static AudioMixerGroupSettings Group(AudioMixerGroup group)
        {
            AudioMixerGroupSettings s = new GameObject(group.name + "Settings").AddComponent<AudioMixerGroupSettings>();
            s.mixerGroup = group;
            return s;
        }

        float Volume(string name)
        {
            float value;
            Assert.True(mixer.GetFloat(name, out value));
            return value;
        }

        [Fact]
        public void SoundToggleSavesItsStateAndSetsTheMixerVolume()
        {
            Build();
            Assert.True(settings.SFX_toggle.isOn);

            settings.OnButtonPressedSound(false);
            Engine.RunSeconds(0.25f);
            Assert.InRange(Volume("SFXVolume"), -60f, -20f);
            Engine.RunSeconds(0.35f);
            Assert.Equal(-80f, Volume("SFXVolume"));
            Assert.Equal(-5f, Volume("MusicVolume"));

            Restart();
            Build();
            Assert.Equal(-80f, Volume("SFXVolume"));
            Assert.False(settings.SFX_toggle.isOn);
            Assert.True(settings.Music_toggle.isOn);

            settings.OnButtonPressedSound(true);
            Engine.RunSeconds(0.6f);
            Assert.Equal(0f, Volume("SFXVolume"));
        }

        [Fact]
        public void FadesOfTwoGroupsRunSideBySide()
        {
            Build();
            settings.OnButtonPressedSound(false);
            Engine.RunSeconds(0.2f);
            settings.OnButtonPressedMusic(false);
            Engine.RunSeconds(0.6f);
            Assert.Equal(-80f, Volume("SFXVolume"));
            Assert.Equal(-80f, Volume("MusicVolume"));
        }
    }
}
