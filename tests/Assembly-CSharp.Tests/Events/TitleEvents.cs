using System;
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Wizard.Tests.Start;
using Wizard.Title;
using Xunit;

namespace Wizard.Tests.Events
{
    /// <summary>
    /// The booted game at its title against the server stand-in, whose login queue and
    /// anti-addiction rules the test sets: the player taps the title and answers as the start's
    /// player does, and the title's steps run.
    /// </summary>
    internal sealed class TitleEvents : IDisposable
    {
        public readonly BootedGame Game = new BootedGame();
        private readonly global::Start.Player _player;
        public readonly List<string> Played = new List<string>();

        public TitleEvents()
        {
            _player = new global::Start.Player(s => Played.Add(Time.time + " " + s));
            Game.RunToTitle();
        }

        public void Dispose()
        {
            Game.Dispose();
        }

        /// <summary>The title's step running now, or null.</summary>
        public static ITitleProc Step
        {
            get
            {
                GameSetup setup = Toolbox.TitleUI != null ? Toolbox.TitleUI.m_gameSetup : null;
                return setup != null ? setup.CurrentProc : null;
            }
        }

        /// <summary>Plays on (the test's own look at each frame first) until the condition holds.</summary>
        public void PlayUntil(Func<bool> condition, Action<UIManager> look = null, float seconds = 20f)
        {
            Assert.True(BootedGame.RunUntil(() =>
            {
                if (look != null)
                {
                    look(UIManager.GetInstance());
                }
                _player.Play(UIManager.GetInstance());
                return condition();
            }, seconds), "stopped at " + (Step != null ? Step.GetType().Name : "no step") + ", view " + Game.View + "; " + string.Join("; ", Played));
        }

        /// <summary>Plays until the title's step of type T has finished or cancelled; returns it.</summary>
        public T PlayThrough<T>(Action<UIManager> look = null) where T : class, ITitleProc
        {
            T step = null;
            PlayUntil(() =>
            {
                if (step == null)
                {
                    step = Step as T;
                }
                return step != null && (step.IsFinished || step.IsCanceled);
            }, look);
            return step;
        }
    }
}
