/*
 * Runs a shared queue of jobs, either coroutines or plain Actions, on a fixed number of coroutines
 * hosted by one MonoBehaviour, which Start launches. Each coroutine takes the front unit, so jobs
 * begin in the order they were added. Cancel switches the queue into a mode where the remaining
 * units run only their cancel actions, until a terminator queued behind them switches it back. An
 * optional pause after each coroutine job grows or shrinks with the frame rate measured by a
 * profiler coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace Cute
{
    public class AsyncJob
    {
        private int num;
        private MonoBehaviour mono;

        private bool isCancel = false;
        /// <summary>
        /// Stays false while a cancel is pending, even after the queue has drained.
        /// </summary>
        public bool IsIdle
        {
            get { return !isCancel && jobList.Count == 0; }
        }

        private int? _waitFramesBetweenJobs = null;
        private int _waitFramesBetweenJobsMin = 0;


        /// <summary>
        /// Null turns the pause off; a value sets both the current pause and the floor it may
        /// shrink back to.
        /// </summary>
        public int? WantedWaitFramesBetweenJobs
        {
            set
            {
                _waitFramesBetweenJobs = value;
                _waitFramesBetweenJobsMin = value ?? 0;
            }
        }

        /// <summary>
        /// The action holds either an IEnumerator or an Action; a unit holding anything else is
        /// dequeued and dropped.
        /// </summary>
        private class Unit
        {
            public object action;
            public Action cancelAction;

            public Unit(object action, Action cancelAction)
            {
                this.action = action;
                this.cancelAction = cancelAction;
            }
        }

        private List<Unit> jobList = new List<Unit>();
        private FramerateProfiler _framerateProfiler = new FramerateProfiler();

        public int WAIT_FRAMES_INCREMENT = 5; // より多く待機
        public int WAIT_FRAMES_DECREMENT = 1; // より少なく待機

        public AsyncJob(MonoBehaviour mono, int num)
        {
            this.mono = mono;
            this.num = num;
        }

        public void Add(IEnumerator enumerator)
        {
            jobList.Add(new Unit(enumerator, null));
        }

        public void Add(IEnumerator enumerator, Action calcelAction)
        {
            jobList.Add(new Unit(enumerator, calcelAction));
        }

        public void Add(Action action)
        {
            jobList.Add(new Unit(action, null));
        }

        public void Add(Action action, Action calcelAction)
        {
            jobList.Add(new Unit(action, calcelAction));
        }


        /// <summary>
        /// CancelTerminator is queued as both action and cancel action, so it clears the flag once
        /// every unit ahead of it has been cancelled; jobs added after it run normally.
        /// </summary>
        public void Cancel()
        {
            if (isCancel || jobList.Count == 0)
                return;

            isCancel = true;
            Add(CancelTerminator, CancelTerminator);
        }

        public void CancelTerminator()
        {
            isCancel = false;
        }

		public void Start()
		{
			for (int i = 0; i < num; i++)
			{
				mono.StartCoroutine(MicroThread());
			}
			_framerateProfiler = new FramerateProfiler();
			mono.StartCoroutine(RunFpsProfiler());
		}

		private IEnumerator RunFpsProfiler()
		{
			_framerateProfiler.Init();
			while (true)
			{
				_framerateProfiler.Update();
				yield return null;
			}
		}

		/// <summary>
		/// Checking Count and removing index 0 happen in one resume with no yield in between, so
		/// two of these coroutines never take the same unit.
		/// </summary>
		private IEnumerator MicroThread()
		{
			while (true)
			{
				if (jobList.Count <= 0)
				{
					yield return null;
					continue;
				}

				var unit = jobList[0];
				jobList.RemoveAt(0);

				if (isCancel)
				{
					if (unit.cancelAction != null)
						unit.cancelAction();
				}
				else
				{
					if (unit.action is IEnumerator)
					{
						// This coroutine waits for the nested job to finish before taking another;
						// Action jobs run inline and the loop moves on without yielding a frame.
						yield return mono.StartCoroutine((IEnumerator)unit.action);

						// Below 20 fps the pause grows by WAIT_FRAMES_INCREMENT, above 30 it
						// shrinks by the same amount down to the floor, and between those it stays
						// unchanged. For example, floor 2, pause 12, fps 35: the pause becomes 7,
						// then 2 on the next fast reading. Init restarts the measurement after
						// each change.
						if (_waitFramesBetweenJobs.HasValue) {
							float? fps = _framerateProfiler.Fps;
							if (fps.HasValue)
							{
								if (fps < 20)
								{
									_waitFramesBetweenJobs += WAIT_FRAMES_INCREMENT;
									_framerateProfiler.Init();
								}
								else if (fps > 30)
								{
									_waitFramesBetweenJobs -= WAIT_FRAMES_INCREMENT;
									if (_waitFramesBetweenJobs < _waitFramesBetweenJobsMin)
									{
										_waitFramesBetweenJobs = _waitFramesBetweenJobsMin;
									}
									_framerateProfiler.Init();
								}

							}

							yield return WaitFrames(_waitFramesBetweenJobs.Value);
						}


					}
					else if (unit.action is Action)
					{
						((Action)unit.action)();
					}
				}
			}
		}

		/// <summary>
		/// Yields one frame per count; zero or a negative count returns at once.
		/// </summary>
		private static IEnumerator WaitFrames(int frameCount)
		{
			while (frameCount > 0)
			{
				frameCount--;
				yield return null;
			}
		}
    }
}
