using System;
using System.Collections.Generic;

namespace norviNix
{
    /// <summary>
    /// Data mem vars for an xml file
    /// </summary>
    public class CSaveData
    {
        public int CurrentLevel;
        public float HighScore;
        public CCritter Critter;
        public int CurrentTutorialMsg;
        public float PlayerHealth;
        public List<String> TopScores;
        public List<int> TopScoresInts;
    }
}
