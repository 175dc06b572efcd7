/*
 * Contract for a texture cache keyed by URL with a memory layer and a local layer; Load emits the
 * texture through a UniRx observable.
 */
using UnityEngine;
using System;
using UniRx;

namespace DynamicPromotion.Cache
{
    public interface IFileCachero
    {
        Texture2D LoadTextureFromMemoryCache(string url);
        Sprite LoadTextureFromMemoryAsSprite(string url);
        IObservable<Texture2D> Load(string url);
        string RemoveUnsafeChars(string url);
        bool ExistOnLocalCache(string url);
        bool ExistInMemoryCache(string url);
    }
}
