/*
 * Best and last score records for a level. A new record starts with time at float max, so any real
 * time is lower.
 */
using UnityEngine;

namespace Zalvivo.Data
{
    public class LevelScoreData
    {
        public ScoreData best = new ScoreData();
        public ScoreData last = new ScoreData();
    }

    public class ScoreData
    {
        public float time = float.MaxValue;
        public float score;
        public int stars = 0;
        public bool isSubmitted;
    }
}
