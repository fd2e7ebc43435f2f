using System;
using System.Collections.Generic;
using System.Linq;

namespace SYBETRO
{
    /// <summary>
    /// Serializable save record. XmlTimeComplete holds one TimeSpan string per level, indexed by
    /// level number.
    /// </summary>
    [Serializable]
    public class GameData
    {
        public int sonarCounter; //sonar and Colour Sonar replenish on level reset
        public List<string> XmlTimeComplete
        {
            get { return timeComplete; }
            set { timeComplete = value; }
        }
        public bool[] unlocked;
        public int levelIndex = 0;

        private List<String> timeComplete = new List<string>();// the hold time to compare list 

        /// <summary>
        /// Retrieves the contents of time completion and places them in to a timespan variable (time).
        /// This is then returned via an IENumberator to the game
        /// </summary>
        /// <returns></returns>
        public IEnumerable<TimeSpan> GetCompletionTimes()
        {
            foreach (var item in XmlTimeComplete)
            {
                // A malformed entry throws FormatException here, partway through the enumeration.
                TimeSpan time = TimeSpan.Parse(item);
                yield return time;
            }
        }

        /// <summary>
        /// Returns the content of the time at a certain level specified. 
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public TimeSpan GetCompletionTime(int level)
        {
            if (level >= XmlTimeComplete.Count)
                throw new ArgumentOutOfRangeException();

            return TimeSpan.Parse(XmlTimeComplete[level]);
        }

        /// <summary>
        /// Sets the time to XML if the time currently in the list is less than the time before 
        /// or if the time aka level hasn't been touched yet.... 
        /// </summary>
        /// <param name="level"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public bool SetCompletionTime(int level, TimeSpan time)
        {
            // A stored zero time means the level has not been completed yet, so any new time
            // replaces it.
            if (time < TimeSpan.Parse(XmlTimeComplete[level]) || TimeSpan.Parse(XmlTimeComplete[level]) == TimeSpan.Zero)
            {
                if (level >= XmlTimeComplete.Count)
                {
                    throw new ArgumentOutOfRangeException();
                }
                // Stored with TimeSpan.ToString so the value parses back with TimeSpan.Parse.
                XmlTimeComplete[level] = time.ToString();
                return true;
            }
            return false;
        }
    }
}
