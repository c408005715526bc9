using System.Linq;
using Xunit;
using Xunit.Abstractions;
public class ItemSeeds
{
    readonly ITestOutputHelper o;
    public ItemSeeds(ITestOutputHelper o) { this.o = o; }
    [Fact]
    public void Seeds()
    {
        var t = new ItemTests();
        int fails = 0;
        for (int seed = 1; seed <= 16; seed++)
        {
            foreach (var (n, a) in new (string, System.Action)[] { ("coins", t.ABrokenBlockGivesAMagnetThatPullsACoinAreaInAndTheHudCountsIt), ("weapons", t.BumblebeeLaserBreaksCubesAndBlocksAndTheAntiTurretGunFiresAThreeWayShot), ("zones", t.ZonesChangeSpeedLaneTimeSteeringCockpitAndDepthAndThePortalCarriesTheShip) })
            {
                UnityEngine.Random.InitState(seed);
                try { a(); } catch (System.Exception e) { fails++; o.WriteLine($"seed {seed} {n}: {e.Message.Split('\n')[0]} {e.StackTrace.Split('\n').FirstOrDefault(l => l.Contains("ItemTests.cs"))}"); }
            }
        }
        Assert.Equal(0, fails);
    }
}
