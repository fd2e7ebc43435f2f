#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SYBETRO.ChallangeStrings;
#endregion

namespace SYBETRO
{
    /// <summary>
    /// Tracks the challenges during play: unlocks them in the save data, shows a notice for each
    /// new one, and keeps the sonar count, level times and open levels saved.
    /// </summary>
    class Challenges
    {
        #region Fields

        /// <summary>
        /// Seconds the "Challenge Unlocked !" notice stays on screen.
        /// </summary>
        const float NoticeTime = 3.0f;

        /// <summary>
        /// The level windows in the level select; finishing the last level opens no more.
        /// </summary>
        const int MaxWindows = 80;

        SaveLoad saveLoad = new SaveLoad();

        /// <summary>
        /// True once a sonar pulse has been fired on this level.
        /// </summary>
        public bool sonarUsed;

        /// <summary>
        /// Sonar shots fired in all, carried over from the save.
        /// </summary>
        public int sonarCounter;

        /// <summary>
        /// Enemies killed by the sonar pulse that is alive now.
        /// </summary>
        public int enemiesKilled;

        string noticeName;
        float noticeTimer;

        #endregion

        #region Initialization

        /// <summary>
        /// Loads the save so the unlocks and the sonar count carry on from it.
        /// </summary>
        public Challenges()
        {
            saveLoad.LoadRequest();
            sonarCounter = SaveLoad.gameData.sonarCounter;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Unlocks a challenge and saves; a challenge already unlocked is left alone and shows no
        /// notice.
        /// </summary>
        public void Unlock(int challenge)
        {
            if (SaveLoad.gameData.unlocked[challenge])
                return;

            SaveLoad.gameData.unlocked[challenge] = true;
            saveLoad.Save();

            noticeName = DisplayChallenges.getName(challenge);
            noticeTimer = NoticeTime;
        }

        /// <summary>
        /// Stores the sonar count in the save.
        /// </summary>
        public void SaveSonarCounter()
        {
            SaveLoad.gameData.sonarCounter = sonarCounter;
            saveLoad.Save();
        }

        /// <summary>
        /// Opens the window of the level after the one just finished.
        /// </summary>
        public void LevelUnlocked(int level)
        {
            // levelIndex counts the open windows, so the next level's window is open at level + 2.
            int open = Math.Min(level + 2, MaxWindows);

            if (open > SaveLoad.gameData.levelIndex)
            {
                SaveLoad.gameData.levelIndex = open;
                saveLoad.Save();
            }
        }

        /// <summary>
        /// Keeps the better time for a level and saves.
        /// </summary>
        public void SaveTimeComplete(int level, TimeSpan time)
        {
            if (SaveLoad.gameData.SetCompletionTime(level, time))
                saveLoad.Save();
        }

        /// <summary>
        /// Clears the state kept for one level; called at each level load.
        /// </summary>
        public void ResetChallenges()
        {
            sonarUsed = false;
            enemiesKilled = 0;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Counts the notice down, one frame at a time.
        /// </summary>
        public void Update()
        {
            if (noticeTimer > 0)
                noticeTimer -= 1.0f / 60.0f;
        }

        /// <summary>
        /// Draws the notice centred low on the screen, inside the caller's batch; camera is the
        /// batch's world offset.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteFont font, Vector2 screenSize, Vector2 camera)
        {
            if (noticeTimer <= 0)
                return;

            string notice = Challanges.ChallengeUnlocked + "\n" + noticeName;
            Vector2 size = font.MeasureString(notice);
            Vector2 position = camera + new Vector2((screenSize.X - size.X) / 2, screenSize.Y * 0.75f);

            spriteBatch.DrawString(font, notice, position, Color.Gold, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
        }

        #endregion
    }
}
