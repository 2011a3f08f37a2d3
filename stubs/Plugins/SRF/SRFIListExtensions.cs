// Stand-in for SRF's (StompyRobot) IList extensions, written for this project from its callers.
using System.Collections.Generic;

namespace SRF
{
    public static class SRFIListExtensions
    {
        public static T Random<T>(this IList<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
