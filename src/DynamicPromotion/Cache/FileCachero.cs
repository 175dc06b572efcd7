/*
 * Loads textures by URL through three tiers: an in-memory dictionary, files in a folder under
 * persistent data, and a WWW download. Load returns an observable that emits a memory hit at once.
 * Otherwise it runs LoadRoutine as a coroutine, which reads the local file if one exists, or
 * downloads the URL and then writes its bytes to that folder. A Do step stores each loaded texture
 * in memory. The synchronous LoadTextureFromMemoryCache and its Sprite variant read only the
 * dictionary, so they depend on an earlier Load having emitted. Lookup and save both build the
 * file name with RemoveUnsafeChars, so the two paths match.
 */
namespace DynamicPromotion.Cache
{
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System;
	using UnityEngine;
	using DynamicPromotion.Parse;
	using UniRx;
	using System.Text.RegularExpressions;

	public class FileCachero : IFileCachero
	{
		/// <summary>
		/// Local cache folder inside Application.persistentDataPath; CheckFolder creates it when a
		/// load starts.
		/// </summary>
		public static readonly string SAVE_PATH = Path.Combine(Application.persistentDataPath, "cachero");

		private readonly Dictionary<string, Texture2D> cachedTextures;
		private readonly Dictionary<string, IObserver<Texture2D>> cacheInProgress;

		public FileCachero ()
		{
			this.cachedTextures = new Dictionary<string, Texture2D> ();
			this.cacheInProgress = new Dictionary<string, IObserver<Texture2D>> ();
		}

		public Texture2D LoadTextureFromMemoryCache (string url)
		{
			// A null or empty URL quietly yields Unity's shared white texture, with no error
			// logged.
			if (string.IsNullOrEmpty (url))
				return Texture2D.whiteTexture;

			Texture2D texture;
			if (this.cachedTextures.TryGetValue (url, out texture)) {
				return texture;
			} else {
				// On a miss it logs an error and returns the white texture, so the caller never
				// receives null.
				Debug.LogErrorFormat ("Não foi encontrado uma textura com url \"{0}\"", url);
				return Texture2D.whiteTexture;
			}
		}

		public Sprite LoadTextureFromMemoryAsSprite (string url)
		{
			var texture = this.LoadTextureFromMemoryCache (url);
			// Builds a new Sprite on every call, covering the whole texture, with a centred pivot
			// (0.5, 0.5) and 100 pixels per unit.
			return Sprite.Create (
				texture,
				new Rect (0, 0, texture.width, texture.height),
				Vector2.one / 2,
				100);
		}

		public IObservable<Texture2D> Load (string url)
		{

			return Observable.Create <Texture2D>(observer =>
			{
				if(string.IsNullOrEmpty( url ) )
				{
					observer.OnNext( Texture2D.whiteTexture );
					observer.OnCompleted();
					return Disposable.Empty;
				}

				Texture2D texture;
				if (this.cachedTextures.TryGetValue ( url , out texture ))
				{
					observer.OnNext(texture);
					observer.OnCompleted();
					return Disposable.Empty;
				} else
				{
					// The Do step writes the texture into memory before the subscriber sees it, so
					// synchronous reads work from that point on.
					return Observable.FromCoroutine<Texture2D>((IObserver<Texture2D> loadObserver) => this.LoadRoutine(url, loadObserver))
										.Do( loadedTexture => { this.cachedTextures[url] = loadedTexture; Debug.LogFormat("File \"{0}\" ready and cached", url); })
									    .Subscribe( observer );
				}
			});
		}

		IEnumerator LoadRoutine (string url, IObserver<Texture2D> observer)
		{
			this.CheckFolder ();
            bool saveAfterDownload = false;
            string urlToLoad;

            if (ExistOnLocalCache(url))
            {
                Debug.LogFormat("Loading \"{0}\" from local files", url);
                urlToLoad = Path.Combine(SAVE_PATH, RemoveUnsafeChars(url));
            }
            else
            {
                Debug.LogFormat("Downloading file \"{0}\"", url);
                urlToLoad = url;
                saveAfterDownload = true;
            }

			using (WWW www = new WWW (urlToLoad)) {
				yield return www;

				// On error the observer gets OnError and no texture, so nothing is cached in
				// memory or on disk.
				if (string.IsNullOrEmpty(www.error) == false) {
					Debug.LogError (www.error);
					observer.OnError (new Exception( www.error ));
					observer.OnCompleted();
                }else {
					observer.OnNext(www.texture);
					observer.OnCompleted();


                    // Only network downloads are written to disk. A failed write is logged but
                    // does not affect the texture already emitted.
                    if (saveAfterDownload)
                    {
                        try
                        {
                            File.WriteAllBytes(Path.Combine(SAVE_PATH, RemoveUnsafeChars(url)), www.bytes);
                        }catch(Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
				}
			}
		}

		private void CheckFolder ()
		{
			try {
				// Failures are only logged; a later File.WriteAllBytes into a missing folder then
				// fails and is logged too.
				if (!Directory.Exists (SAVE_PATH)) {
					Directory.CreateDirectory (SAVE_PATH);
				}
			} catch (Exception e) {
				Debug.LogError (e);
			}
		}

		public string RemoveUnsafeChars (string url)
		{
			return Regex.Replace (url, "[\\/\\\\:*\"<>|?]", "_");
		}

        public bool ExistOnLocalCache(string url)
        {
            return File.Exists(Path.Combine(SAVE_PATH, RemoveUnsafeChars(url)));
        }

		public bool ExistInMemoryCache(string url)
		{
			return this.cachedTextures.ContainsKey(url);
		}
	}
}
