/*
 * Timed event kinds; Default is 0, so an unset value means Default.
 */
namespace TrollsModel.Rules
{
    public enum TimedEventType
    {
        Default = 0,
        Rebate,
        DoubleOffer,
        Holiday,
    }
}
