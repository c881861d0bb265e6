/*
 * Drives the leaderboard through the menu and a scripted race, reading the rows back from the
 * board's cloned row objects. RaceAndReturn renames the player, runs two laps of the race track
 * and continues from the results. Each test using it therefore lands back at the menu with a new
 * score, saved locally or online as the options chosen beforehand decide. Online scores go to the
 * server that Play starts for each test. Paging, track switching and a failing server are checked
 * through MenuManager's public fields.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LeaderboardTests : Play
{
    /// <summary>
    /// Collects one column's label text per row, in clone order; Unity's null comparison drops
    /// clones already destroyed, so an emptied board gives an empty array.
    /// </summary>
    static string[] Rows(string column)
    {
        return Menu.clones.Where(c => c != null).Select(c => c.transform.Cast<Transform>().First(t => t.name == column).GetComponent<UILabel>().text).ToArray();
    }

    void RaceAndReturn(string name)
    {
        Run("type PlayerName " + name, "click SaveNameButton");
        ToRace();
        Lap();
        Lap();
        // These frames let the results screen appear so ContinueButton exists to click; the final
        // wait lets the menu build the board.
        Engine.RunFrames(160);
        Run("click ContinueButton", "wait 1");
    }

    [Fact]
    public void LocalBoardSavesSortsAndShowsTheScoreAfterARace()
    {
        Run("click LocalOptionCheckbox", "click OptionsOkButton");
        RaceAndReturn("Ann");
        Assert.True(Active("LeaderboardPanel"));
        // Only one local score exists, so each column holds exactly Ann's values, with time and
        // points read from PersistentData.
        Assert.Equal(new[] { "1" }, Rows("labelRank"));
        Assert.Equal(new[] { "Ann" }, Rows("labelUsername"));
        Assert.Equal(new[] { "Kaze GT" }, Rows("labelCar"));
        Assert.Equal(new[] { Data.trackTime }, Rows("labelTime"));
        Assert.Equal(new[] { ((int)Data.trackPoints).ToString() }, Rows("labelPoints"));
        // The saved date is today's, written month first with dashes.
        Assert.Equal(new[] { System.DateTime.Now.ToString("MM-dd-yyyy") }, Rows("labelDate"));
        Run("click RightArrowTracks");
        Assert.Equal("Harbour Loop Reverse", Text("SelectionName"));
        // The reverse track has no scores, so switching to it empties the rows.
        Assert.Empty(Rows("labelRank"));
        // Two more clicks bring back Harbour Loop, so the board's track list wraps after three
        // entries.
        Run("click RightArrowTracks", "click RightArrowTracks");
        Assert.Equal("Harbour Loop", Text("SelectionName"));

        // With auto submit off, the next race asks before saving, and the board stays closed until
        // SubmitYesButton.
        Run("click AutoSubmitOffCheckbox", "click OptionsOkButton", "click CloseLeaderboardButton");
        RaceAndReturn("Bo");
        Assert.True(Active("SubmitScorePanel"));
        Assert.False(Active("LeaderboardPanel"));
        Run("click SubmitYesButton");
        // Names are sorted before comparing because the row order follows the scores each race
        // happened to make; the ranks must still run 1, 2.
        Assert.Equal(new[] { "Ann", "Bo" }, Rows("labelUsername").OrderBy(n => n).ToArray());
        Assert.Equal(new[] { "1", "2" }, Rows("labelRank"));
    }

    [Fact]
    public void LocalScoresAreShownAfterAFreshStartAndKeptByTheNextSave()
    {
        Run("click LocalOptionCheckbox", "click OptionsOkButton");
        RaceAndReturn("Ann");
        // Restart saves the prefs and boots again, so the board must read Ann's score back from
        // the prefs file.
        Restart();
        Run("click LeaderboardButton");
        Assert.Equal(new[] { "Ann" }, Rows("labelUsername"));
        Run("click CloseLeaderboardButton");
        Restart();
        RaceAndReturn("Cy");
        // Cy's save adds to the stored list instead of replacing it.
        Assert.Equal(2, Rows("labelUsername").Length);
        Assert.Contains("Ann", Rows("labelUsername"));
    }

    [Fact]
    public void OnlineScoreIsSubmittedAfterARaceAndShownThroughTheService()
    {
        // Without the local option, the result is submitted to Play's server and the board is
        // filled from it.
        RaceAndReturn("Dee");
        Assert.Equal(new[] { "Dee" }, Rows("labelUsername"));
        Assert.Equal(new[] { "1" }, Rows("labelRank"));
        Assert.Equal(new[] { "Kaze GT" }, Rows("labelCar"));
        Assert.Contains(Engine.Printed, line => line.StartsWith("[Debug.Log] WWW SAVE Ok!"));
        Run("click RightArrowTracks");
        Assert.Empty(Rows("labelRank"));
    }

    [Fact]
    public void OnlinePagesOfTenGoForwardAndBackButNotBeforeTheFirstAndEachTrackStartsAtItsFirst()
    {
        // Saves thirteen scores directly: P1 to P12 on harbour with 100 to 1200 points, and P13
        // alone on the reverse track. Each wait lets that request finish before the next.
        for (int i = 1; i <= 13; i++)
        {
            Data.playerName = "P" + i;
            Data.trackId = i <= 12 ? "harbour" : "harbour_reverse";
            Data.trackPoints = i * 100;
            Menu.SaveOnlineLeaderboard();
            Run("wait 1");
        }
        Run("click LeaderboardButton");
        Assert.Equal(Enumerable.Range(1, 10).Select(i => i.ToString()), Rows("labelRank"));
        // Scores are ranked highest first, so P12 with 1200 tops page one and P2 and P1 fill ranks
        // 11 and 12 on page two.
        Assert.Equal("P12", Rows("labelUsername")[0]);
        Run("click RightArrow");
        Assert.Equal(new[] { "11", "12" }, Rows("labelRank"));
        Assert.Equal(new[] { "P2", "P1" }, Rows("labelUsername"));
        Run("click LeftArrow");
        Assert.Equal("1", Rows("labelRank")[0]);
        // A LeftArrow on the first page keeps startingPoint at 1 and prints nothing, so no new
        // load is logged.
        int printed = Engine.Printed.Count;
        Run("click LeftArrow");
        Assert.Equal(1, Menu.startingPoint);
        Assert.Equal(printed, Engine.Printed.Count);
        // Changing track from page two must start the new track on its first page, which holds
        // only P13.
        Run("click RightArrow", "click RightArrowTracks");
        Assert.Equal(new[] { "1" }, Rows("labelRank"));
        Assert.Equal(new[] { "P13" }, Rows("labelUsername"));

        // Whatever paging happened, switching to local sets startingPoint back to 1 and unchecks
        // online.
        Run("click RightArrow", "wait 1", "click LocalCheckbox");
        Assert.Equal(1, Menu.startingPoint);
        Assert.False(Get<UICheckbox>("OnlineCheckbox").isChecked);
        Run("click OnlineCheckbox");
        // While an online load runs, the local checkbox is disabled and the loading label shows;
        // it is enabled again once the load completes.
        Assert.False(Get<UICheckbox>("LocalCheckbox").enabled);
        Assert.Equal("Loading...", Text("LoadingLabel"));
        Run("wait 1");
        Assert.True(Get<UICheckbox>("LocalCheckbox").enabled);
        Assert.Equal("1", Rows("labelRank")[0]);
    }

    [Fact]
    public void AClosedServiceShowsTheErrorAndTheBoardWorksAgain()
    {
        // Points the service at a loopback port the test expects to be closed, so requests fail.
        Menu.scoreoidUrl = "http://127.0.0.1:1/api/";
        Run("click LeaderboardButton", "wait 1");
        Assert.True(Active("LeaderboardError"));
        // After the failure the board leaves its loading state and re-enables the local checkbox.
        Assert.False(Menu.loading);
        Assert.True(Get<UICheckbox>("LocalCheckbox").enabled);
        Run("click ErrorOkButton", "click RightArrowTracks");
        Assert.Equal("Harbour Loop Reverse", Text("SelectionName"));
        // Changing track after dismissing the error makes another request, which fails and shows
        // the error again.
        Assert.True(Active("LeaderboardError"));
        Run("wait 1", "click LocalCheckbox");
        Assert.True(Get<UICheckbox>("LocalCheckbox").isChecked);
    }
}
