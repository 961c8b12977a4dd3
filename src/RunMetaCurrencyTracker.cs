/*
 * Keeps a per-run running total, adding only positive amounts and ignoring zero or negative ones.
 */
namespace Elvinor.FrogeSurvivors
{
    public class RunMetaCurrencyTracker : Singleton<RunMetaCurrencyTracker>
    {
        public int RunTotal { get; private set; }


        public void AddAmount(int a_amount)
        {
            if (a_amount <= 0) { return; }

            RunTotal += a_amount;
        }
    }
}
