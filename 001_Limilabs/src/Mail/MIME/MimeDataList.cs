/*
 * Holds MIME data parts in insertion order and also indexes them by content id. When a part
 * arrives whose content id is already taken, the part's ContentId is changed to a unique variant
 * before it is indexed, so every indexed id maps to exactly one part.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace Limilabs.Mail.MIME
{
    [Serializable]
    [DebuggerDisplay("Count = {Count}")]
    internal class MimeDataList : IMimeDataReadOnlyCollection
    {
        private readonly List<MimeData> _list = new List<MimeData>();
        private readonly Dictionary<string, MimeBase> _contentIdDictionary = new Dictionary<string, MimeBase>();

        /// <summary>
        /// Returns null for a null id; an id that is not indexed throws KeyNotFoundException from
        /// the dictionary.
        /// </summary>
        public MimeData this[string cid]
        {
            get
            {
                if (cid == null)
                    return null;

                return (MimeData)_contentIdDictionary[cid];
            }
        }

        public MimeData this[int index]
        {
            get
            {
                return _list[index];
            }
        }

        private void AddToContentIdDictionary(MimeBase item)
        {
            if (item.ContentId != null)
            {
                // The new id is written back to the item itself, so a caller holding the part sees
                // the changed ContentId.
                item.ContentId = MakeSureCidIsUnique(item.ContentId);
                _contentIdDictionary.Add(item.ContentId, item);
            }
        }

        /// <summary>
        /// Appends "_1", "_2" and so on to the original id until one is free; if "img" and "img_1"
        /// are taken, "img_2" is returned.
        /// </summary>
        private string MakeSureCidIsUnique(string cid)
        {
            string orginal = cid;
            
            int value = 0;
            while (_contentIdDictionary.ContainsKey(cid))
            {
                value++;
                cid = orginal + "_" + value;
            }

            return cid;
        }

        public void Add(MimeData item)
        {
            AddToContentIdDictionary(item);
            _list.Add(item);
        }

        /// <summary>
        /// The list is filled before the ids are indexed, and the collection is enumerated twice,
        /// once for each step.
        /// </summary>
        public void AddRange(IEnumerable<MimeData> collection)
        {
            _list.AddRange(collection);
            foreach (var data in collection)
            {
                AddToContentIdDictionary(data);
            }
        }

        public void Clear()
        {
            _list.Clear();
            _contentIdDictionary.Clear();
        }

        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        public void ForEach(System.Action<MimeData> action)
        {
            _list.ForEach(action);
        }

        public MimeData Find(System.Predicate<MimeData> predicate)
        {
            return _list.Find(predicate);
        }

        public List<MimeData> ToList()
        {
            var resultList = new List<MimeData>();
            ForEach(resultList.Add);
            return resultList;
        }

        public IEnumerator<MimeData> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
