using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    static void Table(string dir, int track, string name)
    {
        File.WriteAllText(Path.Combine(dir, "results" + track + ".tr"), string.Concat(Enumerable.Range(1, 10).Select(i => name + i + "\n" + (20 + i) + ".5\n" + (300 - i) + "\n")));
    }

    [Fact]
    public void MenuOpensWithTitleWelcomeAndTrackThreeResults()
    {
        using (Game g = new Game(d => Table(d, 3, "Three")))
        {
            string screen = g.Screen;
            Assert.Contains(Game.Menu.BigLet, screen);
            Assert.Contains("Welcome to the competition!", screen);
            Assert.Contains("Box (40, 208, 140, 20) Three1", screen);
            Assert.Contains("Box (185, 208, 65, 20) 21.5", screen);
            Assert.Contains("Box (255, 424, 45, 20) 290", screen);
        }
    }

    [Fact]
    public void TrackButtonChoosesTrackAndReloadsItsTable()
    {
        using (Game g = new Game(d => Table(d, 5, "Five")))
        {
            g.Run("click 5", "frames 1");
            Assert.Equal(4, Game.Menu.colorElement);
            Assert.Contains("Box (535, 172, 18, 18) 5", g.Screen);
            Assert.Contains("Five10", g.Screen);
            // A table of one record leaves the other nine rows empty.
            File.WriteAllText("results6.tr", "Six\n30.5\n200\n");
            g.Run("click 6", "frames 1");
            Assert.Contains("Box (40, 208, 140, 20) Six", g.Screen);
            Assert.DoesNotContain("Five", g.Screen);
        }
    }

    [Fact]
    public void CarButtonsChooseCarsInTheirScreenOrder()
    {
        using (Game g = new Game())
        {
            string[] buttons = { "Bicon2", "Bicon4", "Bicon3", "Bicon" };
            string[] names = { "McLaren MP4", "Porshe Cayenne", "Volkswagen", "Audi AV01" };
            int[] cars = { 3, 1, 2, 4 };
            for (int i = 0; i < 4; i++)
            {
                g.Run("click " + buttons[i], "frames 1");
                Assert.Equal(cars[i], Game.Menu.choosenCar);
                Assert.Contains("Choosen car " + names[i], g.Screen);
            }
        }
    }

    [Fact]
    public void RivalButtonsChooseAndHighlightTheRival()
    {
        using (Game g = new Game())
        {
            string[] buttons = { "UFO4", "UFO3", "UFO1", "UFO2" };
            string[] names = { "Ace", "Proc", "Pupil", "Bromide" };
            for (int i = 0; i < 4; i++)
            {
                g.Run("click " + buttons[i], "frames 1");
                Assert.Equal(i + 1, Game.Menu.choosenUFO);
                Assert.Contains(names[i] + " [IntText]", g.Screen);
                Assert.Equal(3, g.Screen.Split('\n').Count(l => l.Contains("[NudeText]") && names.Any(n => l.Contains(") " + n + " "))));
            }
        }
    }

    [Fact]
    public void NameFieldClearsOnFocusAndTakesTypedText()
    {
        using (Game g = new Game())
        {
            g.Run("focus chatField");
            Assert.Equal("", Game.Menu.NameToEdit);
            // Return leaves the field; on an empty name it takes nothing off.
            g.Run("key Return");
            Assert.Equal("", Game.Menu.NameToEdit);
            Assert.Equal("HLP_", GUI.GetNameOfFocusedControl());
            Assert.Empty(PlayerLoop.errors);
            g.Run("focus chatField", "type Bob");
            Assert.Equal("Bob", Game.Menu.NameToEdit);
            g.Run("focus HLP_", "focus chatField");
            Assert.Equal("Bob", Game.Menu.NameToEdit);
            // On a name it takes off one character.
            g.Run("key Return");
            Assert.Equal("Bo", Game.Menu.NameToEdit);
        }
    }

    [Fact]
    public void HelpShowsStoryThenTacticsThenReturnsToTheMenu()
    {
        using (Game g = new Game())
        {
            g.Run("click HELP");
            Assert.Contains("STORY", g.Screen);
            g.Run("click Page 2", "frames 1");
            Assert.Contains("TACTICS", g.Screen);
            Assert.DoesNotContain("STORY", g.Screen);
            g.Run("click Return", "frames 1");
            Assert.DoesNotContain("TACTICS", g.Screen);
            Assert.Contains("New Game", g.Screen);
        }
    }

    [Fact]
    public void QuitButtonQuitsAndBuyNowOnlyPrintsTheShop()
    {
        using (Game g = new Game())
        {
            Assert.Contains("open url: https://", g.Run("click Buy now!"));
            Assert.False(g.host.finished);
            Assert.Contains("quit", g.Run("click 700 500"));
            Assert.True(g.host.finished);
        }
    }
}
