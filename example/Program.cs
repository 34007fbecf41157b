using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part of starting the game: builds the menu and Game scenes in code, takes typed clicks
/// and runs frames.
/// </summary>
public static class Program
{
    public static Button startButton;
    public static TicTacToeManager game;

    /// <summary>
    /// Puts the two scenes in the build settings, wired as the scene files and the inspector would.
    /// </summary>
    public static void AddScenes()
    {
        SceneManager.buildSettings["Menu"] = () =>
        {
            game = null;
            GameObject menu = new GameObject();
            startButton = menu.AddComponent<Button>();
            startButton.onClick.AddListener(menu.AddComponent<StartButton>().LoadSceneByName);
        };
        SceneManager.buildSettings["Game"] = () =>
        {
            startButton = null;
            game = new GameObject().AddComponent<TicTacToeManager>();
            game.cellButtons = new Button[9];
            for (int i = 0; i < 9; i++)
            {
                GameObject cell = new GameObject();
                cell.AddComponent<Image>();
                game.cellButtons[i] = cell.AddComponent<Button>();
            }
            game.emptySprite = new Sprite();
            game.xSprite = new Sprite();
            game.oSprite = new Sprite();
            game.resultScreen = new GameObject();
            game.resultScreen.AddComponent<Image>();
            game.resultImage = new GameObject(game.resultScreen).AddComponent<Image>();
            game.playAgainButton = new GameObject(game.resultScreen).AddComponent<Button>();
            game.winSprite = new Sprite();
            game.loseSprite = new Sprite();
            game.drawSprite = new Sprite();
        };
    }

    /// <summary>
    /// The board as X, O and . with the green cells in brackets, then the result while it is shown.
    /// </summary>
    public static string Board()
    {
        if (game == null)
            return "Menu: type start to play.";

        string[] cells = game.cellButtons.Select(button =>
        {
            Image image = button.GetComponent<Image>();
            string symbol = image.sprite == game.xSprite ? "X" : image.sprite == game.oSprite ? "O" : ".";
            return image.color.Equals(Color.green) ? "[" + symbol + "]" : " " + symbol + " ";
        }).ToArray();
        string board = string.Join("\n", Enumerable.Range(0, 3).Select(row => string.Concat(cells.Skip(row * 3).Take(3))));
        if (!game.resultScreen.activeSelf)
            return board;

        Sprite shown = game.resultImage.sprite;
        string result = shown == game.winSprite ? "Win" : shown == game.loseSprite ? "Lose" : "Draw";
        float background = game.resultScreen.GetComponent<Image>().color.a;
        return board + FormattableString.Invariant($"\n{result}: result image alpha {game.resultImage.color.a:F2}, background alpha {background:F2}");
    }

    private static void Main()
    {
        AddScenes();
        SceneManager.LoadScene("Menu");
        Console.WriteLine("Type start, a cell from 0 to 8 (row by row from the top left) or again; end with Ctrl+D.");
        while (true)
        {
            Console.WriteLine(Board());
            Console.Write("> ");
            string line = Console.ReadLine()?.Trim();
            if (line == null)
                break;

            if (line == "start")
                startButton?.Click();
            else if (line == "again")
                game?.playAgainButton.Click();
            else if (int.TryParse(line, out int cell) && cell >= 0 && cell < 9)
                game?.cellButtons[cell].Click();

            // 1.5 s of frames at 60 a second: the computer's move 0.5 s later, then the result's fade.
            for (int frame = 0; frame < 90; frame++)
                MonoBehaviour.RunFrame(1f / 60f);
        }
    }
}
