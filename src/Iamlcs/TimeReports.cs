using System;
using System.Collections.Generic;

namespace Iamlcs
{
    public class YearReport
    {
        public TimeSpan TimeDifference;
        public List<MonthReport> Months = new List<MonthReport>();

        public YearReport(string login, int year)
        {
            throw new NotImplementedException();
        }
    }

    public class MonthReport
    {
        public int Number;
        public int Year;
        public List<DayReport> Days = new List<DayReport>();
        public TimeSpan TimeDifference;
    }

    public class DayReport
    {
        public int Number;
        public bool IsWeekEndDay;
        public bool IsNotPassedYet;
        public bool IsToday;
        public bool IsValid;
        public bool IsDayOff;
        public bool IsWithoutPause;
        public List<TimeSpan> Clics = new List<TimeSpan>();
        public TimeSpan WorkingTime;
        public TimeSpan BreakTime;
        public TimeSpan ContractTime;
        public TimeSpan TimeDifference;
        public List<string> DayOffType = new List<string>();
        public List<TimeSpan> DayOffDuration = new List<TimeSpan>();
        public List<string> DayOffComments = new List<string>();
        public List<string> DayOffLogo = new List<string>();
        public string shortmessage = "";
        public string message = "";
    }
}
