/*
 * Runs a tic-tac-toe round between a human and a computer opponent on a nine-cell board. Cell
 * clicks call OnCellClicked, which places the human mark, checks for an end, then schedules AIMove
 * half a second later. AIMove picks a cell through GetBestMove and runs the same end check.
 * CheckGameOver sets gameOver, shows the result screen, fades it in through a coroutine and
 * highlights a winning line. PlayAgain and Start both reset through InitializeGame, and all
 * methods share gameBoard, isPlayerTurn and gameOver.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TicTacToeManager : MonoBehaviour
{
    [Header("Настройки")]
    public float fadeDuration = 0.5f;

    /// <summary>
    /// Cell values: 0 is empty, 1 is the human (X), 2 is the computer (O); index runs row by row, 0
    /// top-left to 8 bottom-right.
    /// </summary>
    private int[] gameBoard = new int[9];
    private bool isPlayerTurn = true;
    /// <summary>
    /// CheckGameOver compares a winning line's value with this to choose Win or Lose.
    /// </summary>
    private int playerSymbol = 1;

    [Header("Игровые элементы")]
    public Button[] cellButtons;
    public Sprite xSprite;
    public Sprite oSprite;
    public Sprite emptySprite;

    [Header("Экран результатов")]
    public GameObject resultScreen;
    public Image resultImage;
    public Button playAgainButton;
    public Sprite winSprite;
    public Sprite loseSprite;
    public Sprite drawSprite;

    /// <summary>
    /// Once true, clicks and pending computer moves are ignored until InitializeGame clears it.
    /// </summary>
    private bool gameOver = false;

    private enum ResultType { Win, Lose, Draw }

    private void Start()
    {
        InitializeGame();

        // Подписываем кнопки на события
        for (int i = 0; i < cellButtons.Length; i++)
        {
            // Each listener captures its own copy; capturing i directly would give every button
            // the loop's final value.
            int cellIndex = i;
            cellButtons[i].onClick.AddListener(() => OnCellClicked(cellIndex));
            UpdateCellVisual(i, 0);
        }

        // Подписываем кнопку "Сыграть снова"
        if (playAgainButton != null)
        {
            playAgainButton.onClick.AddListener(PlayAgain);
        }

        // Устанавливаем начальное состояние экрана результатов
        if (resultScreen != null)
        {
            resultScreen.SetActive(false);
        }
    }

    void InitializeGame()
    {
        // Halts a fade still running from the previous round so it stops writing result-screen
        // colors.
        StopAllCoroutines();

        for (int i = 0; i < gameBoard.Length; i++)
        {
            gameBoard[i] = 0;
            cellButtons[i].interactable = true;
            UpdateCellVisual(i, 0);
            // Clears the green tint HighlightWinningLine leaves on a winning line.
            cellButtons[i].GetComponent<Image>().color = Color.white;
        }

        isPlayerTurn = true;
        gameOver = false;
        playerSymbol = 1;

        HideResultScreen();
    }

    /// <summary>
    /// Values other than 0, 1 or 2 leave the sprite unchanged.
    /// </summary>
    void UpdateCellVisual(int index, int player)
    {
        Image cellImage = cellButtons[index].GetComponent<Image>();

        switch (player)
        {
            case 0:
                cellImage.sprite = emptySprite;
                break;
            case 1:
                cellImage.sprite = xSprite;
                break;
            case 2:
                cellImage.sprite = oSprite;
                break;
        }
    }

    private void OnCellClicked(int index)
    {
        // Blocks clicks during the computer's delay, on occupied cells and after the round ends.
        if (!isPlayerTurn || gameBoard[index] != 0 || gameOver)
            return;

        MakeMove(index, playerSymbol);

        if (!CheckGameOver())
        {
            isPlayerTurn = false;
            // isPlayerTurn stays false during the 0.5 second wait, so further clicks are rejected
            // until AIMove hands the turn back.
            Invoke("AIMove", 0.5f);
        }
    }

    void AIMove()
    {
        // Skips the move if the round ended or was reset before the delayed call fired.
        if (gameOver)
            return;

        int aiMove = GetBestMove();
        MakeMove(aiMove, 2);

        if (!CheckGameOver())
        {
            isPlayerTurn = true;
        }
    }

    /// <summary>
    /// Chooses in priority order: a winning cell, a cell that blocks the human, the center, the
    /// first free corner (0, 2, 6, 8), then any free cell.
    /// </summary>
    int GetBestMove()
    {
        // 1. Проверяем, может ли ИИ победить на этом ходу
        for (int i = 0; i < gameBoard.Length; i++)
        {
            if (gameBoard[i] == 0)
            {
                // Each trial mark is undone before returning or moving on, so the board is left as
                // it was.
                gameBoard[i] = 2;
                if (CheckWinForPlayer(2))
                {
                    gameBoard[i] = 0;
                    return i;
                }
                gameBoard[i] = 0;
            }
        }

        // 2. Проверяем, нужно ли блокировать игрока
        for (int i = 0; i < gameBoard.Length; i++)
        {
            if (gameBoard[i] == 0)
            {
                // Placing the human's mark here finds a cell where the human would complete a line
                // next turn.
                gameBoard[i] = 1;
                if (CheckWinForPlayer(1))
                {
                    gameBoard[i] = 0;
                    return i;
                }
                gameBoard[i] = 0;
            }
        }

        // 3. ИИ берет центр
        if (gameBoard[4] == 0)
            return 4;

        // 4. ИИ берет угол
        int[] corners = { 0, 2, 6, 8 };
        foreach (int corner in corners)
        {
            if (gameBoard[corner] == 0)
                return corner;
        }

        // 5. Любая свободная клетка
        int randomMove;
        // Ends because AIMove runs only after CheckGameOver found the board not full, so a free
        // cell exists.
        do
        {
            randomMove = Random.Range(0, gameBoard.Length);
        } while (gameBoard[randomMove] != 0);

        return randomMove;
    }

    /// <summary>
    /// True when any of the eight lines holds three of the given value.
    /// </summary>
    bool CheckWinForPlayer(int player)
    {
        int[,] winConditions = new int[,]
        {
            {0, 1, 2}, {3, 4, 5}, {6, 7, 8}, // строки
            {0, 3, 6}, {1, 4, 7}, {2, 5, 8}, // столбцы
            {0, 4, 8}, {2, 4, 6}             // диагонали
        };

        for (int i = 0; i < winConditions.GetLength(0); i++)
        {
            int a = winConditions[i, 0];
            int b = winConditions[i, 1];
            int c = winConditions[i, 2];

            if (gameBoard[a] == player && gameBoard[b] == player && gameBoard[c] == player)
            {
                return true;
            }
        }
        return false;
    }

    void MakeMove(int index, int player)
    {
        gameBoard[index] = player;
        cellButtons[index].interactable = false;
        UpdateCellVisual(index, player);
    }

    bool CheckGameOver()
    {
        int[,] winConditions = new int[,]
        {
            {0, 1, 2}, {3, 4, 5}, {6, 7, 8}, // строки
            {0, 3, 6}, {1, 4, 7}, {2, 5, 8}, // столбцы
            {0, 4, 8}, {2, 4, 6}             // диагонали
        };

        for (int i = 0; i < winConditions.GetLength(0); i++)
        {
            int a = winConditions[i, 0];
            int b = winConditions[i, 1];
            int c = winConditions[i, 2];

            // The nonzero test stops three empty cells from counting as a line.
            if (gameBoard[a] != 0 && gameBoard[a] == gameBoard[b] && gameBoard[a] == gameBoard[c])
            {
                gameOver = true;

                // Example: cells 0, 4, 8 all hold 2, which differs from playerSymbol 1, so the
                // result is Lose.
                bool playerWon = (gameBoard[a] == playerSymbol);
                ShowResultScreen(playerWon ? ResultType.Win : ResultType.Lose);

                HighlightWinningLine(a, b, c);
                return true;
            }
        }

        // Reached only if no line matched, so filling the last cell with a winning move reports a
        // win, not a draw.
        bool boardFull = true;
        for (int i = 0; i < gameBoard.Length; i++)
        {
            if (gameBoard[i] == 0)
            {
                boardFull = false;
                break;
            }
        }

        if (boardFull)
        {
            gameOver = true;
            ShowResultScreen(ResultType.Draw);
            return true;
        }

        return false;
    }

    void ShowResultScreen(ResultType resultType)
    {
        if (resultScreen == null || resultImage == null)
            return;

        resultScreen.SetActive(true);

        switch (resultType)
        {
            case ResultType.Win:
                if (winSprite != null)
                {
                    resultImage.sprite = winSprite;
                }
                break;
            case ResultType.Lose:
                if (loseSprite != null)
                {
                    resultImage.sprite = loseSprite;
                }
                break;
            // With no draw sprite assigned, the lose sprite is shown instead.
            case ResultType.Draw:
                if (drawSprite != null)
                {
                    resultImage.sprite = drawSprite;
                }
                else if (loseSprite != null)
                {
                    resultImage.sprite = loseSprite;
                }
                break;
        }

        if (playAgainButton != null)
        {
            playAgainButton.gameObject.SetActive(true);
            playAgainButton.interactable = true;
        }

        // Runs after the sprite is set, so the chosen image is what fades in.
        StartCoroutine(FadeInResultScreen());
    }

    IEnumerator FadeInResultScreen()
    {
        if (resultImage == null)
            yield break;

        // Both image and panel start fully transparent, whatever color they had before.
        resultImage.color = new Color(1f, 1f, 1f, 0f);
        Image backgroundPanel = resultScreen.GetComponent<Image>();
        if (backgroundPanel != null)
            backgroundPanel.color = new Color(0f, 0f, 0f, 0f);

        float elapsed = 0f;
        while (elapsed < fadeDuration)
        {
            elapsed += Time.deltaTime;
            // Example: fadeDuration 0.5 and elapsed 0.25 give alpha 0.5 and panel alpha 0.35; Lerp
            // clamps, so the last frame reaches 1.
            float alpha = Mathf.Lerp(0f, 1f, elapsed / fadeDuration);
            resultImage.color = new Color(1f, 1f, 1f, alpha);

            if (backgroundPanel != null)
                backgroundPanel.color = new Color(0f, 0f, 0f, alpha * 0.7f);

            yield return null;
        }
    }

    void HideResultScreen()
    {
        if (resultScreen != null)
            resultScreen.SetActive(false);

        // Restores full opacity on the result image.
        if (resultImage != null)
            resultImage.color = new Color(1f, 1f, 1f, 1f);
    }

    void HighlightWinningLine(int a, int b, int c)
    {
        Color highlightColor = Color.green;
        cellButtons[a].GetComponent<Image>().color = highlightColor;
        cellButtons[b].GetComponent<Image>().color = highlightColor;
        cellButtons[c].GetComponent<Image>().color = highlightColor;
    }

    /// <summary>
    /// Hooked to the play-again button in Start; turning the button off ignores repeat clicks until
    /// ShowResultScreen enables it again.
    /// </summary>
    public void PlayAgain()
    {
        if (playAgainButton != null)
        {
            playAgainButton.interactable = false;
        }

        HideResultScreen();
        InitializeGame();
    }
}
