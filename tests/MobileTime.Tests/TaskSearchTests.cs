/*
 * Opens Task Search and checks the listed tasks for a chosen date, under German culture too. It
 * also checks that a task without time can be deleted while one with time cannot, and that Edit
 * opens Job In with the task's times. Results come from the screen, alerts and the server's task
 * status.
 */
using Xunit;

namespace MobileTime.Tests;

/// <summary>The tasks of a day: list, delete, edit.</summary>
public class TaskSearchTests
{
    /// <summary>Signs in and opens the task search on 15 Jan 2024 (seed: task 102 with time, 103 without).</summary>
    static TestPhone OpenDayWithTwoTasks()
    {
        var t = new TestPhone();
        t.SignIn();
        t.Phone.Tap("Task Search");
        // 15 Jan 2024 holds the seed tasks 102 and 103.
        t.Phone.Type("SearchDate", "2024-01-15");
        return t;
    }

    [Fact]
    public void ADayWithTasksListsThemAndAnotherDayDoesNot()
    {
        using var t = new TestPhone();
        t.SignIn();
        t.Phone.Tap("Task Search");
        Assert.Contains("HVAC maintenance | Acme Corp | 08:00 | 2.5 h", t.Phone.Show());

        t.Phone.Type("SearchDate", "2023-03-01");
        Assert.Contains("(empty)", t.Phone.Show());
        Assert.DoesNotContain("HVAC maintenance", t.Phone.Show());
    }

    [Fact]
    public void OnAGermanPhoneThePickedDayIsSearchedAndItsHoursRead()
    {
        using var t = new TestPhone();
        var card = t.State.TimeCards.Single(c => c.ID == 1002);
        (card.TimeBegin, card.TimeEnd) = (new DateTime(2024, 3, 5, 8, 0, 0), new DateTime(2024, 3, 5, 10, 30, 0));
        t.SignIn();
        t.Phone.Tap("Task Search");
        TestPhone.InCulture("de-DE", () => t.Phone.Type("SearchDate", "2024-03-05"));
        // The pattern accepts either a point or a comma in 2.5, since German culture writes 2,5.
        Assert.Matches(@"Conveyor repair \| Globex Inc \| 08:00 \| 2[.,]5 h", t.Phone.Show());
    }

    [Fact]
    public void DeletingATaskWithoutTimeRemovesIt()
    {
        using var t = OpenDayWithTwoTasks();
        Assert.Contains("Network cabling", t.Phone.Show());
        t.Phone.Tap("Delete Network cabling");

        Assert.Contains(t.Phone.Alerts, a => a.StartsWith("Confirm Delete:"));
        // The deleted task stays on the server with status 1 and drops off the list.
        Assert.Equal(1, t.State.Task(103).TaskStatus);
        Assert.DoesNotContain("Network cabling", t.Phone.Show());
        Assert.Contains("Conveyor repair", t.Phone.Show());
    }

    [Fact]
    public void DeletingATaskWithTimeShowsTheAlertAndKeepsIt()
    {
        using var t = OpenDayWithTwoTasks();
        t.Phone.Tap("Delete Conveyor repair");

        Assert.Contains("Selected Task: This task has time data, it may NOT be deleted. [OK]", t.Phone.Alerts);
        // A task with time keeps status 0.
        Assert.Equal(0, t.State.Task(102).TaskStatus);
        Assert.Contains("Conveyor repair", t.Phone.Show());
    }

    [Fact]
    public void EditingATaskOpensJobInWithItsTimes()
    {
        using var t = OpenDayWithTwoTasks();
        t.Phone.Tap("Edit Conveyor repair");

        var page = t.Phone.Show();
        Assert.Contains("(JobInView)", page);
        Assert.Contains("date StartDate: 2024-01-15", page);
        Assert.Contains("time StartTime: 08:00", page);
    }
}
