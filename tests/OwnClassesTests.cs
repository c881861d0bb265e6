/*
 * Checks three game classes on their own: a checkpoint trigger, the wrong-direction check against
 * the waypoints, and the Crypto round trip used for service queries. Drive places the car and runs
 * frames so each component sees it.
 */
using UnityEngine;
using Xunit;

public class OwnClassesTests : Play
{
    [Fact]
    public void CheckPointIsPassedWhenTheCarEntersItAndNotBefore()
    {
        ToRace();
        CheckPoint east = Get<CheckPoint>("CheckPointEast");
        Drive(50, -20, 0, 0, 5, 50);
        // At z -20 the car is still short of CheckPointEast; at z -5 it is inside.
        Assert.False(east.passed);
        Drive(50, -5, 0, 0, 5, 50);
        Assert.True(east.passed);
    }

    [Fact]
    public void WrongDirectionOnlyAgainstTheWaypointsAndNeverInFreeRide()
    {
        ToRace();
        WrongDirectionChecker checker = Car.GetComponent<WrongDirectionChecker>();
        Drive(0, -30, 90, 10, 0, 5);
        // Lap drives +x along z -30, +z up x 50 and -x along z 30, so only the second and third
        // moves oppose it. Heading -x at z 30 clears the flag again.
        Assert.False(checker.wrongDirection);
        Drive(50, 0, 180, 0, -10, 5);
        Assert.True(checker.wrongDirection);
        Drive(0, 30, 90, 10, 0, 5);
        Assert.True(checker.wrongDirection);
        Drive(0, 30, 270, -10, 0, 5);
        Assert.False(checker.wrongDirection);

        Restart();
        ToRace(1, true);
        Drive(50, 0, 180, 0, -10, 5);
        Assert.False(Car.GetComponent<WrongDirectionChecker>().wrongDirection);
    }

    [Fact]
    public void CryptoGivesBackWhatItTook()
    {
        string query = "api_key=YOUR_SCOREOID_API_KEY&response=json&limit=1,10";
        // The ciphertext must hide the key name, and Decrypt must restore the exact string.
        string secret = Crypto.Encrypt(query);
        Assert.DoesNotContain("api_key", secret);
        Assert.Equal(query, Crypto.Decrypt(secret));
    }
}
