/*
 * Counts player turns: each PlayerEndTurnSignal adds one, and any change, direct sets of count
 * included, raises OnCountChanged with the new value. Dispose stops listening to the signal. The
 * observable wraps the event, so each subscription adds a handler and disposing it removes that
 * handler.
 */
using System;
using JetBrains.Annotations;
using Project;
using UniRx;
using Zenject;

namespace Project.HardcoreMode
{
	public class MovementCounter : IDisposable
	{
		public event Action<int>	OnCountChanged;


		public IObservable<int>	OnCountChangedAsObservable => 
			Observable.FromEvent<int>(
				onNext => OnCountChanged += onNext,
				onNext => OnCountChanged -= onNext
			);


		public int	count
		{
			get => m_count;
			set => SetCount(value);
		}


		public MovementCounter(PlayerEndTurnSignal playerEndTurnSignal)
		{
			this.playerEndTurnSignal = playerEndTurnSignal;

			playerEndTurnSignal.Listen(Next);
		}


		private readonly PlayerEndTurnSignal	playerEndTurnSignal;


		private int m_count;


		public void Dispose()
		{
			playerEndTurnSignal.Unlisten(Next);
		}


		void Next()
		{
			SetCount(m_count + 1);
		}


		void SetCount(int value)
		{
			m_count = value;

			OnCountChanged?.Invoke(value);
		}
	}
}
