/*
 * Records labelled timestamps in call order and prints them along with the span from first to
 * last.
 */
using System;
using System.Collections.Generic;

namespace APITester
{
    public class TimeList
    {
        List<TimeInfo> timeStamps;
        public TimeList() 
        {
            timeStamps = new List<TimeInfo>();
        }

        public void AddItem(string name, bool verbose=false)
        {
            if (verbose)
            {
                Console.WriteLine(name);
            }

            // Wrapping DateTime.Now in a DateTimeOffset applies the local offset, so the stamp is
            // UTC milliseconds since 1970.
            timeStamps.Add(new TimeInfo(name, new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds()));
        }

        public void PrintAll()
        {
            foreach (var item in timeStamps)
            {
                Console.WriteLine($"{item.actionName}: {item.actionTime} (ms)");
            }

            // Needs at least one stamp, or the indexing throws; for example, stamps 1000, 1500 and
            // 4200 give 3200, and a single stamp gives 0.
            long elapsed = timeStamps[timeStamps.Count-1].actionTime - timeStamps[0].actionTime;
            Console.WriteLine($"Elapsed Time: {elapsed}");
        }
    }
}
