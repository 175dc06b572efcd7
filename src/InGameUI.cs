/*
 * In-game HUD. It shows inventory counters that animate on change, brick and pistol buttons that
 * work only while the player may act, a key icon, a hold-to-view panorama button, a fade overlay,
 * and confirm dialogs for restart and quit. Start wires everything through UniRx streams, most of
 * them polling Player values every frame, and every subscription is tied to this menu with AddTo.
 * Tiles and highlightables are gathered only after the panorama stream is set up, so SetTileState
 * returns early until they exist.
 */
using System;
using System.Linq;
using DG.Tweening;
using JetBrains.Annotations;
using Renbevan.LocalizationTool;
using Project;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Sirenix.Utilities;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

public class InGameUI : Menu<InGameUI>
{
	[Header("Inventory bar")]
	[SerializeField] private Text lifeText;
	[SerializeField] private Text moneyText;
	[SerializeField] private Text bulletText;
	[SerializeField] private GameObject infinitySignGO;


	[Header("Brick")]
	[SerializeField] private GameObject brickPrefab;
	[SerializeField] private Button useBrickButton;
	[Space]
	[SerializeField] private GameObject brickCountContainer;
	[SerializeField] private TMPro.TextMeshProUGUI brickCountText;


	[Header("Pistol")]
	public Button usePistolButton;


	[Header("Key")]
	public Image keyImage;
	public float showKeyAnimDuration;


	[Header("Others")]
	public Button togglePanoramaModeButton;
	public Button restartGameButton;
	public Button quitGameButton;
	[SerializeField] private Image fadeImage;


	[Inject] private Player player;
	[Inject] private IInventory inventory;
	[CanBeNull, InjectOptional] private FollowModule followModule;
	[Inject] private IGameManager gameManager;


	private Tile[] tiles;

	/// <summary>
	/// All MonoBehaviours in the scene that implement IHighlightObject, gathered once in Start and
	/// outlined while panorama is held.
	/// </summary>
	private IHighlightObject[] highlightables;


	private void Start()
	{
		Open(false);

		quitGameButton.onClick.AddListener(TryQuit);
		restartGameButton.onClick.AddListener(Restart);

		SetupActionButtons();

		SetupInventoryHudBar();

		SetupPanoramaModeButton();


		// Setup key image
		keyImage.gameObject.SetActive(false);
		// The key icon reacts only when the count crosses zero: 0→1 grows it from scale 0, 2→3
		// does nothing, and 1→0 shrinks it and then deactivates it.
		player
			.ObserveEveryValueChanged(p => p.keyCount)
			.Select(keyCount => keyCount > 0)
			.DistinctUntilChanged()
			.Subscribe(gotKey =>
			{
				if (gotKey)
				{
					keyImage.gameObject.SetActive(true);
					keyImage.transform.localScale = Vector3.zero;
					keyImage.transform.DOScale(1, showKeyAnimDuration);
				}
				else
				{
					keyImage.transform
						.DOScale(0, showKeyAnimDuration)
						.OnComplete(() => keyImage.gameObject.SetActive(false));
				}
			})
			.AddTo(this);


		// Replaces any injected follow module with the one from the scene's camera controller.
		followModule = FindObjectOfType<CameraController>().GetModule<FollowModule>();
		tiles = FindObjectsOfType<Tile>();
		highlightables = FindObjectsOfType<MonoBehaviour>().FilterCast<IHighlightObject>().ToArray();


		// Inicia com a tela preta e fade out
		fadeImage.gameObject.SetActive(true);
		fadeImage.color = Color.black;

		FadeHudToClear(1.0f);
	}


	void SetupInventoryHudBar()
	{
		// With infinite lives, the infinity sign replaces the life text and lives are not bound to
		// their observable.
		infinitySignGO.SetActive(inventory.hasInfiniteLives);
		lifeText.gameObject.SetActive(!inventory.hasInfiniteLives);

		lifeText.text = inventory.hasInfiniteLives
			? "--"
			: inventory.life.ToString();

		moneyText.text = inventory.money.ToString();
		bulletText.text = inventory.bullets.ToString();

		if (!inventory.hasInfiniteLives)
		{
			BindText(inventory.LifeAsObservable(), lifeText);
		}

		BindText(inventory.MoneyAsObservable(), moneyText, 1.0f);

		BindText(inventory.BulletsAsObservable(), bulletText);
	}


	void SetupActionButtons()
	{
		// Por algum motivo, se chama isMyTurn nos cliques da UI aparece alguns NullReferenceException aleatoriamente. Por isso aqui é feito seguindo a logo abaixo
		var canInput = player.ObserveEveryValueChanged(p => p.state == Player.State.Default && p.isMyTurn);


		// BindToButtonOnClick makes the button's interactable follow the stream and runs the
		// action on click. gotPistol is read only when canInput emits, that is, when the
		// Default-and-my-turn value changes.
		canInput
			.Select(val => val && inventory.gotPistol)
			.BindToButtonOnClick(usePistolButton, _ => player.UsePistol())
			.AddTo(this);


		canInput
			.BindToButtonOnClick(useBrickButton, _ => player.UseBrick())
			.AddTo(this);


		var brickCountChanges = player.ObserveEveryValueChanged(p => p.brickCount);

		// The count badge needs more than one brick, while the button needs only one: 1 brick
		// shows the button alone, and 3 shows it with the badge reading "3".
		brickCountChanges
			.Select(i => i > 1)
			.DistinctUntilChanged()
			.Subscribe(a => brickCountContainer.SetActive(a))
			.AddTo(this);

		brickCountChanges
			.Do(brickCount => brickCountText.text = brickCount.ToString())
			.Subscribe(brickCount => useBrickButton.gameObject.SetActive(brickCount > 0))
			.AddTo(this);


		// Botão de pistola
		inventory
			.GotPistolAsObservable()
			.Subscribe(playerGotPistol => usePistolButton.gameObject.SetActive(playerGotPistol))
			.AddTo(this);


		// Animação dos botões
		useBrickButton.transform
			.DOPunchScale(Vector3.one * 0.3f, 1.0f, 1, 0.0f)
			.SetDelay(2.0f)
			.SetLoops(-1, LoopType.Restart);


		// Sets the starting pistol visibility directly from the inventory.
		usePistolButton.gameObject.SetActive(inventory.gotPistol);
	}


	/// <summary>
	/// Counts the text up from the number it currently shows; text that isn't a number, such as
	/// "--", counts as 0. The count-up is joined to the grow step, so it fixes when the shrink
	/// starts. For example, money going 10→25 with a 1 s delay waits 1 s, scales up while counting
	/// to 25 until 1.75 s, then shrinks by 1.9 s.
	/// </summary>
	void BindText(IObservable<int> observable, Text text, float initialDelay = 0.0f)
	{
		observable
			.Subscribe(newValue =>
			{
				// Because the old value is read from the text on each emission, a change that
				// arrives mid-animation starts from the partly counted number.
				if (!int.TryParse(text.text, out var oldValue))
				{
					oldValue = 0;
				}

				DOTween.Sequence()
                    .AppendInterval(initialDelay)
					.Append (text.transform.DOScale(1.25f, 0.15f))
					.Join   (DOTween.To(value => text.text = value.ToString("#0"), oldValue, newValue, 0.75f))
					.Append (text.transform.DOScale(1.0f, 0.15f));
			})
			.AddTo(this);
	}


	void SetupPanoramaModeButton()
	{
		player
			.ObserveEveryValueChanged(p => p.isCreatingWalkPath)
			.Subscribe(value => { togglePanoramaModeButton.interactable = !value; })
			.AddTo(this);


		// A press maps to true and a release to false, so the merged stream holds whether the
		// button is being held.
		var pointerUps = togglePanoramaModeButton.OnPointerUpAsObservable().Select(_ => false);
		var pointerDowns   = togglePanoramaModeButton.OnPointerDownAsObservable().Select(_ => true);

		// Presses are dropped while the button is not interactable, which is the case while the
		// player is creating a walk path. While the button is held, the Player component is
		// disabled; it is enabled again on release.
		Observable.Merge(pointerDowns, pointerUps)
			.Where(_ => togglePanoramaModeButton.interactable)
			.Do(isDown => player.enabled = !isDown)
			.Subscribe(isDown =>
			{
				if (followModule != null)
				{
					followModule.SetPanoramaMode(isDown);
				}

				SetTileState(isDown);
			})
			.AddTo(this);
	}

	void SetTileState(bool isDown)
	{
		if (tiles == null || highlightables == null)
			return;

		var playerTile = player.GetTile();

		for(var i = 0; i < tiles.Length; i++)
		{
			if (isDown)
			{
				// Tiles with showCount 0 or no animation get one: Default for the player's tile
				// and Combo for all others. Tiles that are already animating keep their animation.
				if (tiles[i].showCount == 0 || tiles[i].currentAnimation == Tile.Animation.None)
				{
					if (tiles[i] == playerTile)
						tiles[i].SetAnimation(Tile.Animation.Default);
					else
						tiles[i].SetAnimation(Tile.Animation.Combo);
				}

				tiles[i].Show();
			}
			else
			{
				// On release only the player's tile is reset to Default before every tile is
				// hidden.
				if (tiles[i] == playerTile)
					tiles[i].SetAnimation(Tile.Animation.Default);

				tiles[i].Hide();
			}
		}

		highlightables.ForEach(h => h.SetOutline(isDown));
	}


	[Button(ButtonSizes.Small), DisableInEditorMode]
	public void PlayBrickCollectedAnimation()
	{
		ItemShowOffMenu.Show()
		               .SetPrefab(brickPrefab)
		               .SetFinalUIPos(() => useBrickButton.transform.position)
		               .DestroyOnEnd(true)
		               .Run();
	}


	/// <summary>
	/// Going dark activates the overlay as the fade starts. Going clear deactivates it only when
	/// the fade ends, then calls onComplete.
	/// </summary>
	public void FadeHudToDark(float duration, TweenCallback onComplete = null)
	{
		FadeHudTo(1.0f, duration, onComplete);
		fadeImage.gameObject.SetActive(true);
	}

	public void FadeHudToClear(float duration, TweenCallback onComplete = null)
	{
		FadeHudTo(0.0f, duration, () => {
			fadeImage.gameObject.SetActive(false);
			onComplete?.Invoke();
		});
	}

	void FadeHudTo(float alpha, float duration, TweenCallback onComplete = null) =>
		fadeImage.DOFade(alpha, duration)
		         .SetEase(Ease.Linear)
		         .OnComplete(onComplete);

	/// <summary>
	/// Gaining or losing focus both leave panorama mode and hide the tiles.
	/// </summary>
	private void OnApplicationFocus(bool hasFocus)
	{
		if (followModule != null)
		{
			followModule.SetPanoramaMode(false);
		}

		SetTileState(false);
	}


	/// <summary>
	/// The back button asks for the same quit confirmation as the quit button.
	/// </summary>
	public override void OnBackPressed()
	{
		TryQuit();
	}



	/// <summary>
	/// Restart and quit each show a confirm dialog with a localized title and act only on a yes.
	/// </summary>
	private void Restart()
	{
		var title = LocalizationService.GetString("YesNo Dialog/restart");

		YesNoDialogMenu.Show(title, sucess => 
		{
			if (sucess)
				gameManager.Restart();
		});
	}


	private void TryQuit()
	{
		var title = LocalizationService.GetString("YesNo Dialog/exit level");

		YesNoDialogMenu.Show(title, sucess => 
		{
			if (sucess)
				gameManager.QuitToMainMenu();
		});
	}
}
