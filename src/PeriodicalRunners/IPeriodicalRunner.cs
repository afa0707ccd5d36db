/*
 * Unit of work that PeriodicalRunner invokes on each timer tick.
 */
namespace Lantevan.Lss.Common.PeriodicalRunners
{
    public interface IPeriodicalRunner
    {
        void DoWork();
    }
}
