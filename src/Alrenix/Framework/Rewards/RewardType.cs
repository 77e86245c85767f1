/*
 * Base class for reward kinds and a reflection-based registry of them. Each subclass names itself
 * through GetRewardType and supplies Flags, EnumString and GrantReward. Reward assets store only
 * the name string. The static helpers scan this assembly for RewardType subclasses, creating an
 * instance of each with Activator.CreateInstance, which needs a public parameterless constructor,
 * to read its name and find a match. SetFlags copies the subclass's flags and enum labels into the
 * serialized fields once.
 */
using System;
using System.Linq;
using UnityEngine;


namespace Alrenix.Framework.Rewards
{
    [Serializable]
    public class RewardType
    {
        [SerializeField]
        string rewardType;
        [SerializeField]
        private int rewardInt;

        /// <summary>
        /// A per-asset copy of the subclass flags; Null means SetFlags has not filled it yet.
        /// </summary>
        [SerializeField]
        public TypeFlags flag = TypeFlags.Null;

        /// <summary>
        /// Values combine as bits; for example ShowAsEnum | ShowNothing equals 80.
        /// </summary>
        [Flags]
        public enum TypeFlags
        {
            Null = 0, // Not initiliased
            UsesSpecialEditor = 1,
            AllowRanges = 2,
            AllowRandom = 4,
            IsBoolean = 8,
            ShowAsEnum = 16,
            ShowAsTime = 32,
            ShowNothing = 64
        }

        [SerializeField]
        public string[] enumString = null;

        [SerializeField]
        public bool isTranslatable = false;

        public int RewardTypeInt
        {
            get { return rewardInt; }
            set { rewardInt = value; }
        }

        public string RewardTypeString
        {
            get { return rewardType; }
            set { rewardType = value; }
        }

        public virtual string GetRewardType { get { return "N/A"; } }
        public virtual TypeFlags Flags { get { return TypeFlags.Null; } }
        public virtual bool IsTranslatable { get { return isTranslatable; } set { isTranslatable = value; } }

        public virtual void GrantReward(Reward reward)
        {
        }

        public virtual string[] EnumString { get { return null; } }

        public virtual void SpecialEditor(Reward input) { }
        public virtual bool IsRewardAvailable(Reward reward)
        {
            return true;
        }

        /// <summary>
        /// Reads the virtual Flags property from a fresh instance, so the subclass override
        /// answers; an unknown name gives Null.
        /// </summary>
        public static TypeFlags GetFlags(string typeString)
        {
            System.Type type = GetTypeFromName(typeString);

            if (type != null)
            {
                var propInfo = type.GetProperty("Flags");

                var o = Activator.CreateInstance(type);

                TypeFlags flags = (TypeFlags)propInfo.GetValue(o, null);

                return flags;
            }

            return TypeFlags.Null;
        }

        public void SetFlags()
        {
            // Runs only while flag is Null, so changing a subclass's Flags later does not reach
            // assets whose flag is already set; a subclass that returns Null is looked up again on
            // every call.
            if (flag == TypeFlags.Null)
            {
                System.Type type = GetTypeFromName(RewardTypeString);

                if (type != null)
                {
                    var o = Activator.CreateInstance(type);

                    flag = ((RewardType)o).Flags;

                    // Enum labels are copied only for ShowAsEnum types.
                    if (((flag & TypeFlags.ShowAsEnum) != 0))
                    {
                        enumString = ((RewardType)o).EnumString;
                    }
                }
            }
        }

        /// <summary>
        /// Built on the first call and then reused for the life of the process; the order follows
        /// Assembly.GetTypes.
        /// </summary>
        static string[] rewardTypesCache = null;
        public static string[] GetRewardTypes()
        {
            if (rewardTypesCache == null)
            {
                var types = typeof(RewardType).Assembly.GetTypes()
                    .Where(type => type.IsSubclassOf(typeof(RewardType)));

                int count = types.Count();

                string[] list = new string[count];

                int i = 0;
                foreach (System.Type t in types)
                {
                    var get = t.GetProperty("GetRewardType");

                    var o = Activator.CreateInstance(t);

                    var name = get.GetValue(o, null).ToString();

                    list[i++] = name;
                }

                rewardTypesCache = list;
                return list;
            }
            else
            {
                return rewardTypesCache;
            }
        }

        /// <summary>
        /// Scans the assembly on every call, creating one instance per subclass, and returns the
        /// first type whose name matches, or null when none does.
        /// </summary>
        public static System.Type GetTypeFromName(string name)
        {
            var types = typeof(RewardType).Assembly.GetTypes()
                .Where(type => type.IsSubclassOf(typeof(RewardType)));

            foreach (System.Type t in types)
            {
                var get = t.GetProperty("GetRewardType");

                var o = Activator.CreateInstance(t);

                var n = get.GetValue(o, null).ToString();

                if (n == name)
                    return t;
            }

            return null;
        }

        /// <summary>
        /// Keeps scanning after a match, so the last subclass with that name decides the result;
        /// returns false when no name matches.
        /// </summary>
        public virtual bool GetIsTranslatable(string name)
        {
            var types = typeof(RewardType).Assembly.GetTypes()
                .Where(type => type.IsSubclassOf(typeof(RewardType)));

            bool value = false;

            foreach (System.Type t in types)
            {
                var get = t.GetProperty("GetRewardType");

                var o = Activator.CreateInstance(t);

                var n = get.GetValue(o, null).ToString();

                if (n == name)
                {
                    object[] needed = { };

                    get = t.GetProperty("IsTranslatable");
                    value = (bool)get.GetValue(o, needed);
                }
            }

            return value;
        }

        public static RewardType GetRewardTypeFromName(string name)
        {
            return (RewardType)Activator.CreateInstance(GetTypeFromName(name));
        }
    }
}
