using System.Collections.Generic;
using nl.SOLLETIX.Audio;
using nl.SOLLETIX.Managers;
using UnityEngine;
using Xunit;

namespace Game.Tests.Library
{
    using AudioManager = nl.SOLLETIX.Managers.AudioManager;

    public class AudioTests : TestBase
    {
        readonly AudioManager m_manager;
        readonly AudioSource m_music;

        public AudioTests()
        {
            Resources.Register("Audio/theme", AudioClip.Create("theme", 441000, 2, 44100, false));
            Resources.Register("Audio/jump", AudioClip.Create("jump", 22050, 1, 44100, false));
            m_manager = new GameObject("Audio").AddComponent<AudioManager>();
            m_music = m_manager.GetComponent<AudioSource>();
        }

        [Fact]
        public void MusicPlaysStopsAndResumesAndEffectsAreCopiesThatLastTheirClip()
        {
            Assert.Same(m_music, AudioManager.PlayBGM("Audio/theme", 0.5f));
            Assert.True(m_music.isPlaying);
            Assert.Equal("theme", m_music.clip.name);
            Assert.Equal(0.5f, m_music.volume);
            AudioManager.StopBGM();
            Assert.False(m_music.isPlaying);
            AudioManager.ResumeBGM();
            Assert.True(m_music.isPlaying);

            var jump = AudioManager.PlaySFX("Audio/jump", 0.8f);
            Assert.Equal("jump", jump.name);
            Assert.Same(m_manager.transform, jump.transform.parent);
            Assert.True(jump.isPlaying);
            Assert.Equal(0.8f, jump.volume);
            Engine.Step(20);
            Assert.True(jump != null);
            StepUntil(() => jump == null, 20);

            Assert.Null(AudioManager.PlaySFX("Audio/missing"));
            Assert.Null(AudioManager.PlayBGM("Audio/missing"));
            Assert.Equal(2, Errors.FindAll(e => e.StartsWith("Could not load audio file at path 'Resources/Audio/missing'")).Count);
        }

        [Fact]
        public void VolumesMultiplyAndMutesSilenceUntilLifted()
        {
            AudioManager.PlayBGM("Audio/theme");
            var jump = AudioManager.PlaySFX("Audio/jump");

            m_manager.SFXVolume = 0.4f;
            m_manager.MasterVolume = 0.5f;
            m_manager.BGMVolume = 0.5f;
            Assert.Equal(0.25f, m_music.volume);
            Assert.Equal(0.2f, jump.volume, 5);

            m_manager.SFXMuted = true;
            Assert.True(jump.mute);
            Assert.False(m_music.mute);
            m_manager.SFXMuted = false;
            m_manager.BGMMuted = true;
            Assert.True(m_music.mute && !jump.mute);
            m_manager.BGMMuted = false;

            m_manager.Muted = true;
            Assert.True(m_music.mute && jump.mute);
            m_manager.BGMVolume = 1f;
            m_manager.Muted = false;
            Assert.False(m_music.mute);
            Assert.Equal(0.5f, m_music.volume);
        }

        [Fact]
        public void FadesRampTheMusicOverFramesAndAbortHoldsOrSetsTheLevel()
        {
            AudioManager.PlayBGM("Audio/theme");
            var controller = m_manager.GetComponent<AudioController>();

            AudioManager.FadeOutBGM(1f);
            Engine.Step(30);
            Assert.True(controller.InTransition);
            Assert.InRange(m_music.volume, 0.4f, 0.6f);
            StepUntil(() => !controller.InTransition, 40);
            Assert.Equal(0f, m_music.volume);

            AudioManager.StopBGM();
            AudioManager.FadeInBGM(0.5f);
            Assert.True(m_music.isPlaying);
            Engine.Step(15);
            controller.AbortFade();
            float held = m_music.volume;
            Engine.Step(10);
            Assert.Equal(held, m_music.volume);
            Assert.InRange(held, 0.3f, 0.7f);

            controller.AbortFade(0.8f);
            Assert.Equal(0.8f, m_music.volume);
            controller.Fade(-1f, 0.3f);
            Assert.Equal(0.3f, m_music.volume, 5);
            Assert.False(controller.InTransition);
        }

        [Fact]
        public void ParametersSetTheSourceAndBadValuesAreReported()
        {
            var source = AudioManager.PlayBGM("Audio/theme", 1f, new Dictionary<string, string>
            {
                { "Loop", "TRUE" }, { "pitch", "1.5" }, { "priority", "high" }, { "position", "(1, 2, 3)" }, { "muted", "true" }, { "unknown", "x" }
            });

            Assert.True(source.loop && source.mute);
            Assert.Equal(1.5f, source.pitch);
            Assert.Equal(128, source.priority);
            Assert.Equal(new Vector3(1, 2, 3), source.transform.position);
            Assert.Equal(new[] { "Invalid parameter high for priority" }, Errors.ConvertAll(e => e.Split('\n')[0]));

            Assert.True(AudioManager.TryParse("4,5,6,7", out Vector3 v));
            Assert.Equal(new Vector3(4, 5, 6), v);
            Assert.False(AudioManager.TryParse("1,2", out v));
            Assert.False(AudioManager.TryParse("(1,x,3)", out v));
        }
    }
}
