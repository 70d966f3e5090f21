/*
 * Declares job and schedule kinds, both numbered from 1, so 0 is unnamed.
 */
namespace axTrans.Service
{
    public enum axJobType { Translator=1, Schedule }
    public enum axScheduleType { Interval=1, Everyday, SpecificDayOfWeek, SpecificDayOfMonth }
}
