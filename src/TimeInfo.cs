/*
 * Pairs an action label with a Unix time in milliseconds; the constructor sets both, and both stay
 * writable.
 */
namespace APITester
{
    public class TimeInfo
    {
        public TimeInfo(string name, long time)
        {
            actionName = name;
            actionTime = time;
        }
        public string actionName { get; set; }
        public long actionTime { get; set; }
    }
}
