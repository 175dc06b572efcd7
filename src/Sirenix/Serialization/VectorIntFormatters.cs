/*
 * Odin Serializer formatters that store Vector2Int and Vector3Int as consecutive int values. Read
 * must take the values in the same order Write emits them: x, y and then z.
 */
namespace Sirenix.Serialization
{
    using UnityEngine;

    [CustomFormatter]
    public class Vector2IntFormatter : MinimalBaseFormatter<Vector2Int>
    {
        /// <summary>
        /// One int serializer, fetched once per formatter type, handles every component.
        /// </summary>
        private static readonly Serializer<int> Serializer = Sirenix.Serialization.Serializer.Get<int>();

        protected override void Read(ref Vector2Int value, IDataReader reader)
        {
            value.x= Serializer.ReadValue(reader);
            value.y= Serializer.ReadValue(reader);
        }

        protected override void Write(ref Vector2Int value, IDataWriter writer)
        {
            Serializer.WriteValue(value.x, writer);
            Serializer.WriteValue(value.y, writer);
        }
    }

    [CustomFormatter]
    public class Vector3IntFormatter : MinimalBaseFormatter<Vector3Int>
    {
        private static readonly Serializer<int> Serializer = Sirenix.Serialization.Serializer.Get<int>();

        /// <summary>
        /// Reading the components in any other order than Write uses would swap them.
        /// </summary>
        protected override void Read(ref Vector3Int value, IDataReader reader)
        {
            value.x = Serializer.ReadValue(reader);
            value.y = Serializer.ReadValue(reader);
            value.z= Serializer.ReadValue(reader);
        }

        protected override void Write(ref Vector3Int value, IDataWriter writer)
        {
            Serializer.WriteValue(value.x, writer);
            Serializer.WriteValue(value.y, writer);
            Serializer.WriteValue(value.z, writer);
        }
    }
}
