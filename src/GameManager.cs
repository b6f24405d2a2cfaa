/*
 * Controls how a run starts, restarts and revives. A click while the player has not started begins
 * the game, unless the advertisement overlay is in view. The restart and revive paths pass the
 * work on to the player controller, the terrain generator and the UI singleton. The UI buttons
 * reach it through the static instance set in Awake.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public ZippyTerrain2DEndless zippyTerrain2DEndless;
    private void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    void Start()
    {
     
    }
    public void startGame() {
        Debug.Log("game started");
        UIManager.instance.isSecondChance = true;
        UIManager.instance.changeStateToInGameElements();
        Gameplay.Player.PlayerController.instance.startPlayer();
      
    }
    /// <summary>
    /// Full restart: position and score are reset before the player is revived, then the terrain is
    /// rebuilt. _isGameStarted is left as it was, so play goes on without another tap.
    /// </summary>
    public void ResetPositions()
    {
        Debug.Log(" $$$ ResetPositions");
        Gameplay.Player.PlayerController.instance.ResetPosition();
        Gameplay.Player.PlayerController.instance.RevivePlayer(0);
        zippyTerrain2DEndless.initPlacesForStart();
        UIManager.instance.changeStateToInGameElements();
    }

    /// <summary>
    /// Clears motion and marks the player alive without moving it, so the run goes on from the
    /// crash point.
    /// </summary>
    public void ReviveGame()
    {
        Gameplay.Player.PlayerController.instance.RevivePlayer(0);
    }

    // Update is called once per frame
    void Update()
    {
        if (!Gameplay.Player.PlayerController.instance._isGameStarted)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Taps do not start the run while the overlay is in view. ShowAd sets inView, and
                // the overlay's button or CloseAd clears it.
                if (!AdvertisementManager.instance.IsAdActive())
                    startGame();        
            }
        }
    }
}
