/*
 * Clocks in and out on the Job In page and checks the server's time cards, mainly their begin and
 * end times. Two tests rerun the same clock-in and clock-out under a time zone whose date differs
 * from the UTC date, and under Thai culture, to show the card keeps the phone's local date. Others
 * check the refusals for a wrong start date and a missing customer, and a customer changed after a
 * job was picked.
 */
using Xunit;

namespace MobileTime.Tests;

/// <summary>Clock in to a job and clock out on the Job In page.</summary>
public class JobInTests
{
    /// <summary>
    /// The date fields are typed in ISO form, for example 2024-01-15.
    /// </summary>
    static string Today => DateTime.Today.ToString("yyyy-MM-dd");

    [Fact]
    public void ClockInForASeedCustomerOpensATimeCardAndTheDashboardShowsInJob()
    {
        using var t = new TestPhone();
        t.SignIn();
        t.ClockInAt("Acme Corp");

        var card = Assert.Single(t.State.TimeCards, c => c.User == "jdoe" && c.TimeEnd == null);
        Assert.Equal("Acme Corp", t.State.CustomerOf(t.State.Task(card.TaskID)).Name);
        // The card begins at today's midnight, so the start time the screen offers by default is
        // 00:00.
        Assert.Equal(DateTime.Today, card.TimeBegin);
        Assert.Contains("[Job: In Job]", t.Phone.Show());
    }

    [Fact]
    public void AStartDateOtherThanTodayIsRefusedAndNothingIsPunched()
    {
        using var t = new TestPhone();
        t.SignIn();
        int cards = t.State.TimeCards.Count;
        t.JobInAt("Acme Corp");
        // Yesterday's date must be refused, and the time-card count must stay as it was.
        t.Phone.Type("StartDate", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
        t.Phone.Tap("Save");

        Assert.Contains("Incorrect Clock in: Please check Start Date/Time to clock in. [Ok]", t.Phone.Alerts);
        Assert.Equal(cards, t.State.TimeCards.Count);
        Assert.Contains("[Save]", t.Phone.Show());
    }

    [Fact]
    public void SavingWithoutACustomerShowsTheAlert()
    {
        using var t = new TestPhone();
        t.SignIn();
        int cards = t.State.TimeCards.Count;
        t.Phone.Tap("Job:");
        t.Phone.Tap("Save");

        Assert.Contains("Incorrect Clock in: Please enter Customer/Location Title. [Ok]", t.Phone.Alerts);
        Assert.Equal(cards, t.State.TimeCards.Count);
    }

    [Fact]
    public void ClockOutClosesTheCardWithTheWorkDone()
    {
        using var t = new TestPhone();
        t.SignIn();
        t.ClockInAt("Acme Corp");
        var card = t.State.TimeCards.Single(c => c.User == "jdoe" && c.TimeEnd == null);

        t.Phone.Tap("Job: In Job");
        t.Phone.Type("EndDate", Today);
        // An end of 01:30 on today's date gives Today + 1.5 hours on the card.
        t.Phone.Type("EndTime", "01:30");
        t.Phone.Type("WorkDone", "Coil cleaned");
        // Lunch picker index 0 is stored as the text "30".
        t.Phone.Pick("Lunch", 0);
        t.Phone.Tap("Save");

        Assert.Equal(DateTime.Today.AddHours(1.5), card.TimeEnd);
        Assert.Equal("Coil cleaned", card.WorkDone);
        Assert.Equal("30", card.Lunch);
        Assert.Contains("[Job: N/A]", t.Phone.Show());
    }

    [Fact]
    public void ClockInAndOutOnTheScreensOwnDatesWhereTheUtcDateIsAnotherDay()
    {
        // A zone whose date differs from the UTC date now: UTC+14 from 10:00 UTC, UTC-12 before 12:00 UTC.
        string tz = Environment.GetEnvironmentVariable("TZ");
        // Etc zone names invert the sign, so Etc/GMT-14 is UTC+14. At 13:00 UTC that is already
        // 03:00 the next day, and at 10:00 UTC, Etc/GMT+12 gives 22:00 the previous day.
        Environment.SetEnvironmentVariable("TZ", DateTime.UtcNow.Hour >= 12 ? "Etc/GMT-14" : "Etc/GMT+12");
        // Clearing the cache makes TimeZoneInfo.Local read TZ again. Without it the new zone would
        // not take effect.
        TimeZoneInfo.ClearCachedData();
        try
        {
            using var t = new TestPhone();
            t.SignIn();
            ClockInAndOutOnTheLocalToday(t);
        }
        finally
        {
            // Both the variable and the cache are restored so later tests run in the machine's own
            // zone.
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void OnAThaiPhoneTheClockInAndOutReachTheServerOnTheirDay()
    {
        using var t = new TestPhone();
        t.SignIn();
        // Thai culture uses the Buddhist calendar by default, so 2024 is written as 2567. The card
        // must still hold the Gregorian today.
        TestPhone.InCulture("th-TH", () => ClockInAndOutOnTheLocalToday(t));
    }

    /// <summary>Clocks in at Acme Corp and out at 01:30 on the dates the screen offers; the card holds the local today.</summary>
    static void ClockInAndOutOnTheLocalToday(TestPhone t)
    {
        t.ClockInAt("Acme Corp");
        var card = Assert.Single(t.State.TimeCards, c => c.User == "jdoe" && c.TimeEnd == null);
        Assert.Equal(DateTime.Today, card.TimeBegin);

        t.Phone.Tap("Job: In Job");
        t.Phone.Type("EndTime", "01:30");
        t.Phone.Tap("Save");
        Assert.Equal(DateTime.Today.AddHours(1.5), card.TimeEnd);
    }

    [Fact]
    public void ChangingTheCustomerAfterPickingAJobClocksInForTheNewCustomer()
    {
        using var t = new TestPhone();
        t.SignIn();
        t.JobInAt("Acme Corp");
        t.Phone.Tap("Search Job");
        t.Phone.Tap("HVAC maintenance");
        t.Phone.Tap("Search Customer");
        // The customer is changed after the job was picked, and the card must follow the new
        // customer.
        t.Phone.Tap("Globex Inc");
        t.Phone.Tap("Save");

        var card = Assert.Single(t.State.TimeCards, c => c.User == "jdoe" && c.TimeEnd == null);
        Assert.Equal("Globex Inc", t.State.CustomerOf(t.State.Task(card.TaskID)).Name);
    }
}
