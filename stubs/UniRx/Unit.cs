// Stand-in for UniRx (UniRx.Unit, FrameCountType, CancellationToken): UniRx's own small value types.
using System;
using System.Reactive.Disposables;

namespace UniRx
{
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();
        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
        public static bool operator ==(Unit a, Unit b) => true;
        public static bool operator !=(Unit a, Unit b) => false;
    }

    public enum FrameCountType { Update, FixedUpdate, EndOfFrame }

    /// <summary>
    /// Unlike UniRx's token, this one has no ThrowIfCancellationRequested and no Empty or None
    /// fields.
    /// </summary>
    public struct CancellationToken
    {
        readonly ICancelable source;
        public CancellationToken(ICancelable source) { this.source = source; }
        public bool IsCancellationRequested => source != null && source.IsDisposed;
    }
}
