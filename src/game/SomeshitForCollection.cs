/*
 * Keeps sprite-keyed resource counts that Unity can serialize. SerializableDictionary copies its
 * entries into parallel key and value lists before serialization and rebuilds itself from them
 * afterwards. ResourceList builds on it with a zero-defaulting indexer, arithmetic and comparison
 * operators that work key by key on copies, and helpers tied to the base resource sprites given by
 * RequiredResourcesList.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Serialization;

namespace game
{
    [Serializable]
    public class SerializableDictionary<TKey, TValue> :
       Dictionary<TKey, TValue>, ISerializationCallbackReceiver
    {

        [SerializeField]
        private List<TKey> keys = new List<TKey>();

        [SerializeField]
        private List<TValue> values = new List<TValue>();

        public SerializableDictionary(int length) : base(length) { }
        // save the dictionary to lists
        public void OnBeforeSerialize()
        {
            keys.Clear();
            values.Clear();
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                // Pairs with a null key or value are not saved, so they are gone after a reload.
                if (pair.Key != null && pair.Value != null)
                {
                    keys.Add(pair.Key);
                    values.Add(pair.Value);
                }
            }
        }

        // load dictionary from lists
        public void OnAfterDeserialize()
        {
            this.Clear();


            // Lists of different lengths throw; otherwise null keys are skipped and a repeated key
            // keeps its first value.
            if (keys.Count != values.Count)
                throw new System.Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", keys.Count, values.Count));

            for (int i = 0; i < keys.Count; i++)
            {
                if (keys[i] != null)
                {
                    if (!this.ContainsKey(keys[i]))
                        this.Add(keys[i], values[i]);
                }
            }
        }
    }

    [Serializable]
    public class ResourceList : SerializableDictionary<Sprite, int>
    {

        /// <summary>
        /// One shared instance built without touching RequiredResourcesList; a change to it is seen
        /// by every holder.
        /// </summary>
        public static ResourceList EmptyResourceList = new ResourceList(0);

        public int this[Sprite key]
        {
            get {
                // A null or destroyed sprite, or an absent key, reads as 0; the setter passes
                // straight to the dictionary, so a null key there throws.
                if (key && ContainsKey(key))
                    return base[key];
                else
                    return 0;
            }
            set {
                base[key] = value;
            }
        }

        ResourceList(int length) : base(length) { }

        public static Sprite[] BaseResources
        {
            get { return RequiredResourcesList.Get().baseResources; }
        }

        public ResourceList() : base(RequiredResourcesList.baseResourceCount) { }

        /// <summary>
        /// Every base sprite starts at 0 so all base keys exist, then res is added by position: {3,
        /// 0, 5} gives the first base sprite 3, the second 0, the third 5.
        /// </summary>
        public ResourceList(int[] res) : this()
        {
            foreach (Sprite sp in BaseResources)
            {
                this[sp] = 0;
            }
            AddBaseResource(res);
        }

        public ResourceList(KeyValuePair<Sprite, int> res) : this()
        {
            foreach (Sprite sp in BaseResources)
            {
                this[sp] = 0;
            }
            AddResource(res.Key, res.Value);
        }

        public void AddResourceList(ResourceList resourceList)
        {
            if (resourceList == null) return;
            foreach (Sprite key in resourceList.Keys)
            {
                if (ContainsKey(key))
                {
                    this[key] += resourceList[key];
                }
                else
                {
                    this[key] = resourceList[key];
                }
            }
        }

        public void AddBaseResource(int[] res)
        {
            // Only the shorter of the two lengths is used; extra entries in res are ignored and
            // zeros add nothing.
            int n = res.Length <= BaseResources.Length ? res.Length : BaseResources.Length;
            for (int i = 0; i < n; i++)
            {
                Sprite sp = BaseResources[i];
                if (res[i] != 0)
                {
                    if (ContainsKey(sp))
                    {
                        this[sp] += res[i];
                    }
                    else
                    {
                        this[sp] = res[i];
                    }
                }
            }

        }

        public Sprite GetFirstResource()
        {
            // Takes the first key with a nonzero count in the dictionary's enumeration order, or
            // null if there is none; GetFirstValue then reads 0, while SetFirstValuse passes null
            // to the setter.
            foreach (Sprite res in Keys)
            {
                if (this[res] != 0)
                    return res;
            }
            return null;
        }

        public void SetFirstValuse(int newValue)
        {
            this[GetFirstResource()] = newValue;
        }

        public int GetFirstValue()
        {
            return this[GetFirstResource()];
        }

        /// <summary>
        /// Keys missing here are stored as negative counts; resourceList must not be null.
        /// </summary>
        public void RemResourceList(ResourceList resourceList)
        {
            foreach (Sprite key in resourceList.Keys)
            {
                if (ContainsKey(key))
                {
                    this[key] -= resourceList[key];
                }
                else
                {
                    this[key] = -resourceList[key];
                }
            }
        }

        public void AddResource(Sprite sprite, int count)
        {
            if (ContainsKey(sprite))
            {
                this[sprite] += count;
            }
            else
            {
                this[sprite] = count;
            }
        }

        public ResourceList Copy()
        {
            // The copy holds the same Sprite references and only the keys the source has.
            var res = new ResourceList();
            res.AddResourceList(this);
            return res;
        }

        public void RemoveNegativeValues()
        {
            // Keys are copied to a list first so the loop does not enumerate the dictionary it
            // writes to.
            foreach (Sprite key in new List<Sprite>(this.Keys))
            {
                if (this[key] < 0)
                {
                    this[key] = 0;
                }
            }
        }

        public void RemovePositiveValues()
        {

            foreach (Sprite key in new List<Sprite>(this.Keys))
            {
                if (this[key] > 0)
                {
                    this[key] = 0;
                }
            }

        }

        public bool IsEmpty()
        {
            foreach (Sprite key in Keys)
            {
                // Sprites whose texture is 1 pixel wide or high are not counted, so a list holding
                // only those reads as empty.
                if ((IsNeedShow(key)) && (this[key] != 0))
                {
                    return false;
                }
            }
            return true;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var pair in this)
            {
                sb.Append(pair.Key.name);
                sb.Append(' ');
                sb.Append(pair.Value);
                sb.Append('\n');
            }
            return sb.ToString();
        }


        public static bool IsNeedShow(Sprite _sprite)
        {
            return (_sprite.texture.height > 1 && _sprite.texture.width > 1);
        }

        public static ResourceList operator +(ResourceList r1, ResourceList r2)
        {
            ResourceList r = r1.Copy();
            r.AddResourceList(r2);
            return r;
        }

        public static ResourceList operator -(ResourceList r1, ResourceList r2)
        {
            ResourceList r = r1.Copy();
            r.RemResourceList(r2);
            return r;
        }

        public static ResourceList operator *(ResourceList r1, ResourceList r2)
        {
            ResourceList r = r1.Copy();

            // Keys of r1 are multiplied by r2's count or zeroed when r2 lacks them; keys only in
            // r2 are left out.
            foreach (Sprite key in r1.Keys)
            {
                if (r2.ContainsKey(key))
                    r[key] *= r2[key];
                else
                    r[key] = 0;
            }
            return r;
        }

        public static ResourceList operator *(ResourceList r1, int mul)
        {
            ResourceList r = r1.Copy();

            foreach (Sprite key in r1.Keys)
            {
                r[key] *= mul;
            }
            return r;
        }

        public static ResourceList operator /(ResourceList r1, int div)
        {
            ResourceList r = r1.Copy();
            foreach (Sprite key in r1.Keys)
            {
                // Integer division truncates toward zero, so 7 becomes 3 and -7 becomes -3; div 0
                // throws when r1 has any key.
                r[key] /= div;
            }
            return r;
        }

        public static bool isBase(Sprite key)
        {
            foreach (Sprite sp in BaseResources)
            {
                if (key == sp) return true;
            }
            return false;
        }

        public static bool operator >=(ResourceList r1, ResourceList r2)
        {
            foreach (Sprite key in r2.Keys)
            {
                // Each key in r2 needs at least that count in r1, absent keys counting 0; keys
                // only in r1 are ignored. {A 5} >= {A 3, B 0} is true but {A 5} >= {B 1} is false,
                // so for some pairs neither >= nor <= holds.
                if (((r1.ContainsKey(key)) ? r1[key] : 0) < r2[key])
                {
                    return false;
                }
            }
            return true;
        }

        public static bool operator <=(ResourceList r1, ResourceList r2)
        {
            return r2 >= r1;
        }

    }
}
