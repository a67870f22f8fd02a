// Stand-in for CustomSaveTx, a community save library: a treatment is a piece of death-persistent save data
// under its own header; registered treatments are looked up by type, and are handed their part when the game
// writes and reads its death-persistent save data.
using System.Collections.Generic;
using System.Linq;

namespace CustomSaveTx
{
    public abstract class DeathPersistentSaveDataTx
    {
        public SlugcatStats.Name slugName;
        /// <summary>The text last loaded for this header.</summary>
        public string origSaveData = "";

        protected DeathPersistentSaveDataTx(SlugcatStats.Name name) { slugName = name; }

        public abstract string header { get; }
        public virtual void LoadDatas(string data) { origSaveData = data; }
        public virtual string SaveToString(bool saveAsIfPlayerDied, bool saveAsIfPlayerQuit) => origSaveData;
        public virtual void ClearDataForNewSaveState(SlugcatStats.Name newSlugName) { origSaveData = ""; }
    }

    public static class DeathPersistentSaveDataRx
    {
        public static readonly List<DeathPersistentSaveDataTx> treatments = new List<DeathPersistentSaveDataTx>();
        public static void AppplyTreatment(DeathPersistentSaveDataTx treatment) => treatments.Add(treatment);
        public static T GetTreatmentOfType<T>() where T : DeathPersistentSaveDataTx => treatments.OfType<T>().FirstOrDefault();

        /// <summary>The treatments' parts of the game's save data, "header&lt;dpB&gt;data&lt;dpA&gt;" each, written with it.</summary>
        internal static string SaveToString(bool saveAsIfPlayerDied, bool saveAsIfPlayerQuit) =>
            string.Concat(treatments.Select(t => t.header + "<dpB>" + t.SaveToString(saveAsIfPlayerDied, saveAsIfPlayerQuit) + "<dpA>"));

        /// <summary>Hands a piece of the game's loaded save data to the treatment of its header; false when none has it.</summary>
        internal static bool LoadDatas(string header, string data)
        {
            DeathPersistentSaveDataTx treatment = treatments.FirstOrDefault(t => t.header == header);
            treatment?.LoadDatas(data);
            return treatment != null;
        }
    }
}
