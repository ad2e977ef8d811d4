/*
 * Scheduler contract with only an Update step and a Reset call.
 */
namespace Syriren.Simulation
{
    using Syriren.Simulation.Activities;

    public interface IScheduler
    {
        void Update();

        void Reset();
    }
}
