using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Plays the example's scenes as the player would, by clicks and frames; the engine's state is shared, so the
/// tests stay in this one class and run one at a time.
/// </summary>
public class GameTests
{
    private const string EmptyBoard = " .  .  . \n .  .  . \n .  .  . ";

    private static TicTacToeManager StartGame()
    {
        Program.AddScenes();
        SceneManager.LoadScene("Menu");
        Program.startButton.Click();
        Wait(0.125f);
        return Program.game;
    }

    /// <summary>
    /// Runs frames of 0.125 s, a length that adds up exactly.
    /// </summary>
    private static void Wait(float seconds)
    {
        for (float time = 0f; time < seconds; time += 0.125f)
            MonoBehaviour.RunFrame(0.125f);
    }

    /// <summary>
    /// Clicks each cell in turn and waits out the computer's answer.
    /// </summary>
    private static void Play(params int[] cells)
    {
        foreach (int cell in cells)
        {
            Program.game.cellButtons[cell].Click();
            Wait(0.5f);
        }
    }

    [Fact]
    public void StartLoadsTheGameWithAnEmptyBoard()
    {
        TicTacToeManager game = StartGame();

        Assert.All(game.cellButtons, button =>
        {
            Assert.True(button.interactable);
            Assert.Same(game.emptySprite, button.GetComponent<Image>().sprite);
        });
        Assert.False(game.resultScreen.activeSelf);
    }

    [Fact]
    public void ClickPutsXAndIgnoresClicksOutOfTurnOrOnTakenCells()
    {
        TicTacToeManager game = StartGame();

        game.cellButtons[0].Click();
        game.cellButtons[1].Click();
        Assert.Equal(" X  .  . \n .  .  . \n .  .  . ", Program.Board());
        Assert.False(game.cellButtons[0].interactable);

        Wait(0.5f);
        game.cellButtons[4].Click();
        Wait(0.5f);
        Assert.Equal(" X  .  . \n .  O  . \n .  .  . ", Program.Board());
    }

    [Fact]
    public void ComputerAnswersHalfASecondLaterInItsOrder()
    {
        StartGame();

        Program.game.cellButtons[4].Click();
        Wait(0.375f);
        Assert.Equal(" .  .  . \n .  X  . \n .  .  . ", Program.Board());
        Wait(0.125f);
        Assert.Equal(" O  .  . \n .  X  . \n .  .  . ", Program.Board());

        // A corner again, a block of 1-4-7, then centre and corners are full: one of the free cells 3 and 5.
        Play(8, 1, 6);
        Assert.Contains(Program.Board(), new[] { " O  X  O \n O  X  . \n X  O  X ", " O  X  O \n .  X  O \n X  O  X " });

        // The computer completes 1-4-7 rather than block the player's 0-3-6.
        StartGame();
        Play(0, 2, 6);
        Assert.StartsWith(" X [O] X \n . [O] . \n X [O] . \nLose", Program.Board());
    }

    [Fact]
    public void LineOfThreeWinsOrLosesAndFullBoardDraws()
    {
        TicTacToeManager game = StartGame();

        Play(0, 8, 6, 7, 5);
        Assert.Equal(" X  .  O \n O  O  . \n[X][X][X]\nWin: result image alpha 1.00, background alpha 0.70", Program.Board());

        game.playAgainButton.Click();
        Play(4, 1, 3, 2, 8);
        Assert.Equal(" O  X  X \n X  X  O \n O  O  X \nDraw: result image alpha 1.00, background alpha 0.70", Program.Board());

        game.drawSprite = null;
        game.playAgainButton.Click();
        Play(4, 1, 3, 2, 8);
        Assert.Same(game.loseSprite, game.resultImage.sprite);
    }

    [Fact]
    public void ResultScreenFadesIn()
    {
        StartGame();
        Play(0, 8, 6);

        Program.game.cellButtons[7].Click();
        Assert.EndsWith("Win: result image alpha 0.00, background alpha 0.00", Program.Board());
        Wait(0.25f);
        Assert.EndsWith("Win: result image alpha 0.50, background alpha 0.35", Program.Board());
        Wait(0.25f);
        Assert.EndsWith("Win: result image alpha 1.00, background alpha 0.70", Program.Board());
    }

    [Fact]
    public void PlayAgainStartsANewRoundWithXFirst()
    {
        TicTacToeManager game = StartGame();
        // Without an empty-cell sprite a new round must still clear the X and O images.
        game.emptySprite = null;
        Play(0);
        game.playAgainButton.Click();
        Assert.Equal(" X  .  . \n .  O  . \n .  .  . ", Program.Board());

        // The computer wins in the last frame, so its result is still fading in.
        Play(2, 6);
        game.playAgainButton.Click();
        Wait(0.125f);
        Assert.Equal(EmptyBoard, Program.Board());
        Assert.Equal(1f, game.resultImage.color.a);
        Assert.All(game.cellButtons, button => Assert.True(button.interactable));

        game.cellButtons[4].Click();
        Assert.Equal(" .  .  . \n .  X  . \n .  .  . ", Program.Board());
    }
}
