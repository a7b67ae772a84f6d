using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Iamlcs
{
    /// <summary>
    /// Bilan horaire d'une année pour un membre du personnel (login = suGenID) : pointages (horAir),
    /// absences (conGes, cgsTyp), fermetures (cgsOff) et horaire hebdomadaire (suGenHebdo).
    /// </summary>
    public class YearReport
    {
        /// <summary>
        /// Sum of the twelve month balances; a day with no balance adds zero.
        /// </summary>
        public TimeSpan TimeDifference;
        public List<MonthReport> Months = new List<MonthReport>();

        public YearReport(string login, int year)
        {
            // The same command object runs all four queries, so @login set below stays bound for
            // every one.
            SQL sql = new SQL("AlphaII");
            // L'horaire du jour ouvrable est l'horaire hebdomadaire (suGenHebdo, en heures) divisé par 5 ;
            // suQuo ne sert qu'à désigner le personnel qui pointe (formPointageAdmin).
            sql.Parameters["@login"] = login;
            sql.CommandText = "select suGenHebdo from suGen where suGenID=@login";
            DataTable employee = sql.GetDataTable();
            TimeSpan dailyContract = TimeSpan.Zero;
            // A missing employee row or a null suGenHebdo leaves the daily contract at zero, so
            // weekdays then count only worked and absence time. Example: 38 hours a week gives 38
            // * 60 / 5 = 456 minutes, 7h36 a day.
            if (employee.Rows.Count > 0 && employee.Rows[0]["suGenHebdo"] != DBNull.Value)
                dailyContract = TimeSpan.FromMinutes(Math.Round(Convert.ToDouble(employee.Rows[0]["suGenHebdo"]) * 60 / 5));

            // Each table is read once for the whole year; MonthReport and DayReport then filter
            // the rows in memory by month and day.
            sql.CommandText = "select horMonth,horDay,horTime1,horTime2,horTime3,horTime4 from horAir where horIDsuGen=@login and horYear=" + year;
            DataTable clics = sql.GetDataTable();
            // Start year at or before, end year at or after, so an absence that crosses New Year
            // is read for both years; the per-day date test narrows it.
            sql.CommandText = "select conGesType,conGesYearD,conGesMonthD,conGesDayD,conGesYearF,conGesMonthF,conGesDayF,conGesDuree,conGesComm,cgsTypTexte,cgsTypImage "
                + "from conGes inner join cgsTyp on conGesType=cgsTypID where conGesIDsuGen=@login and conGesYearD<=" + year + " and conGesYearF>=" + year;
            DataTable absences = sql.GetDataTable();
            // Les fermetures prennent le texte et le logo du type 3 (Fermeture)
            sql.CommandText = "select cgsOffMonth,cgsOffDay,cgsTypTexte,cgsTypImage from cgsOff left join cgsTyp on cgsTypID=3 where cgsOffYear=" + year;
            DataTable closings = sql.GetDataTable();

            for (int month = 1; month <= 12; month++)
            {
                // Today is read again for each month and passed down, so every day is compared
                // with the same calendar date as its neighbours in that month.
                MonthReport monthReport = new MonthReport(year, month, clics, absences, closings, dailyContract, DateTime.Today);
                Months.Add(monthReport);
                TimeDifference += monthReport.TimeDifference;
            }
        }
    }

    public class MonthReport
    {
        public int Number;
        public int Year;
        public List<DayReport> Days = new List<DayReport>();
        public TimeSpan TimeDifference;

        /// <summary>
        /// clics : lignes horAir de l'année ; absences : lignes conGes + cgsTyp qui touchent l'année ;
        /// closings : lignes cgsOff de l'année avec cgsTypTexte et cgsTypImage.
        /// </summary>
        public MonthReport(int year, int month, DataTable clics, DataTable absences, DataTable closings, TimeSpan dailyContract, DateTime today)
        {
            Number = month;
            Year = year;
            for (int day = 1; day <= DateTime.DaysInMonth(year, month); day++)
            {
                DateTime date = new DateTime(year, month, day);
                // Only the first horAir row of a given day is used; any later row for the same day
                // is ignored. The same holds for closings below.
                DataRow clic = clics.Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToInt32(r["horMonth"]) == month && Convert.ToInt32(r["horDay"]) == day);
                DataRow closing = closings.Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToInt32(r["cgsOffMonth"]) == month && Convert.ToInt32(r["cgsOffDay"]) == day);
                // Both ends are inclusive, so a one-day absence has the same start and end date. A
                // null or impossible date part throws here.
                DataRow[] dayAbsences = absences.Rows.Cast<DataRow>().Where(r =>
                    new DateTime(Convert.ToInt32(r["conGesYearD"]), Convert.ToInt32(r["conGesMonthD"]), Convert.ToInt32(r["conGesDayD"])) <= date
                    && date <= new DateTime(Convert.ToInt32(r["conGesYearF"]), Convert.ToInt32(r["conGesMonthF"]), Convert.ToInt32(r["conGesDayF"]))).ToArray();
                DayReport dayReport = new DayReport(date, clic, dayAbsences, closing, dailyContract, today);
                Days.Add(dayReport);
                TimeDifference += dayReport.TimeDifference;
            }
        }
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

        /// <summary>
        /// clics : la ligne horAir du jour ou null (horTime1..4 : arrivée, départ pause, retour pause, départ) ;
        /// absences : les lignes conGes + cgsTyp qui couvrent le jour ; closing : la ligne cgsOff du jour ou null.
        /// </summary>
        public DayReport(DateTime date, DataRow clics, DataRow[] absences, DataRow closing, TimeSpan dailyContract, DateTime today)
        {
            Number = date.Day;
            IsWeekEndDay = date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday;
            IsToday = date.Date == today.Date;
            IsNotPassedYet = date.Date > today.Date;

            for (int i = 1; i <= 4; i++)
            {
                DateTime time;
                // A missing row or a value that does not parse gives zero. Zero means "not
                // clocked", so a clock at exactly midnight counts as missing.
                Clics.Add(clics != null && DateTime.TryParse(clics["horTime" + i].ToString(), out time) ? time.TimeOfDay : TimeSpan.Zero);
            }
            IsWithoutPause = Clics[0] > TimeSpan.Zero && Clics[3] > TimeSpan.Zero && Clics[1] == TimeSpan.Zero && Clics[2] == TimeSpan.Zero;
            // Arrival must be before departure; with a pause the four times must not decrease.
            // Example: 08:00, 12:00, 12:30, 16:36 gives a 0h30 pause and 8h06 worked.
            IsValid = Clics[0] > TimeSpan.Zero && Clics[0] < Clics[3]
                && (IsWithoutPause || Clics[1] > TimeSpan.Zero && Clics[0] <= Clics[1] && Clics[1] <= Clics[2] && Clics[2] <= Clics[3]);
            if (IsValid)
            {
                // Without a pause both pause times are zero, so the break is zero.
                BreakTime = Clics[2] - Clics[1];
                WorkingTime = Clics[3] - Clics[0] - BreakTime;
            }

            // Rien ne compte le week-end ; un jour de fermeture n'a pas d'horaire et porte la seule mention Fermeture
            // (les absences qui le couvrent ne s'y ajoutent pas).
            if (!IsWeekEndDay)
            {
                if (closing != null)
                    AddDayOff(closing["cgsTypTexte"].ToString(), TimeSpan.Zero, "", closing["cgsTypImage"].ToString());
                else
                {
                    // A weekday closing leaves ContractTime at zero, so only clocked time counts.
                    // Example: worked 4h00 plus a 3h36 absence against 7h36 gives 0h00.
                    ContractTime = dailyContract;
                    foreach (DataRow absence in absences)
                    {
                        // conGesDuree en minutes, 0 = toute la journée ; une rectification (type 10) compte
                        // ses seules minutes, ajoutées telles quelles (le formulaire n'accepte que des chiffres,
                        // une valeur négative écrite dans la table retirerait donc du temps).
                        int minutes = Convert.ToInt32(absence["conGesDuree"]);
                        // With a 7h36 contract a full-day absence counts 7h36 and 120 minutes
                        // count 2h00. A type 10 entry of 0 adds nothing.
                        TimeSpan duration = minutes == 0 && Convert.ToInt32(absence["conGesType"]) != 10 ? ContractTime : TimeSpan.FromMinutes(minutes);
                        AddDayOff(absence["cgsTypTexte"].ToString(), duration, absence["conGesComm"].ToString(), absence["cgsTypImage"].ToString());
                    }
                }
            }
            // Weekend days never get a day off, so this stays false on Saturday and Sunday.
            IsDayOff = DayOffType.Count > 0;

            // Aucun bilan pour les jours à venir, le week-end et aujourd'hui tant que le pointage n'est pas complet
            if (!IsNotPassedYet && !IsWeekEndDay && !(IsToday && !IsValid))
                TimeDifference = WorkingTime + DayOffDuration.Aggregate(TimeSpan.Zero, (sum, d) => sum + d) - ContractTime;

            WriteMessages(date);
        }

        private void AddDayOff(string type, TimeSpan duration, string comments, string logo)
        {
            DayOffType.Add(type);
            DayOffDuration.Add(duration);
            DayOffComments.Add(comments);
            DayOffLogo.Add(logo);
        }

        /// <summary>
        /// Both texts stay empty on a day with no clock and no day off; callers can test for that.
        /// </summary>
        private void WriteMessages(DateTime date)
        {
            StringBuilder shortText = new StringBuilder();
            StringBuilder text = new StringBuilder();
            string[] labels = { "Arrivée", "Départ pause", "Retour pause", "Départ" };
            for (int i = 0; i < 4; i++)
            {
                if (Clics[i] > TimeSpan.Zero)
                    text.AppendLine(labels[i] + " : " + Clics[i].ToString());
            }
            if (IsValid)
            {
                shortText.AppendLine(Clics[0].ToString(@"hh\:mm") + " - " + Clics[3].ToString(@"hh\:mm"));
                text.AppendLine("Prestations : " + Duration(WorkingTime));
                if (!IsWithoutPause)
                {
                    shortText.AppendLine("Pause " + Duration(BreakTime));
                    text.AppendLine("Pause : " + Duration(BreakTime));
                }
            }
            else if (text.Length > 0)
            {
                shortText.AppendLine("Pointage incomplet");
                text.AppendLine("Pointage incomplet");
            }
            for (int i = 0; i < DayOffType.Count; i++)
            {
                shortText.AppendLine(DayOffType[i]);
                text.AppendLine(DayOffType[i] + " : " + Duration(DayOffDuration[i]) + (DayOffComments[i].Length > 0 ? " (" + DayOffComments[i] + ")" : ""));
            }
            if (text.Length == 0)
                return;
            shortmessage = shortText.ToString().TrimEnd();
            // Duration drops the sign, so it is written here from TimeDifference.
            message = date.ToString("dddd d MMMM yyyy", new CultureInfo("fr-BE")) + "\n" + text
                + "Durée contractuelle : " + Duration(ContractTime) + "\nBilan du jour : " + (TimeDifference < TimeSpan.Zero ? "-" : "+") + Duration(TimeDifference);
        }

        // 7h36, sans signe
        private static string Duration(TimeSpan t)
        {
            t = t.Duration();
            // The cast truncates total hours, so durations past 24 hours stay in hours. Example: 1
            // day 6h05 gives 30h05.
            return (int)t.TotalHours + "h" + t.Minutes.ToString("00");
        }
    }
}
