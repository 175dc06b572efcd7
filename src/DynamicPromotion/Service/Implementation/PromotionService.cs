/*
 * Builds promotion state once remote settings are ready. Initialize runs at once or waits for
 * OnLocalDataInitialized. Internal_Initialize parses the promotion JSON if one exists.
 * ProcessPromotion stores the data and preloads the outside banner and then the inside banner
 * through the file cache. It sets hasInitialized and raises OnInitialized only after both loads;
 * with no promotion it does this synchronously.
 */
namespace DynamicPromotion.Service.Implementation
{
	using System;
	using UnityEngine;
	using DynamicPromotion.Cache;
	using DynamicPromotion.Parse;
	using DynamicPromotion.Parse.Implementation;
	using JetBrains.Annotations;
	using Newtonsoft.Json;
	using UniRx;
	using Zenject;

	public class PromotionService : IPromotionService, IInitializable
	{
		public bool hasInitialized { get; private set; }

		public bool hasPromotion
		{
			// Becomes true as soon as the data is stored, before the banners finish loading, so
			// check hasInitialized for readiness.
			get { return this.promotionData != null; }
		}

		[CanBeNull] public IPromoData promotionData { get; private set; }


		private readonly IRemoteSettings remoteSettings;
		private readonly IFileCachero fileCachero;
		public event Action OnInitialized;

		public PromotionService ( IRemoteSettings remoteSettings, IFileCachero fileCachero )
		{
			this.remoteSettings = remoteSettings;
			this.fileCachero = fileCachero;
		}

		public void Initialize()
		{
			if (remoteSettings.isInitialized)
			{
				Internal_Initialize ();
			}else
			{
				remoteSettings.OnLocalDataInitialized += Internal_Initialize;
			}
		}

		void Internal_Initialize ()
		{
			if (this.remoteSettings.hasPromotion)
			{
				// The returned struct is boxed into IPromoData, so it is never null here. Empty
				// JSON gives null image URLs, which Load turns into white textures.
				ProcessPromotion( ParsePromotionJson( remoteSettings.promotionJson ));
			}
			else
			{
				ProcessPromotion(null);
			}
		}

		public void ProcessPromotion([CanBeNull] IPromoData promoData)
		{
			if(promoData!=null)
			{
				this.promotionData = promoData;

				// ContinueWith starts the inside-banner load only after the outside one emits. The
				// Subscribe callback runs only after the inside banner emits a texture.
				fileCachero.Load( promoData.outsideBannerImage )
						   .ContinueWith( _ => fileCachero.Load( promoData.insideBannerImage ) )
						   .Subscribe( _ => 
							{
								Debug.Log("Promotion Service Initialized with promotion");
								this.hasInitialized = true;
								if(this.OnInitialized != null)
									this.OnInitialized();
							});
			}else
			{
				Debug.Log("Promotion Service Initialized Empty");

				this.promotionData = null;
				this.hasInitialized = true;

				if(this.OnInitialized!=null)
					this.OnInitialized();
			}
		}

		public PromoData ParsePromotionJson( string json )
		{
			if(!string.IsNullOrEmpty(json) )
				return JsonConvert.DeserializeObject<PromoData>( json );

			return new PromoData();
		}
	}
}
