/*
 * Tests MonthReport and its DayReport entries. They are built from three DataTables shaped like
 * the clocking, absence and closing rows, plus a daily contract and a fixed today, so results
 * never depend on the real clock. Day builds the whole March 2025 report each time and returns one
 * day, so every day is judged inside its month. The tests trace how working time, contract time,
 * absences, closings, weekends and today combine into TimeDifference, and check that the month
 * total is the sum of its days.
 */
using System;
using System.Data;
using System.Linq;
using Iamlcs;
using Xunit;

namespace torriVan.Tests
{
    // Mars 2025 : le 3 est un lundi ; "aujourd'hui" est le jeudi 20 ; contrat 38 h/semaine = 7h36 par jour.
    public class TimeReportsTests
    {
        static readonly DateTime Today = new DateTime(2025, 3, 20);
        /// <summary>
        /// 456 minutes is 7h36, one fifth of the 38-hour week.
        /// </summary>
        static readonly TimeSpan Contract = TimeSpan.FromMinutes(456);
        static TimeSpan T(string s) => TimeSpan.Parse(s);

        /// <summary>
        /// The time cells are strings in the order arrival, break start, break end, departure. A
        /// null cell is stored as DBNull, which is how the tests mark a missing clocking.
        /// </summary>
        static DataTable Clics(params object[][] rows)
        {
            DataTable t = new DataTable();
            foreach (string c in new[] { "horMonth", "horDay", "horTime1", "horTime2", "horTime3", "horTime4" })
                t.Columns.Add(c, c.StartsWith("horTime") ? typeof(string) : typeof(int));
            foreach (object[] r in rows) t.Rows.Add(r);
            return t;
        }

        // type, début (mois, jour), fin (mois, jour), durée en minutes, commentaire
        static DataTable Absences(params object[][] rows)
        {
            DataTable t = new DataTable();
            foreach (string c in new[] { "conGesType", "conGesYearD", "conGesMonthD", "conGesDayD", "conGesYearF", "conGesMonthF", "conGesDayF", "conGesDuree" })
                t.Columns.Add(c, typeof(int));
            foreach (string c in new[] { "conGesComm", "cgsTypTexte", "cgsTypImage" })
                t.Columns.Add(c);
            string[][] types = { new[] { "1", "Congé", "conge" }, new[] { "10", "Rectification par le chef de section", "rectification" } };
            foreach (object[] r in rows)
            {
                // The type code selects its label and image. Start and end years are always 2025.
                string[] type = types.First(x => x[0] == r[0].ToString());
                t.Rows.Add(r[0], 2025, r[1], r[2], 2025, r[3], r[4], r[5], r[6], type[1], type[2]);
            }
            return t;
        }

        static DataTable Closings(params int[] days)
        {
            DataTable t = new DataTable();
            t.Columns.Add("cgsOffMonth", typeof(int));
            t.Columns.Add("cgsOffDay", typeof(int));
            t.Columns.Add("cgsTypTexte");
            t.Columns.Add("cgsTypImage");
            // Every closing is placed in March with the same label and image.
            foreach (int d in days) t.Rows.Add(3, d, "Fermeture", "conge");
            return t;
        }

        /// <summary>
        /// Days is zero-based, hence day - 1. Missing tables default to empty ones.
        /// </summary>
        static DayReport Day(int day, DataTable clics = null, DataTable absences = null, DataTable closings = null)
            => new MonthReport(2025, 3, clics ?? Clics(), absences ?? Absences(), closings ?? Closings(), Contract, Today).Days[day - 1];

        [Fact]
        public void Full_day_with_pause_counts_work_less_break_against_the_contract()
        {
            // Tuesday 4 March: (12:00 − 08:00) + (16:30 − 12:30) = 8h00 of work and a 0h30 break,
            // and 8h00 − 7h36 = +0h24.
            DayReport d = Day(4, Clics(new object[] { 3, 4, "08:00:00", "12:00:00", "12:30:00", "16:30:00" }));
            Assert.True(d.IsValid);
            Assert.False(d.IsWithoutPause);
            Assert.Equal(new[] { T("08:00"), T("12:00"), T("12:30"), T("16:30") }, d.Clics);
            Assert.Equal(T("00:30"), d.BreakTime);
            Assert.Equal(T("08:00"), d.WorkingTime);
            Assert.Equal(Contract, d.ContractTime);
            Assert.Equal(T("00:24"), d.TimeDifference);
            Assert.Equal("08:00 - 16:30\nPause 0h30", d.shortmessage.Replace("\r", ""));
            Assert.Contains("Bilan du jour : +0h24", d.message);
        }

        [Fact]
        public void Day_without_pause_counts_arrival_to_departure()
        {
            // With both break cells null, work runs from arrival to departure: 15:00 − 08:00 =
            // 7h00, and 7h00 − 7h36 = −0h36.
            DayReport d = Day(4, Clics(new object[] { 3, 4, "08:00:00", null, null, "15:00:00" }));
            Assert.True(d.IsValid && d.IsWithoutPause);
            Assert.Equal(TimeSpan.Zero, d.BreakTime);
            Assert.Equal(T("07:00"), d.WorkingTime);
            Assert.Equal(T("-00:36"), d.TimeDifference);
        }

        [Theory]
        [InlineData("08:00:00", "12:00:00", "12:30:00", null)]        // pas de départ
        [InlineData("08:00:00", "12:00:00", null, "16:30:00")]        // pause non terminée
        [InlineData("08:00:00", "12:30:00", "12:00:00", "16:30:00")]  // retour avant le départ en pause
        [InlineData("16:30:00", null, null, "08:00:00")]              // départ avant l'arrivée
        public void Incomplete_day_counts_no_work_but_today_waits(string t1, string t2, string t3, string t4)
        {
            // Any of these shapes makes a past day invalid. It counts no work and owes the whole
            // contract, while the same clicks on the 20th (today) leave the difference at zero.
            DayReport past = Day(4, Clics(new object[] { 3, 4, t1, t2, t3, t4 }));
            Assert.False(past.IsValid);
            Assert.Equal(TimeSpan.Zero, past.WorkingTime);
            Assert.Equal(-Contract, past.TimeDifference);
            Assert.Equal("Pointage incomplet", past.shortmessage.Trim());

            DayReport today = Day(20, Clics(new object[] { 3, 20, t1, t2, t3, t4 }));
            Assert.True(today.IsToday);
            Assert.Equal(TimeSpan.Zero, today.TimeDifference);
        }

        [Fact]
        public void Whole_day_absence_covers_the_contract_and_two_hours_add_to_the_work()
        {
            // A duration of 0 marks a whole-day absence. Its duration is the contract, so the day
            // balances to zero.
            DayReport whole = Day(5, absences: Absences(new object[] { 1, 3, 5, 3, 5, 0, "vacances" }));
            Assert.True(whole.IsDayOff);
            Assert.Equal(new[] { "Congé" }, whole.DayOffType);
            Assert.Equal(new[] { Contract }, whole.DayOffDuration);
            Assert.Equal(new[] { "vacances" }, whole.DayOffComments);
            Assert.Equal(new[] { "conge" }, whole.DayOffLogo);
            Assert.Equal(TimeSpan.Zero, whole.TimeDifference);

            // Here 2h of absence is added to 13:40 − 08:00 = 5h40, and 7h40 − 7h36 = +0h04.
            DayReport part = Day(5, Clics(new object[] { 3, 5, "08:00:00", null, null, "13:40:00" }),
                Absences(new object[] { 1, 3, 5, 3, 5, 120, "" }));
            Assert.Equal(new[] { T("02:00") }, part.DayOffDuration);
            Assert.Equal(T("00:04"), part.TimeDifference);
        }

        [Fact]
        public void Closing_day_has_no_contract_and_shows_only_the_closing()
        {
            // The absence from the 5th to the 7th covers the 6th, but the closing replaces it.
            // Only Fermeture shows, with zero duration and zero contract, so the 1h worked gives
            // +1h00.
            DayReport d = Day(6, Clics(new object[] { 3, 6, "09:00:00", null, null, "10:00:00" }),
                Absences(new object[] { 1, 3, 5, 3, 7, 0, "" }), Closings(6));
            Assert.Equal(TimeSpan.Zero, d.ContractTime);
            Assert.Equal(new[] { "Fermeture" }, d.DayOffType);
            Assert.Equal(new[] { TimeSpan.Zero }, d.DayOffDuration);
            Assert.Equal(T("01:00"), d.TimeDifference);
        }

        [Fact]
        public void Weekend_and_days_to_come_count_nothing()
        {
            DataTable absences = Absences(new object[] { 1, 3, 7, 3, 25, 0, "" });
            // On Saturday the 8th, the 4h worked is recorded but there is no contract and the
            // absence is not applied, so the difference stays zero.
            DayReport saturday = Day(8, Clics(new object[] { 3, 8, "08:00:00", null, null, "12:00:00" }), absences);
            Assert.True(saturday.IsWeekEndDay);
            Assert.Equal(T("04:00"), saturday.WorkingTime);
            Assert.Equal(TimeSpan.Zero, saturday.ContractTime);
            Assert.False(saturday.IsDayOff);
            Assert.Equal(TimeSpan.Zero, saturday.TimeDifference);

            // Monday the 24th is after today. It shows the absence, but a day to come adds
            // nothing.
            DayReport monday = Day(24, absences: absences);
            Assert.True(monday.IsNotPassedYet && monday.IsDayOff);
            Assert.Equal(TimeSpan.Zero, monday.TimeDifference);
        }

        [Fact]
        public void Rectification_adds_its_minutes_and_never_a_whole_day()
        {
            DataTable clics = Clics(new object[] { 3, 4, "08:00:00", null, null, "15:00:00" });
            // Type 10 adds its minutes as work: 7h00 + 1h30 − 7h36 = +0h54. With 0 it does not
            // cover the whole day, so the day stays at −0h36. With −30 it subtracts: 6h30 − 7h36 =
            // −1h06.
            Assert.Equal(T("00:54"), Day(4, clics, Absences(new object[] { 10, 3, 4, 3, 4, 90, "oubli" })).TimeDifference);
            Assert.Equal(T("-00:36"), Day(4, clics, Absences(new object[] { 10, 3, 4, 3, 4, 0, "" })).TimeDifference);
            Assert.Equal(T("-01:06"), Day(4, clics, Absences(new object[] { 10, 3, 4, 3, 4, -30, "" })).TimeDifference);
        }

        [Fact]
        public void Month_sums_its_days()
        {
            // Days 1, 2, 8, 9, 15 and 16 are weekends, 5–14 are absence, the 17th is closed, and
            // the 20th is today. Days after the 20th have not come yet.
            MonthReport m = new MonthReport(2025, 3,
                Clics(new object[] { 3, 3, "08:00:00", "12:00:00", "12:30:00", "16:30:00" },   // +0h24
                      new object[] { 3, 4, "08:00:00", null, null, "15:00:00" },               // -0h36
                      new object[] { 3, 20, "08:00:00", null, null, null }),                  // aujourd'hui, incomplet : 0
                Absences(new object[] { 1, 3, 5, 3, 14, 0, "" }),                               // 5 au 14 : congé (0)
                Closings(17), Contract, Today);                                                // 17 : fermeture (0)
            Assert.Equal(3, m.Number);
            Assert.Equal(31, m.Days.Count);
            // restent sans pointage ni absence : 18 et 19 mars
            Assert.Equal(T("00:24") + T("-00:36") - Contract - Contract, m.TimeDifference);
            // The month total must equal the sum of its days' TimeDifference values.
            Assert.Equal(m.Days.Aggregate(TimeSpan.Zero, (s, d) => s + d.TimeDifference), m.TimeDifference);
        }
    }
}
