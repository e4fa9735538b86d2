/*
 * Holds the player's lasting state in the static Data and writes it with BinaryFormatter to
 * save.gd under Application.persistentDataPath. Awake loads that file through a binder that admits
 * only an allowed set of types. If the file is missing or unreadable, it starts from a fresh
 * PlayerData. It then picks the UI language from the stored id, or from the device language when
 * none is stored. It saves at once, so a valid file exists afterwards. Callers read and change
 * Data directly, then call Save to persist.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class PlayerController : MonoBehaviour
{
    #region VARIABLE DEFINITION

    /// <summary>
    /// Marked serializable because BinaryFormatter requires it. The constructor gives new-player
    /// values: lives level 1, other upgrades at 0, sounds on, and lang -1, which Awake treats as
    /// not chosen.
    /// </summary>
    [System.Serializable]
    public class PlayerData
    {
        public int coins;
        public int maxScore;
        public int runID;

        public int livesUpgradeLevel;
        public int doubleCoinsUpgradeLevel;
        public int immortalityUpgradeLevel;

        public List<AchievementsController.Achievement> achievements;
        public int achievementsLevel;

        public bool sounds;

        public int lang;
        public bool firstStart;
        

        public PlayerData()
        {
            coins = 0;
            maxScore = 0;
            runID = 0;
        
            livesUpgradeLevel = 1;
            doubleCoinsUpgradeLevel = 0;
            immortalityUpgradeLevel = 0;

            achievements = AchievementsController.createAchievementList();
            achievementsLevel = 1;

            sounds = true;
           
            lang = -1;
            firstStart = true;
        }

        /// <summary>
        /// Copies every field from pd except the achievement list, which is rebuilt fresh; only
        /// achievementsLevel is carried over. Clear runs on the old list first, so anyone still
        /// holding that list sees it emptied.
        /// </summary>
        public void insertResetValues(PlayerData pd)
        {
            coins = pd.coins;
            maxScore = pd.maxScore;
            runID = pd.runID;


            livesUpgradeLevel = pd.livesUpgradeLevel;
            doubleCoinsUpgradeLevel = pd.doubleCoinsUpgradeLevel;
            immortalityUpgradeLevel = pd.immortalityUpgradeLevel;

            achievements.Clear();
            achievements = AchievementsController.createAchievementList();
            achievementsLevel = pd.achievementsLevel;

            sounds = pd.sounds;
            lang = pd.lang;
            firstStart = pd.firstStart;

        }
    }

    /// <summary>
    /// BinaryFormatter asks this binder for every type named in the stream. A name that does not
    /// resolve, or a type that is not allowed, raises SerializationException, which Awake catches
    /// as an unreadable save.
    /// </summary>
    sealed class SaveDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
                throw new SerializationException("Unexpected type in save file: " + typeName);
            return type;
        }

        /// <summary>
        /// Arrays are judged by their element type, and generics only when they are List&lt;T&gt;
        /// with an allowed T. Any other type must be a primitive, enum, string, decimal, DateTime,
        /// TimeSpan or a type from this game's own assembly. For example, int[] passes and any
        /// Dictionary is refused.
        /// </summary>
        static bool IsAllowed(Type type)
        {
            if (type.IsArray)
                return IsAllowed(type.GetElementType());
            if (type.IsGenericType)
            {
                if (type.GetGenericTypeDefinition() != typeof(List<>))
                    return false;
                foreach (Type argument in type.GetGenericArguments())
                {
                    if (!IsAllowed(argument))
                        return false;
                }
                return true;
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(TimeSpan)
                || type.Assembly == typeof(PlayerData).Assembly;
        }
    }
    #endregion

    #region INSTANCE

    public static PlayerController PlayerInstance;

    public static PlayerData Data;
    #endregion

    void Awake()
    {
        // Only the first instance is recorded; a later one still loads and saves but does not
        // replace it.
        if (PlayerInstance == null)
        {
            PlayerInstance = this;
        }

        bool loaded = false;
        try
        {
            // Only SerializationException is caught, so other I/O errors from Load propagate. Data
            // is assigned only after a successful read, so a failed read leaves loaded false.
            loaded = Load();
        }
        catch (SerializationException e)
        {
            Debug.Log("Save Game Unreadable: " + e.Message);
        }

        if (!loaded)
        {
            Debug.Log("Save Game Missing");
            Data = new PlayerData();
        }
        else
        {
            Debug.Log("Save Game Loaded");
        }

        // A stored language id wins. An auto-detected language is not written into Data.lang, so
        // detection runs again on every launch.
        if (Data.lang != -1)
        {
            setLangByID(Data.lang);
        }
        else
        {
            if (Application.systemLanguage == SystemLanguage.English)
            {
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("en");
            }
            else if (Application.systemLanguage == SystemLanguage.German)
            {
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("de");
            }
            else if (Application.systemLanguage == SystemLanguage.French)
            {
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("fr");
            }
            else if (Application.systemLanguage == SystemLanguage.Spanish)
            {
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("es");
            }
            else if (Application.systemLanguage == SystemLanguage.Italian)
            {
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("it");
            }
            else if (Application.systemLanguage == SystemLanguage.Russian)
            {
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("ru");
            }
            else
            {
                // For other system languages the default Android Locale string is read. "pt_BR"
                // must match exactly, while the rest are substring tests in order, so "de_AT"
                // selects German and "ca_ES" selects Spanish.
                AndroidJavaClass localeClass = new AndroidJavaClass("java/util/Locale");
                AndroidJavaObject defaultLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault", new object[0]);
                string langName = defaultLocale.Call<string>("toString", new object[0]);

                if (langName.Equals("pt_BR"))
                {
                    SmartLocalization.LanguageManager.Instance.ChangeLanguage("pt-BR");
                }
                else if (langName.Contains("de"))
                {
                    SmartLocalization.LanguageManager.Instance.ChangeLanguage("de");
                }
                else if (langName.Contains("fr"))
                {
                    SmartLocalization.LanguageManager.Instance.ChangeLanguage("fr");
                }
                else if (langName.Contains("es"))
                {
                    SmartLocalization.LanguageManager.Instance.ChangeLanguage("es");
                }
                else if (langName.Contains("it"))
                {
                    SmartLocalization.LanguageManager.Instance.ChangeLanguage("it");
                }
                else
                {
                    SmartLocalization.LanguageManager.Instance.ChangeLanguage("en");
                }
            }
        }

        // Saving here writes a file right away, replacing one that just failed to load.
        Save();

    }

    /// <summary>
    /// The id to code table is 0 en, 1 de, 2 pt-BR, 3 fr, 4 es, 5 it, and any other value en. This
    /// method does not store langID in Data; it only saves.
    /// </summary>
    public void setLangByID(int langID)
    {
        if (langID == 0)
        {
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("en");
        }
        else if (langID == 1)
        {
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("de");
        }
        else if (langID == 2)
        {
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("pt-BR");
        }
        else if (langID == 3)
        {
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("fr");
        }
        else if (langID == 4)
        {
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("es");
        }
        else if (langID == 5)
        {
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("it");
        }
        else
        {
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("en");
        }
        Save();
    }


    #region LOADING AND SAVING
    public static void Save()
    {
        Debug.Log("Save");

        BinaryFormatter formatter = new BinaryFormatter();
        // File.Create replaces any existing save. Writing needs no binder, because the binder only
        // limits which types are read back.
        FileStream file = File.Create(Application.persistentDataPath + "/save.gd");

        formatter.Serialize(file, Data);
        file.Close();
    }

    /// <summary>
    /// Returns false with Data untouched when no file exists. The binder must be set before
    /// Deserialize to take effect. The finally block closes the stream even when deserialization
    /// throws, and the exception then reaches the caller.
    /// </summary>
    public static bool Load()
    {
        Debug.Log("Load");
        if (File.Exists(Application.persistentDataPath + "/save.gd"))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveDataBinder();
            FileStream file = File.Open(Application.persistentDataPath + "/save.gd", FileMode.Open);

            try
            {
                Data = (PlayerData)formatter.Deserialize(file);
            }
            finally
            {
                file.Close();
            }
            return true;
        }
        return false;
    }
    #endregion

    public List<AchievementsController.Achievement> getAchievements()
    {
        // Returns the list held in Data itself, so changes to it change the saved state.
        return Data.achievements;
    }


}
