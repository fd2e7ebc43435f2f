#region Using Statements
using System;
using System.IO;
using System.Xml.Serialization;
#endregion

namespace SYBETRO
{
    /// <summary>
    /// Reads and writes the save file: level times, unlocked challenges, open levels and the sonar
    /// count. The data is one GameData shared by every screen and by Challenges.
    /// </summary>
    public class SaveLoad
    {
        #region Fields

        /// <summary>
        /// The number of challenges.
        /// </summary>
        public const int MaxUnlocked = 12;

        /// <summary>
        /// One completion time for each level file, 0 to 80.
        /// </summary>
        const int MaxLevels = 81;

        /// <summary>
        /// The save data that one game shares; null until LoadRequest has run.
        /// </summary>
        public static GameData gameData;

        #endregion

        #region Properties

        /// <summary>
        /// The save file, in the user's data folder.
        /// </summary>
        public static string SavePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                                                              Environment.SpecialFolderOption.Create),
                                    "SYBETRO", "SaveData.xml");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the save file into gameData; with no file a fresh save is started.
        /// </summary>
        public void LoadRequest()
        {
            if (File.Exists(SavePath))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(GameData));

                using (FileStream stream = File.OpenRead(SavePath))
                {
                    gameData = (GameData)serializer.Deserialize(stream);
                }
            }
            else
            {
                gameData = NewGame();
            }
        }

        /// <summary>
        /// Writes gameData back to the save file.
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SavePath));

            XmlSerializer serializer = new XmlSerializer(typeof(GameData));

            using (FileStream stream = File.Create(SavePath))
            {
                serializer.Serialize(stream, gameData);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A fresh save: no level completed, every challenge locked, the first level open.
        /// </summary>
        static GameData NewGame()
        {
            GameData data = new GameData();

            for (int i = 0; i < MaxLevels; i++)
                data.XmlTimeComplete.Add(TimeSpan.Zero.ToString());

            data.unlocked = new bool[MaxUnlocked];
            data.levelIndex = 1;
            data.sonarCounter = 0;

            return data;
        }

        #endregion
    }
}
