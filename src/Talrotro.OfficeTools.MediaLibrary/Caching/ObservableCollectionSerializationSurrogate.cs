/*
 * Serializes an ObservableCollection<T> as a plain array of its items under a single key. On read
 * it builds a new collection from that array, so only the items themselves are written and
 * restored.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Talrotro.OfficeTools.MediaLibrary.Caching
{
    public class ObservableCollectionSerializationSurrogate<T> : ISerializationSurrogate
    {
        const string _itemsKey = "items";

        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            var col = obj as ObservableCollection<T>;
            T[] colAsArray = new T[col.Count];
            col.CopyTo(colAsArray, 0);
            info.AddValue(_itemsKey, colAsArray);
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            return new ObservableCollection<T>(new List<T>((info.GetValue(_itemsKey, typeof(T[])) as T[])));
        }
    }
}
