/*
 * Holds the promotion payload that Newtonsoft deserializes from JSON; each property reads the key
 * named in its JsonProperty, and ShowInInspector shows it in the Odin inspector.
 */
namespace DynamicPromotion.Parse.Implementation
{
    using Newtonsoft.Json;
    using Sirenix.OdinInspector;
    using UnityEngine;
    using Zenject;

    /// <summary>
    /// default(PromoData) has null strings and zero item counts, and ParsePromotionJson returns
    /// that value for empty JSON.
    /// </summary>
    [System.Serializable]
    public struct PromoData : IPromoData
    {
        [ShowInInspector, JsonProperty("outsideBannerImage")]
        public string outsideBannerImage { get; set; }

        [ShowInInspector, JsonProperty("insideBannerImage")]
        public string insideBannerImage { get; set; }

        [ShowInInspector, JsonProperty("PID_android")]
        public string PID_android { get; set; }

        [ShowInInspector, JsonProperty("PID_iOS")]
        public string PID_iOS { get; set; }

        [ShowInInspector, JsonProperty("items")]
        public PromoItems items { get; set; }

        [ShowInInspector, JsonProperty("titleText")]
        public string titleText { get; set; }

        [ShowInInspector, JsonProperty("bodyText")]
        public string bodyText { get; set; }

        [ShowInInspector, JsonProperty("bodySubText")]
        public string bodySubText { get; set; }

        /// <summary>
        /// Left out of JSON and returns the Android product ID on every platform.
        /// </summary>
        [JsonIgnore]
        public string productID
        {
            get
            {
                return PID_android;
            }
        }
    }

    [System.Serializable]
    public struct PromoItems
    {
        /// <summary>
        /// The call to this() sets every auto-property to its default, which C# requires before a
        /// struct constructor can assign them.
        /// </summary>
        public PromoItems(int bullets, int lifes, int coins) : this()
        {
            this.bullets = bullets;
            this.lifes = lifes;
            this.coins = coins;
        }

        [ShowInInspector] public int bullets { get; set; }
        [ShowInInspector] public int lifes { get; set; }
        [ShowInInspector] public int coins { get; set; }
    }
}
