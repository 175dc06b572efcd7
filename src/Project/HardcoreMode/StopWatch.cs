/*
 * Countdown timer ticked by Zenject. Begin loads initialTime into the current time. Each Tick
 * while running subtracts the frame's deltaTime and publishes the time left, Stop pauses and
 * publishes on the stop subject, Continue resumes without a reset, and Clear sets the time to
 * zero. Times are stored as float seconds.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Project.HardcoreMode
{
	public class StopWatch : ITickable, IDisposable
	{
		Subject<TimeSpan>	onTickSubject;
		Subject<TimeSpan>	onStopSubject;


		public IObservable<TimeSpan>	OnTickAsObservable => onTickSubject;


		public TimeSpan	time
		{
			get => TimeSpan.FromSeconds(m_time);
			set => m_time = (float)value.TotalSeconds;
		}

		public TimeSpan initialTime
		{
			get => TimeSpan.FromSeconds(m_initialTime);
			set => m_initialTime = (float)value.TotalSeconds;
		}

		public bool	isRunning { get; private set; }


		private float	m_time;
		private float	m_initialTime;


		public StopWatch()
		{
			onTickSubject = new Subject<TimeSpan>();
			onStopSubject = new Subject<TimeSpan>();
		}


		public void Begin()
		{
			isRunning = true;
			m_time = m_initialTime;
		}


		public void Stop()
		{
			isRunning = false;
			onStopSubject.OnNext(time);
		}


		public void Clear()
		{
			m_time = 0;
		}


		public void Tick()
		{
			if (isRunning)
			{
				// The time is not clamped at zero: starting from 60 s, it reads about -1 s after
				// 61 s of running.
				m_time -= Time.deltaTime;
				onTickSubject.OnNext(time);
			}
		}


		public void Dispose()
		{
			onTickSubject.OnCompleted();
			onStopSubject.OnCompleted();

			onTickSubject.Dispose();
			onStopSubject.Dispose();
		}


		public void Continue()
		{
			isRunning = true;
		}
	}
}
