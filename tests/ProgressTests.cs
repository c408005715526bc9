/*
 * Saves one profile's progress with the file manager and loads it back, checking that a level's
 * stars and the coin count survive. The scene holds only the build and game managers, so no menu
 * runs.
 */
using UnityEngine;
using Xunit;

public class ProgressTests
{
    [Fact]
    public void ProfileProgressSavedAndLoadedKeepsStarsAndCoins()
    {
        using (new World())
        {
            Engine.RegisterScene("Progress", () => new GameObject("Managers", typeof(BuildManager), typeof(GameManager)));
            Engine.LoadScene("Progress");
            var profil = new Profil(1, "Ala", 1, 2, 2015, Enums.Gender.female);
            var progress = new UserProgress(3, 13);
            progress.UpdateStars(0, 2, 3);
            progress.numberOfCoins = 120;

            UserProgressFilesManager.SaveProfilProgress(profil, progress);
            // The load gets the same two sizes, 3 and 13, that the progress was built with.
            var loaded = UserProgressFilesManager.LoadProfilProgress(profil, 3, 13);

            Assert.Equal(Enums.LevelState.stars_3, loaded.GetStars(0, 2));
            Assert.Equal(120, loaded.numberOfCoins);
        }
    }
}
