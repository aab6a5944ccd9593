/*
 * Declares a contract for test statistics objects with a single Reset method.
 */
namespace Drameren.AutoTests
{
    public interface ITestStatInfo
    {
        void Reset();
    }
}
