/*
 * Drives a promo banner carousel: it advances one page every carouselInterval seconds, pauses
 * while the user holds the pointer down, and opens the promotion menu on a tap.
 */
using System;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extensions;

public class PromoBanner : MonoBehaviour
{
	[SerializeField] private ScrollSnap horizontalScrollSnap;
	private CompositeDisposable disposable;
	[SerializeField][SuffixLabel("sec")] [Space]
	private float carouselInterval=2;
	[SerializeField] [MinValue(0)]
	private float clickMaxDistance = 20;

	void Start ()
	{
		disposable = new CompositeDisposable();
		disposable.AddTo(this);
		var pointerUp = horizontalScrollSnap._scroll_rect.OnPointerUpAsObservable();
		var pointerDown = horizontalScrollSnap._scroll_rect.OnPointerDownAsObservable();
		var pointerDownClickPosition = Vector2.zero;
		pointerDown.Subscribe(p => pointerDownClickPosition = p.position);
		pointerUp.Subscribe(p =>
		{
			// A release within clickMaxDistance of the press point counts as a tap; a longer drag
			// only scrolls.
			if((pointerDownClickPosition - p.position).magnitude <= clickMaxDistance)
			{
				SimpleMenu<DynamicPromotionMenu>.Show();
			}
		}).AddTo(disposable);

		// TakeUntil ends this timer on the next press; each release subscribes a fresh one.
		var onTimer = Observable.Interval(TimeSpan.FromSeconds(carouselInterval))
			.Do(_ => Next())
			.TakeUntil(pointerDown);

		//CONFIGURA O TIMER PARA PASSAR A CADA INTERVALO ESTABELECIDO E PARAR DE PASSAR QUANDO SEGURA
		onTimer.Subscribe().AddTo(disposable);

		//CONFIGURA O TIMER NOVAMENTE CASO O USUÁRIO SOLTE O PONTEIRO
		pointerUp.Subscribe(_ => onTimer.Subscribe().AddTo(disposable)).AddTo(disposable);

	}


	private void Next()
	{
		
		var count = horizontalScrollSnap._scroll_rect.content.childCount;
		// Wraps to the first page after the last, e.g. with 3 pages and page 2 showing, 2+1 >= 3
		// goes to page 0.
		if (horizontalScrollSnap.CurrentPage() + 1 >= count)
		{
			horizontalScrollSnap.ChangePage(0);
		}
		else
		{
			horizontalScrollSnap.NextScreen();
		}
	}
}
